/*
 * Asks the user for consent before an online map service is used, and keeps a consent that was
 * given in the application settings. OnlinemodusHasUserConsent shows the dialog only while no
 * consent is stored. A refusal is saved as false, so the dialog appears again on the next call.
 * The dialog offers two command links that close it with Yes or No, and only Yes counts as
 * consent.
 */
using System.Diagnostics;
using System.Windows;
using Evdania.Kostra.AlvoRio.Properties;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Einwilligungen durch den Nutzer einholen, bevor DSGVO-relevante Web-Dienste genutzt werden
    /// </summary>
    public class DSGVOUserConsent
    {
        /// <summary>
        /// Nutzer um Einwilligung bezüglich der Nutzung von OnlineKarten (BKG TopPlusOpen) fragen
        /// </summary>
        /// <returns></returns>
        public static bool OnlinemodusHasUserConsent()
        {
            // A stored true skips the dialog entirely.
            bool bDSGVOEingewilligt = Properties.Settings.Default.DSGVOEingewilligt;

            if (!bDSGVOEingewilligt)
            {
                Properties.Settings.Default.DSGVOEingewilligt = GetDSGVOUserConsentOnlinemodus();
                // The settings are saved after every dialog, refusal included, which leaves the
                // stored value false in that case.
                Properties.Settings.Default.Save();
            }

            // Reads the setting back instead of returning the dialog result; both hold the same
            // value here.
            return Properties.Settings.Default.DSGVOEingewilligt;
        }

        /// <summary>
        /// Nutzer um Einwilligung bezüglich der Nutzung von OnlineKarten (BKG TopPlusOpen) fragen
        /// </summary>
        /// <returns></returns>
        private static bool GetDSGVOUserConsentOnlinemodus()
        {
            string datenschutzUrl = @"https://www.bkg.bund.de/DE/Service/Datenschutz/datenschutz.html";

            var td = new TaskDialog();
            td.Caption = Resources.DSGVOHinweisZumDatenschutz;
            td.Icon = TaskDialogStandardIcon.Information;
            td.InstructionText = Resources.DSGVOHinweisZumDatenschutz;
            td.Text = string.Format(Resources.DSGVOHinweis, @"BKG TopPlusOpen");

            // This link refuses and closes the dialog with No; it is marked as the default, so
            // refusal is the preselected choice.
            var cmdBestaetigung = new TaskDialogCommandLink("cmdAblehnen", Resources.DSGVOAblehnen);
            cmdBestaetigung.Instruction = Resources.DSGVOAblehnenDienstNichtNutzbar;
            cmdBestaetigung.Default = true;
            cmdBestaetigung.Click += (sender, args) => {
                                         td.Close(TaskDialogResult.No);
                                     };

            // This link grants consent by closing the dialog with Yes.
            var cmdAblehnung = new TaskDialogCommandLink("cmdZustimmen", Resources.DSGVOZustimmen);
            cmdAblehnung.Instruction = Resources.DSGVOZustimmenZustimmungWiderrufbar;
            cmdAblehnung.Click += (sender, args) => {
                                      td.Close(TaskDialogResult.Yes);
                                  };

            // The agree link is added first, so it is listed above the refuse link.
            td.Controls.Add(cmdAblehnung);
            td.Controls.Add(cmdBestaetigung);

            td.HyperlinksEnabled = true;
            // Hyperlinks in the dialog text are opened through Process.Start with the link text,
            // which hands them to the system's default handler.
            td.HyperlinkClick += new System.EventHandler<TaskDialogHyperlinkClickedEventArgs>(
                (sender, args) => Process.Start(args.LinkText)
            );
            td.FooterText = string.Format(Resources.DSGVOFooter, datenschutzUrl);
            td.FooterIcon = TaskDialogStandardIcon.Information;
            // Show blocks until the dialog closes. Closing it any other way, for example with the
            // close button, gives a result other than Yes and counts as refusal.
            var button = td.Show();

            if (button == TaskDialogResult.Yes)
            {
                return true;
            }

            return false;
        }
    }
}
