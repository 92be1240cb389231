// Stand-in for the licence-protection library (LizenzDatei, ELicProtRetVals, LizenzAssistent), which is not
// served here. It is a licence check that always refuses: no licence file unlocks anything, every module check
// answers demo mode, and the assistant's dialogs only say that no licence can be granted.
using System.IO;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace AlvoRio.Data
{
    public enum ELicProtRetVals
    {
        lpOK,
        lpLicencePassed,
        lpLicenceDemoMode,
        lpInvalidInstCode,
        lpTooManyModuleUser,
        lpLicTampered,
        lpInvalidLicFile,
        lpLicenceExpired,
        lpNoLicFileAccess
    }

    public abstract class LizenzDatei
    {
        protected string m_str1;
        protected string m_str2;
        protected string m_strProgram;
        protected string m_LizenzAssiConfigFile;
        protected string m_strLicFile;

        protected LizenzDatei(string strLicFile)
        {
            m_strLicFile = strLicFile;
        }

        public string PKey => string.Empty;

        public string LizenzAssiConfigFile => m_LizenzAssiConfigFile;

        public abstract string GetLizenzAssiPath(string strLizenzAssiName);

        public bool HasZeroSize() => File.Exists(m_strLicFile) && new FileInfo(m_strLicFile).Length == 0;

        public void Init()
        {
        }

        public void SetCheckSysdateChanged(bool check)
        {
        }

        public void SetOpenShareMode(int mode)
        {
        }

        /// <summary>
        /// The file must be readable; it is never decoded.
        /// </summary>
        public ELicProtRetVals PrepareLicence() => File.Exists(m_strLicFile) ? ELicProtRetVals.lpOK : ELicProtRetVals.lpInvalidLicFile;

        /// <summary>
        /// Refuses every module: the program stays in demo mode.
        /// </summary>
        public ELicProtRetVals Validate(string modul) => ELicProtRetVals.lpLicenceDemoMode;

        public int RemainingDays(string modul) => -1;

        public bool IsNetzLizenz() => false;

        public string GetVal(string key, string section) => string.Empty;

        public string GetCustomer() => string.Empty;

        public string GetErrorMessage(ELicProtRetVals retVal) => $"Lizenzprüfung: {retVal}";

        public void QuitLicence(bool release)
        {
        }

        public void ShowLicViewer()
        {
            MessageBox.Show($"Keine gültige Lizenz für {m_strProgram} vorhanden.", m_strProgram);
        }
    }

    public static class LizenzAssistent
    {
        private static void Hinweis(string text) => MessageBox.Show(text, "Lizenzassistent", MessageBoxButton.OK, MessageBoxImage.Warning);

        public static bool RestoreLizenzOrGetNew(LizenzDatei lizenz)
        {
            Hinweis("Die Lizenzdatei ist leer und kann nicht wiederhergestellt werden.");
            return false;
        }

        public static void ShowLizenzUngueltigFalscherName(string erwartet, string gefunden, string programm) =>
            Hinweis($"Die Lizenzdatei {gefunden} ist für {programm} ungültig; erwartet wird {erwartet}.");

        public static void ShowHwCodeUngueltig(LizenzDatei lizenz) => Hinweis("Der Installationscode der Lizenz ist ungültig.");

        public static void ShowLicenceExpiresSoon(LizenzDatei lizenz, int tage) => Hinweis($"Die Lizenz läuft in {tage} Tagen ab.");

        public static TaskDialogResult FreeLocalLizenz(LizenzDatei lizenz) => TaskDialogResult.Cancel;

        public static void ShowUsedNetLic(LizenzDatei lizenz) => Hinweis("Alle Netzwerklizenzen sind belegt.");

        public static void FehlendeDateiBerechtigungen(LizenzDatei lizenz) => Hinweis("Die Lizenzdatei kann nicht gelesen werden.");
    }
}
