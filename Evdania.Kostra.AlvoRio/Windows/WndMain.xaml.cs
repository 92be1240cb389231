using AlvoRio.Data;
using Evdania.Kostra.Common;
using Evdania.Kostra.Bericht;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Libs.KOSTRA2020;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evdania.Gis.WebMaps;
using Evdania.Kostra.AlvoRio.Properties;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Represents the main window of the application.
    /// </summary>
    public partial class MainWindow
    {
        #region variables

        /// <summary>
        /// Starts true and is set to false through OnInit at the end of the constructor.
        /// </summary>
        public bool m_bOnInit = true;
        private bool m_bAutoChangingSelection;
        private EvdaniaHub _evdaniaHub = new EvdaniaHub();
        #endregion

        // Constructors/Finalizer:

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // The title and demo banner reflect licence flags read before validation.
            // InitializeLicense calls this again after ValidateLicence.
            this.SetLizenzumfang();

            WindowHelper.RestoreMainWindow(this, this.MinWidth, this.MinHeight);

            // Must follow InitializeComponent, because the OnInit setter touches lbLetzteOrte.
            OnInit = false;

            // An empty export path falls back to the documents folder and is saved, so later runs
            // start with it.
            if (String.IsNullOrEmpty(AlvoRio.Properties.Settings.Default.ExportPfad))
            {
                Settings.Default.ExportPfad = AlvoRio.Properties.Settings.Default.KOSTRADocumentsFolder;
                Settings.Default.Save();
            }
        }

        private void MainWindow_RequestUpdateCheck(object sender, EventArgs e)
        {
            CheckForUpdates();
        }

        // Properties:

        #region Properties

        public bool OnInit
        {
            get { return m_bOnInit; }
            set
            {
                // The recent-places selection is cleared on every set, whether true or false.
                lbLetzteOrte.SelectedItem = null;
                m_bOnInit = value;
            }
        }

        public SplashScreen Splash { get; set; }

        #endregion

        #region Methoden
        // Methoden:        

        /// <summary>
        /// Set title-text and visibility of demo Textblock
        /// </summary>
        private void SetLizenzumfang()
        {
            bool isSchule = LizenzManager.Instance.IsSchullizenz;
            bool isDemo= LizenzManager.Instance.IsDemo;

            // The banner depends only on the demo flag. A school licence that is also demo still
            // shows it.
            if (isDemo)
            {
                demoAlert.Visibility = Visibility.Visible;
            }
            else
            {
                demoAlert.Visibility = Visibility.Hidden;
            }

            var version = HelperClassGeneral.AssemblyFileVersion;
            // The title takes Major, Minor and Build of the file version, e.g. 3.1.7 fills
            // placeholders {0}, {1} and {2}.
            Title = string.Format(AlvoRio.Properties.Resources.Titel, version.Major, version.Minor, version.Build);

            // Later assignments overwrite earlier ones, so school beats demo and demo beats full.
            if (isDemo)
            {
                Title = string.Format(AlvoRio.Properties.Resources.TitelDemo, version.Major, version.Minor, version.Build);
            }

            if (isSchule)
            {
                Title = string.Format(AlvoRio.Properties.Resources.TitelSchulung, version.Major, version.Minor, version.Build);
            }
        }

        #endregion

        // Event-Handler:

        /// <summary>
        /// Handles the SourceInitialized event of the MainWindow control.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// <remarks>
        /// Removes the icon.
        /// </remarks>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists from SourceInitialized on, which icon removal needs.
            IconHelper.RemoveIcon(this);
        }


        /// <summary>
        /// Speichert die Position
        /// </summary>
        public void SaveWndPosition()
        {
            WindowHelper.SaveMainWindow(this);
        }


        /// <summary>
        /// Handles the Closing event of the RibbonWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // Position is saved before the licence is released.
            WindowHelper.SaveMainWindow(this);

            // Lizenzmanager aufruf, um offene Verbindungen (Netzwerk Lizenz Available) zu schließen
            LizenzManager.Instance.QuitLicence();

        }

        /// <summary>
        /// Handles the Loaded event of the RibbonWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A zero fade closes the splash screen at once.
            Splash?.Close(new TimeSpan(0));
            // Runs on the thread pool so Loaded is not blocked. The same check is also reached on
            // the UI thread via RequestUpdateCheck.
            System.Threading.Tasks.Task.Run(() => CheckForUpdates());
        }

        private void CheckForUpdates()
        {
            _evdaniaHub.CheckForUpdates(true, false);
        }

        private void InitializeLicense()
        {
            LizenzManager.Instance.ValidateLicence(null);
            // Reset first so a demo state from an earlier validation does not linger.
            KOSTRA2020.IsDemo = false;

            if (LizenzManager.Instance.IsDemo)
            {
                KOSTRA2020.IsDemo = true;
            }

            // Hidden here, then SetLizenzumfang shows it again if the licence is still demo.
            demoAlert.Visibility = Visibility.Hidden;
            this.SetLizenzumfang();
        }

        #region Keydown

        /// <summary>
        /// Handles the KeyDown event of the RibbonWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                var mVM = this.DataContext as MainWindowViewModel;
                mVM?.mnuHilfeIndex_Click();
            }
        }

        #endregion

        private void MainWindow_OnContentRendered(object sender, EventArgs e)
        {
            // Unsubscribed first so licence initialisation runs only on the first render.
            ContentRendered -= MainWindow_OnContentRendered;
            InitializeLicense();
            Cursor = Cursors.Arrow;
        }

        private void MainWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // DataContext must be a MainWindowViewModel here. Any other value makes dc null.
            var dc = (this.DataContext as MainWindowViewModel);

            dc.RequestUpdateCheck += MainWindow_RequestUpdateCheck;
        }

        private void LbSelectedOrte_OnKeyDown(object sender, KeyEventArgs e)
        {
            var lb = sender as ListBox;
            switch (e.Key)
            {
                case Key.Down:
                    // MoveCurrentToNext returns false once past the end, so the position is
                    // clamped to the last item rather than wrapped.
                    if (!lb.Items.MoveCurrentToNext())
                    {
                        lb.Items.MoveCurrentToLast();
                    }

                    break;
                case Key.Up:
                    if (!lb.Items.MoveCurrentToPrevious())
                    {
                        lb.Items.MoveCurrentToFirst();
                    }

                    break;
            }

            // Every key is marked handled, so the ListBox's own keyboard handling never runs.
            e.Handled = true;

            // Once something is selected, focus moves on to the next control.
            if (lb.SelectedItem != null)
            {
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void LbOrte_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking an entry selects it; clearing or refilling a list leaves the chosen location.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is Location location && this.DataContext is MainWindowViewModel mVM)
            {
                mVM.Location = location;
            }
        }

        private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Refits the map on every size change, including the first layout.
            var mVM = this.DataContext as MainWindowViewModel;
            mVM?.ZoomToFit();
        }
    }
}
