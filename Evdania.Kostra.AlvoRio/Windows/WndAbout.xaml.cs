/*
 * Shows the program's file version and either the demo notice or the licensed customer from
 * LizenzManager, read once when the window is built.
 */
using System.Windows;
using AlvoRio.Data;
using Evdania.Kostra.Common;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Programmname, Version und Lizenzstatus
    /// </summary>
    public partial class WndAbout : Window
    {
        public WndAbout()
        {
            InitializeComponent();
            txtVersion.Text = "Version " + HelperClassGeneral.AssemblyFileVersion;
            var lizenz = LizenzManager.Instance;
            txtLizenz.Text = lizenz.IsDemo ? "Demoversion" : "Lizenziert für " + lizenz.Kunde;
        }
    }
}
