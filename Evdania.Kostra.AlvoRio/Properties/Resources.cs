/*
 * Supplies the program's fixed texts and the map marker image as static properties. The title
 * texts take three arguments. The consent texts take the service name and the provider's privacy
 * link. The update texts cover each outcome of an update search. The string properties return
 * constant literals, while WorkItem_32xLG builds a new Bitmap from the embedded PNG stream on
 * every read, so each caller gets its own image.
 */
using System.Drawing;

namespace Evdania.Kostra.AlvoRio.Properties
{
    /// <summary>
    /// Texte und Bilder des Programms
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The three placeholders are filled with string.Format by the caller; the demo and
        /// training variants only add a suffix to the same pattern.
        /// </summary>
        public static string Titel => "ALVORIO 2020 {0}.{1}.{2}";
        public static string TitelDemo => "ALVORIO 2020 {0}.{1}.{2} - Demoversion";
        public static string TitelSchulung => "ALVORIO 2020 {0}.{1}.{2} - Schulversion";
        public static string DateiGeschrieben => "Die Datei {0} wurde geschrieben.";

        public static string DSGVOHinweisZumDatenschutz => "Hinweis zum Datenschutz";
        /// <summary>
        /// {0} takes the name of the online service whose background map is meant.
        /// </summary>
        public static string DSGVOHinweis => "Für die Hintergrundkarte wird der Onlinedienst {0} genutzt. Dabei werden Ihre IP-Adresse und der gezeigte Kartenausschnitt an den Anbieter des Dienstes übertragen.";
        public static string DSGVOAblehnen => "Ablehnen";
        public static string DSGVOAblehnenDienstNichtNutzbar => "Der Onlinedienst kann dann nicht genutzt werden.";
        public static string DSGVOZustimmen => "Zustimmen";
        public static string DSGVOZustimmenZustimmungWiderrufbar => "Die Zustimmung kann in den Einstellungen jederzeit widerrufen werden.";
        /// <summary>
        /// {0} appears twice, as link target and as link text, so one argument fills both.
        /// </summary>
        public static string DSGVOFooter => "Datenschutzerklärung des Anbieters: <a href=\"{0}\">{0}</a>";

        public static string EvdaniaHub_Success => "Es sind keine Aktualisierungen verfügbar.";
        public static string EvdaniaHub_UpdateSearchFaild => "Die Suche nach Aktualisierungen ist fehlgeschlagen.";
        public static string EvdaniaHub_ServiceUpdateAvailable => "Ein Service-Update ist verfügbar.";
        public static string EvdaniaHub_FunctionalUpdateAvailable => "Ein Funktionsupdate ist verfügbar.";
        public static string EvdaniaHub_ServiceAndFunctionalUpdatesAvailable => "Ein Service-Update und ein Funktionsupdate sind verfügbar.";
        public static string EvdaniaHub_NotInstalled => "Das Update-Werkzeug evdania Hub ist nicht installiert.";

        /// <summary>
        /// Markierung des gewählten Ortes in der Karte
        /// </summary>
        public static Bitmap WorkItem_32xLG => new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Evdania.Kostra.AlvoRio.Images.WorkItem_32xLG.png"));
    }
}
