/*
 * Starts an external update-search tool as a separate process and maps its exit code to a message.
 * The tool's path comes from a registry value under the local machine hive, and a missing key or
 * file makes CheckForUpdates return NotInstalled without starting anything. The program name and
 * version default to this assembly's values but can be replaced through properties. Call keeps the
 * command line that was used, plus the exit code when the method waits. Without waiting, the
 * process is only started and HasntWaitingForResult is returned.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Evdania.Kostra.AlvoRio.Properties;

namespace Evdania.Kostra.AlvoRio
{
    public class EvdaniaHub
    {
        private static readonly string RegEvdaniaHub = "evdania-Hub";
        private static readonly string RegEvdaniaGmbH = @"SOFTWARE\Evdania GmbH";
        private static readonly string RegValueName = "Directory";
        private static readonly string ExeName = "evdania.Hub.UI.exe";

        private static readonly string _programm = "evdania KOSTRA-SOLNEREX 2020";
        /// <summary>
        /// Taken from the assembly name, so this is the assembly version rather than its file
        /// version.
        /// </summary>
        private static readonly System.Version _version = Assembly.GetAssembly(typeof(EvdaniaHub)).GetName().Version;

        /// <summary>
        /// Eigentliche Abfrage der Aktualisierungsoptionen
        /// </summary>
        /// <param name="force"></param>
        /// <param name="waitForResult"></param>
        /// <returns></returns>
        #region CheckForUpdates
        public EvdaniaHub_SearchUpdateCliExitCodes CheckForUpdates(bool force = false, bool waitForResult = false)
        {
            // Stays the result when not waiting, and also when Start itself throws, because the
            // catch leaves it unchanged.
            EvdaniaHub_SearchUpdateCliExitCodes result = EvdaniaHub_SearchUpdateCliExitCodes.HasntWaitingForResult;
            string forceAsParameter = force ? " --force" : "";

            using Process pr = new Process();
            pr.StartInfo.FileName = FileName;

            // FileName returns an empty string when the registry lookup fails, which lands here.
            if (string.IsNullOrEmpty(pr.StartInfo.FileName))
                    return EvdaniaHub_SearchUpdateCliExitCodes.NotInstalled;
            if (!new System.IO.FileInfo(pr.StartInfo.FileName).Exists)
                return EvdaniaHub_SearchUpdateCliExitCodes.NotInstalled;

            // Quotes are removed so the name cannot end the quoted argument early; a null Programm
            // falls back to the default name.
            string programm = (Programm ?? _programm).Replace("\"", "");
            System.Version version = Version ?? _version;
            string versionStr = $"{version.Major}.{version.Minor}.{version.Build}";

            // For example, this gives: search "evdania KOSTRA-SOLNEREX 2020" --version 3.2.1
            // --force
            pr.StartInfo.Arguments = "search \"" + programm + "\" --version " + versionStr + " " + forceAsParameter;
            // Set only once both install checks have passed, so Call stays null after a
            // NotInstalled result.
            Call = pr.StartInfo.FileName + " " + pr.StartInfo.Arguments;

            try
            {
                pr.Start();

                if (waitForResult)
                {
                    // If WaitForExit throws, the catch keeps this UnknownError value.
                    result = EvdaniaHub_SearchUpdateCliExitCodes.UnknownError;

                    pr.WaitForExit();
                    // The exit code is cast directly, so a code with no named member stays as a
                    // bare number, and Message returns an empty string for it.
                    result = (EvdaniaHub_SearchUpdateCliExitCodes)pr.ExitCode;
                    Call = Call + " returns " + pr.ExitCode + " " + Message(result);
                }
            }
            catch (System.Exception)
            {
                
            }
            
            return result;
        }
        #endregion CheckForUpdates

        #region private
        /// <summary>
        /// Liest den Programmpfad des evdania.Hub.UI aus der Registry aus
        /// </summary>
        private string FileName
        {
            get
            {
                string result = "";

                try
                {
                    // OpenSubKey returns null for a missing key; the following call then throws,
                    // and the catch turns that into an empty path.
                    using var evdania = Registry.LocalMachine.OpenSubKey(RegEvdaniaGmbH);

                    if (evdania.GetSubKeyNames().Contains(RegEvdaniaHub))
                    {
                        using RegistryKey key = Registry.LocalMachine.OpenSubKey(RegEvdaniaGmbH + "\\" + RegEvdaniaHub);
                        // The directory value is joined to the file name with no separator, so it
                        // must end in one. A missing value yields just the bare file name, which
                        // is then checked relative to the current directory.
                        result = key.GetValue(RegValueName)?.ToString() + ExeName;
                        key.Close();
                    }
                }
                catch (System.Exception)
                {
                }

                return result;
            }
        }
        #endregion private


        public string Call { get; private set; }

        /// <summary>
        /// Versichert,dass, wenn ausgelesen wird, kein null-Wert zurückgegbeen wird.
        /// </summary>
        public string Programm { get; set; } = _programm;

        /// <summary>
        /// Versichert,dass, wenn ausgelesen wird, kein null-Wert zurückgegbeen wird.
        /// </summary>
        public System.Version Version { get; set; } = _version;

        /// <summary>
        /// UnknownError and any code not listed return an empty string; every other listed code
        /// returns a localized resource text.
        /// </summary>
        public string Message(EvdaniaHub_SearchUpdateCliExitCodes exitCode)
        {
            switch (exitCode)
            {
                case EvdaniaHub_SearchUpdateCliExitCodes.Success:
                    return Resources.EvdaniaHub_Success;
                case EvdaniaHub_SearchUpdateCliExitCodes.UpdateSearchFailed:
                    return Resources.EvdaniaHub_UpdateSearchFaild;
                case EvdaniaHub_SearchUpdateCliExitCodes.UnknownError:
                    return "";
                case EvdaniaHub_SearchUpdateCliExitCodes.ServiceUpdateAvailable:
                    return Resources.EvdaniaHub_ServiceUpdateAvailable;
                case EvdaniaHub_SearchUpdateCliExitCodes.FunctionalUpdateAvailable:
                    return Resources.EvdaniaHub_FunctionalUpdateAvailable;
                case EvdaniaHub_SearchUpdateCliExitCodes.ServiceAndFunctionalUpdatesAvailable:
                    return Resources.EvdaniaHub_ServiceAndFunctionalUpdatesAvailable;
                case EvdaniaHub_SearchUpdateCliExitCodes.NotInstalled:
                    return Resources.EvdaniaHub_NotInstalled;
                default:
                    return "";
            }
        }
    }
}
