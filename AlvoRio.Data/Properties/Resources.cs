/*
 * Holds the message texts for licence handling as fixed German strings, one property per message.
 * Texts with placeholders must be filled by the caller with string.Format.
 * NeuInstallationErforderlich and LizenzProbleme take one argument, and
 * NameLizenzdateiUngueltigLang takes two.
 */
namespace AlvoRio.Data.Properties
{
    /// <summary>
    /// Die Texte der Lizenzverwaltung
    /// </summary>
    internal static class Resources
    {
        internal static string NeuInstallationErforderlich => "Die Lizenz konnte nicht geladen werden ({0}). Das Programm läuft als Demoversion; bitte installieren Sie es neu.";
        internal static string LizenzDefektOderNichtVorhanden => "Die Lizenzdatei ist defekt oder nicht vorhanden.";
        /// <summary>
        /// Argument {0} is the file name and {1} the target it is invalid for. If either argument
        /// is missing, string.Format throws FormatException.
        /// </summary>
        internal static string NameLizenzdateiUngueltigLang => "Der Name der Lizenzdatei {0} ist für {1} ungültig.";
        internal static string LizenzProbleme => "Bei der Prüfung der Lizenz ist ein Problem aufgetreten: {0}";
        internal static string LizenzManager => "Lizenzverwaltung";
        internal static string DemoFrageStartenLizenzassistent => "Das Programm läuft als Demoversion. Möchten Sie den Lizenzassistenten starten, um die Vollversion freizuschalten?";
        internal static string Lizenzstatus => "Lizenzstatus";
        internal static string KeinFreienLizenzen => "Es sind keine freien Lizenzen vorhanden.";
        internal static string LizenzManipuliert => "Die Lizenzdatei wurde verändert und ist ungültig.";
        internal static string LizenzUngueltig => "Die Lizenz ist ungültig.";
        internal static string LizenzAbgelaufen => "Die Lizenz ist abgelaufen.";
        internal static string FehlendeDateiBerechtigungen => "Es fehlen die Berechtigungen, um die Lizenzdatei zu lesen oder zu schreiben.";
        internal static string LizenzDemoAbgelaufen => "Der Demozeitraum ist abgelaufen.";
    }
}
