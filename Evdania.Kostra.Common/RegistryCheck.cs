using System.Windows;
using Microsoft.Win32;

namespace Evdania.Kostra.Common
{
    public static class RegistryCheck
    {
        /// <summary>
        /// Release-Nummer des .NET Framework 4.8
        /// </summary>
        private const int Net48Release = 528040;

        /// <summary>
        /// Prüft in der Registry, ob das .NET Framework 4.8 installiert ist, und weist sonst darauf hin.
        /// </summary>
        public static bool CheckNet48InRegistry()
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                if (key?.GetValue("Release") is int release && release >= Net48Release)
                    return true;
            }
            Logger.Log.Warn(".NET Framework 4.8 ist nicht installiert.");
            MessageBox.Show("Das Programm benötigt das .NET Framework 4.8. Bitte installieren Sie es.", "ALVORIO 2020", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
    }
}
