/*
 * Shows an SRI value from the view model in a dialog and keeps a marker arrow on a scale canvas in
 * step with it. The window can save the result as a one-page PDF report, copy a scale image to the
 * clipboard, and open a help topic. The constructor builds the view model, listens to its property
 * changes, makes it the DataContext and registers the command bindings. The print and copy
 * commands are enabled only while SRINumeric has a value. OnSourceInitialized swaps the minimize
 * and maximize boxes for a title-bar help button and hooks the message loop, so that button, F1
 * and btHilfe_Click all open the same help topic.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Evdania.Kostra.Bericht;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Libs.KOSTRA2020.Core.Location;
using Evdania.Kostra.AlvoRio.Properties;
using AlvoRio.Data;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Interaction logic for WndSRI.xaml
    /// </summary>
    public partial class WndSRI : Window
    {
        private readonly SRIVIewModel _sriViewModel;
        private readonly MainWindowViewModel _mwvm;
        /// <summary>
        /// Number of validation errors currently raised by bound controls inside this window.
        /// OnErrorEvent raises it on Added and lowers it on Removed.
        /// </summary>
        private int errorCount;

        /// <summary>
        /// The WS_ values are bit masks within the window style words. GWL_ selects which style
        /// word is read or written, and the SWP_ flags are ORed together for SetWindowPos in
        /// OnSourceInitialized.
        /// </summary>
        private const uint WS_EX_CONTEXTHELP = 0x00000400; // constant for help button found on MSDN
        private const uint WS_MINIMIZEBOX = 0x00020000; // constant for help button found on MSDN
        private const uint WS_MAXIMIZEBOX = 0x00010000; // constant for help button found on MSDN
        private const int GWL_STYLE = -16; // constant for help button found on MSDN
        private const int GWL_EXSTYLE = -20; // constant for help button found on MSDN
        private const int SWP_NOSIZE = 1; // constant for help button found on MSDN
        private const int SWP_NOMOVE = 2; // constant for help button found on MSDN
        private const int SWP_NOZORDER = 4;// constant for help button found on MSDN
        private const int SWP_FRAMECHANGED = 32; // constant for help button found on MSDN
        private const int WM_SYSCOMMAND = 0x112;// constant for help button found on MSDN 
        private const int SC_CONTEXTHELP = 0xF180;// constant for help button found on MSDN

        /// <summary>
        /// Konstruktor des <see cref="WndSRI"/>s.
        /// </summary>
        public WndSRI(Evdania.Libs.KOSTRA2020.KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, Location location, MainWindowViewModel mwvm)
        {
            InitializeComponent();
            // Location is set in the object initializer, before the PropertyChanged subscription
            // below, so any change notification it raises does not reach
            // SriViewModel_PropertyChanged.
            _sriViewModel = new SRIVIewModel(kostra, kostraLocationProvider)
            {
                Location = location
            };
            _mwvm = mwvm;

            // Subscribed before DataContext is assigned, so changes pushed in by the bindings
            // already move the arrow.
            _sriViewModel.PropertyChanged += SriViewModel_PropertyChanged;

            DataContext = _sriViewModel;
            //Validation.ErrorEvent eventbinding to code behind 
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnErrorEvent));
            BindCommandsToEventhandler();
        }

        private void SriViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The arrow is hidden first and shown again only when a numeric SRI exists, so
            // clearing the value leaves it hidden.
            if (e.PropertyName == nameof(_sriViewModel.SRINumeric)) { 
                arrowPath.Visibility = Visibility.Hidden;
                if (_sriViewModel.SRINumeric.HasValue) { 
                    arrowPath.Visibility = Visibility.Visible;
                    // The left offset comes from the value, the canvas width truncated to int, the
                    // arrow height and the rounding setting. SetCurrentValue moves the arrow
                    // without replacing any binding or style on Canvas.Left.
                    arrowPath.SetCurrentValue(Canvas.LeftProperty, SRIGraphicsHelper.CalculateArrowLeftOffset(
                                               _sriViewModel.SRINumeric.Value,
                                               (int)Canvas.ActualWidth,
                                               (int)arrowPath.Height, Settings.Default.SRIRunden));
                }
            }
        }

        #region Validation

        /// <summary>
        /// Handler for the EventHandler of Validation.Errorevent see http://msdn.microsoft.com/en-us/library/system.windows.controls.validation.errorevent%28v=VS.95%29.aspx .
        /// </summary>
        private void OnErrorEvent(object sender, RoutedEventArgs e)
        {
            // Any event args other than ValidationErrorEventArgs, or an action other than Added or
            // Removed, throws instead of silently skewing errorCount.
            var ver = e as ValidationErrorEventArgs;
            if (ver == null)
            {
                throw new Exception("Unexpected event args");
            }
            switch (ver.Action)
            {
                case ValidationErrorEventAction.Added:
                    errorCount++;
                    break;
                case ValidationErrorEventAction.Removed:
                    errorCount--;
                    break;
                default:
                    throw new Exception("Unknown action");
            }
        }
        #endregion

        /// <summary>
        /// Registration von CommandBindings an Routed EventHandler.
        /// </summary>
        private void BindCommandsToEventhandler()
        {
            CommandBinding print = new(ApplicationCommands.Print);
            print.Executed += ExecutePrintModelfile;
            print.CanExecute += CanExecutePrintModelfile;
            CommandBindings.Add(print);

            CommandBinding close = new(ApplicationCommands.Close);
            close.Executed += ExecuteCloseDialog;
            close.CanExecute += CanExecuteCloseDialog;
            CommandBindings.Add(close);

            CommandBinding copy = new(ApplicationCommands.Copy);
            copy.Executed += CopyToClipboard;
            copy.CanExecute += CanCopyToClipboard;
            CommandBindings.Add(copy);
        }

        /// <summary>
        /// Ausführung des Commands PrintModelfile
        /// </summary>
        private void ExecutePrintModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            // The suggested file name is built from the grid row and column indices and the
            // location, and the dialog opens in the configured export folder.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new()
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = @"PDF-Dateien (*.pdf)|*.pdf|Alle Dateien (*.*)|*.*",
                FilterIndex = 0,
                FileName = ReportFilenameGenerator.GetSRIFileName(_sriViewModel.KOSTRALocationProvider.ZeilenIndex, _sriViewModel.KOSTRALocationProvider.SpaltenIndex, _sriViewModel.Location),
            };

            bool? result = saveFileDialog.ShowDialog();

            // A null or false result means the user cancelled, so no report is built.
            if (result != true) return;

            // Each .Value read throws if its nullable is empty. Niederschlagshoehe, Dauerstufe and
            // SRINumeric must therefore all hold values, and CanExecutePrintModelfile checks
            // SRINumeric.
            SRIReport sriReport = new(
                _sriViewModel.Niederschlagshoehe.Value,
                _sriViewModel.Dauerstufe.Value,
                _sriViewModel.SRI,
                _sriViewModel.SRINumeric.Value,
                _sriViewModel.WiederkehrzeitStr,
                _sriViewModel.ArtMessung,
                _sriViewModel.OrtMessung,
                _sriViewModel.ZeitMessung,
                _sriViewModel.BetreiberMessstation,
                _sriViewModel.LocationBerichtsname,
                _sriViewModel.Bemerkung,
                _sriViewModel.KOSTRALocationProvider, Settings.Default.SRIRunden);

            // Map data is attached only when the setting asks for a map and the online service is
            // active. The grid cell is looked up by the provider's IndexRC, and the border width
            // in cells comes from settings.
            if (Settings.Default.BerichtKarteErzeugen && _mwvm.OnlinedienstAktiv)
            {
                sriReport.KostraRaster = _mwvm.KostraRaster;
                sriReport.KostraRasterZelle = _mwvm.KostraRaster.GetRasterfeld(_sriViewModel.KOSTRALocationProvider.IndexRC);
                sriReport.UmrandungRasterfelder = Settings.Default.BerichtKarteBreiteUmrandung;
            }

            try
            {
                // Errors from writing the PDF and from launching the viewer both end up in the
                // same catch, so a failed viewer launch reports an error even though the file was
                // written.
                sriReport.CreateEinseitig(saveFileDialog.FileName);
                if (MessageBox.Show("Die Datei wurde erstellt.\nSoll die Datei jetzt angezeigt werden?", "Frage", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Process.Start(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler bei der Erstellung/Anzeige der Datei.\nMeldung : " + ex.Message);
            }
        }

        /// <summary>
        /// Ausführung des Commands CloseDialog
        /// </summary>
        private void ExecuteCloseDialog(object sender, ExecutedRoutedEventArgs args)
        {
            // Setting DialogResult closes a window opened with ShowDialog; for a window opened
            // with Show the assignment throws InvalidOperationException. Close then runs for a
            // modeless window.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// CopyToClipboard
        /// </summary>
        private void CopyToClipboard(object sender, ExecutedRoutedEventArgs arg)
        {
            using (new WaitCursorHelper())
            {
                // CanCopyToClipboard guards the SRINumeric.Value read. The image is rendered from
                // that value and the rounding setting, so it matches the arrow position.
                System.Windows.Forms.Clipboard.SetImage(SRIGraphicsHelper.CreateSRIImage(_sriViewModel.SRINumeric.Value, Settings.Default.SRIRunden, true));
            }
        }

        /// <summary>
        /// Prüft ob das Command PrintModelfile ausgeführt werden kann.
        /// </summary>
        private void CanExecutePrintModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            // Only SRINumeric is checked here; WPF requeries this whenever input or focus changes,
            // which greys out print as long as no value exists.
            args.CanExecute = _sriViewModel.SRINumeric.HasValue;
        }

        /// <summary>
        /// Prüft ob das Command CloseDialog ausgeführt werden kann.
        /// </summary>
        private void CanExecuteCloseDialog(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        /// <summary>
        /// Check für dem CopyToClipboard-Command
        /// </summary>
        private void CanCopyToClipboard(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = _sriViewModel.SRINumeric.HasValue;
        }

        /// <summary>
        /// Ruft die Hilfe für das Fenster auf.
        /// </summary>
        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            Help.Instance.ShowHelp(HelpContext.WndSRI);
        }

        /// <summary>
        /// Stellt das ContextHelp-Button im Fenster dar.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Windows shows the title-bar help button only on windows without minimize and
            // maximize boxes, so both bits are cleared from the style before the help style is
            // set.
            uint value = GetWindowLong(hwnd, GWL_STYLE);
            value = value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, value);

            value = GetWindowLong(hwnd, GWL_EXSTYLE);
            // WS_EX_CONTEXTHELP lives in the extended style word, so it is read and written
            // through GWL_EXSTYLE, not GWL_STYLE.
            value = value | WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, value);

            // Style changes are not painted until the frame is recalculated. SWP_FRAMECHANGED
            // forces that, while NOMOVE, NOSIZE and NOZORDER make the zero position, size and
            // insert-after arguments ignored.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                         SWP_NOMOVE | SWP_NOZORDER | SWP_NOSIZE | SWP_FRAMECHANGED);

            // The HwndSource first exists in OnSourceInitialized, so the hook cannot be added
            // earlier, for example in the constructor.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(HelpHook);
        }

        /// <summary>
        /// Eventhandler für das Anklicken von ContextHelp-Button
        /// </summary>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The lower four bits of a WM_SYSCOMMAND wParam are used internally by Windows and
            // must be masked off. For example, 0xF182 & 0xFFF0 gives 0xF180, which still counts as
            // the help button.
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                btHilfe_Click(null, null);
                // Marking the message handled stops default processing, which would otherwise
                // switch the cursor into the question-mark help mode.
                handled = true;
            }
            return IntPtr.Zero;
        }

        #region Externe DLL
        /// <summary/> 
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        /// <summary/> 
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        /// <summary/> 
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        #endregion

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 goes to the same help topic as the title-bar button; other keys pass through
            // unchanged.
            if (e.Key == Key.F1)
            {
                btHilfe_Click(null, null);
            }
        }
    }
}
