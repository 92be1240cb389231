/*
 * Shows help pages in one shared window that hosts the browser control wbSample. Instance creates
 * the window lazily under a lock, and Show(string) points the browser at a URI and displays the
 * window. The back and forward commands and buttons move through the browser's history. Closing
 * the window clears the stored instance, so the next Instance call builds a new one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Interaktionslogik für WndHelp.xaml
    /// </summary>
    public partial class WndHelp
    {
        #region Singleton

        /// <summary>
        /// Reset to null in Window_Closed; a closed WPF window cannot be shown again, so the next
        /// access creates a fresh one.
        /// </summary>
        private static WndHelp instance = null;
        private static readonly object lockObject = new object();

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static WndHelp Instance
        {
            get
            {
                // The lock keeps two threads from each creating a window while instance is still
                // null.
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new WndHelp();
                    }

                    return instance;
                }
            }
        }

        private WndHelp()
        {
            InitializeComponent();
        }

        #endregion

        #region Weitere Methoden und Eventhandler

        /// <summary>
        /// Öffnet die Wndhelp.
        /// </summary>
        /// <param name="strURI">
        /// URI mit anzuzeigender Seite
        /// </param>
        public void Show(string strURI)
        {
            // new Uri throws UriFormatException for a string that is not an absolute URI, before
            // the window is shown.
            wbSample.Source = new Uri(strURI);

            base.Show();
        }

        private void cmdVor_Click(object sender, RoutedEventArgs e)
        {
            wbSample.GoForward();
        }

        private void cmdBack_Click(object sender, RoutedEventArgs e)
        {
            wbSample.GoBack();
        }

        private void BrowseBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts false so the command stays disabled whenever wbSample is null.
            e.CanExecute = false;
            if (wbSample != null)
            {
                e.CanExecute = wbSample.CanGoBack;
            }
        }

        private void BrowseBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbSample.GoBack();
        }

        private void BrowseForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (wbSample != null)
            {
                e.CanExecute = wbSample.CanGoForward;
            }
        }

        private void BrowseForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbSample.GoForward();
        }

        private void wbSample_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
        }

        private void wbSample_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var document = wbSample.Document;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            instance = null;
        }

        #endregion
    }
}
