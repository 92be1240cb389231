using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Evdania.Kostra.Common
{
    public static class HelperClassGeneral
    {
        /// <summary>
        /// Der Programmordner
        /// </summary>
        public static string StartupPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Sprache der Oberfläche als ISO-Kürzel, z. B. "de"
        /// </summary>
        public static string CurrentLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        /// <summary>
        /// Dateiversion des Programms
        /// </summary>
        public static Version AssemblyFileVersion => new Version(FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location).FileVersion);
    }

    /// <summary>
    /// Grenzen des Kartenausschnitts
    /// </summary>
    public class MapBounds
    {
    }

    public enum KoordinatenSystem
    {
        UTM,
        GK,
        Geo,
        ZEILE_SPALTE,
        INDEX_RC
    }
}
