/*
 * Shows the log file's path and content and copies both to the clipboard, separated by a blank
 * line.
 */
using System.IO;
using System.Windows;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Zeigt das Protokoll des Programms, damit es einem Problembericht beigelegt werden kann.
    /// </summary>
    public partial class WndProblembericht : Window
    {
        public WndProblembericht(string logFile)
        {
            InitializeComponent();
            txtDatei.Text = logFile;
            if (File.Exists(logFile))
            {
                // FileShare.ReadWrite lets the file be opened while the logger still holds it open
                // for writing.
                using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    txtProtokoll.Text = reader.ReadToEnd();
            }
            else
                txtProtokoll.Text = "Es liegt noch kein Protokoll vor.";
        }

        private void btKopieren_Click(object sender, RoutedEventArgs e) => Clipboard.SetText(txtDatei.Text + "\n\n" + txtProtokoll.Text);

        private void btSchliessen_Click(object sender, RoutedEventArgs e) => Close();
    }
}
