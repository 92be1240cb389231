using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.ViewModels;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Interaction logic for WndMehrfachexport.xaml
    /// </summary>
    public partial class WndMehrfachexport
    {
        private readonly MehrfachexportViewModel _mehrfachexportViewModel;
        private readonly MainWindowViewModel _mwvm;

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
        /// Konstruktor des <see cref="WndMehrfachexport"/>s.
        /// </summary>
        public WndMehrfachexport(Evdania.Libs.KOSTRA2020.KOSTRA2020 kostra, global::AlvoRio.Data.Location location, MainWindowViewModel mwvm)
        {
            InitializeComponent();
            _mwvm = mwvm;
            _mehrfachexportViewModel = new MehrfachexportViewModel(kostra, location, _mwvm);
            DataContext = _mehrfachexportViewModel;
            BindCommandsToEventhandler();
        }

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
        }

        /// <summary>
        /// Ausführung des Commands PrintModelfile
        /// </summary>
        private void ExecutePrintModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            // Starts in the configured export folder; any result but OK leaves without exporting.
            System.Windows.Forms.FolderBrowserDialog sfd = new() { SelectedPath = Settings.Default.ExportPathWithDefault };
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            // The export runs on a pool thread with the window's token. The continuation is given
            // no scheduler, so it also runs on a pool thread and reaches the window only through
            // Dispatcher.Invoke.
            System.Threading.Tasks.Task.Run(() => _mehrfachexportViewModel.Export(sfd.SelectedPath, _cancellationTokenSource.Token)).
                ContinueWith(_ =>
                {
                    // A failed export is reported with its cause; otherwise the token decides the
                    // message. This check must come before Close: closing raises OnClosing, which
                    // cancels the token, so after Close every run would count as cancelled.
                    if (_.IsFaulted)
                    {
                        MessageBox.Show($@"Der Mehrfachexport ist fehlgeschlagen: {_.Exception.GetBaseException().Message}");
                    }
                    else if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        Dispatcher.Invoke(Close);
                        MessageBox.Show($@"Der Mehrfachexport in das Verzeichnis {sfd.SelectedPath} wurde erfolgreich durchgeführt.");
                    }
                    else
                    {
                        MessageBox.Show($@"Der Mehrfachexport wurde abgebrochen.");
                    }
                });
        }

        /// <summary>
        /// Ausführung des Commands CloseDialog
        /// </summary>
        private void ExecuteCloseDialog(object sender, ExecutedRoutedEventArgs args)
        {
            // False tells the caller of ShowDialog that the dialog was dismissed.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Prüft ob das Command PrintModelfile ausgeführt werden kann.
        /// </summary>
        private void CanExecutePrintModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = _mehrfachexportViewModel.AtLeastOneExport;
        }

        /// <summary>
        /// Prüft ob das Command CloseDialog ausgeführt werden kann.
        /// </summary>
        private void CanExecuteCloseDialog(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        /// <summary>
        /// Ruft die Hilfe für das Fenster auf.
        /// </summary>
        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            Help.Instance.ShowHelp(HelpContext.WndMehrfachexport);
        }

        /// <summary>
        /// Stellt das Context-Help-Button im Fenster dar.
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from OnSourceInitialized on; earlier it would be zero.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            uint value = GetWindowLong(hwnd, GWL_STYLE);
            // Windows shows the context help button only when neither the minimize nor the
            // maximize box is set, so both are cleared before the extended style is added.
            value = value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, value);

            value = GetWindowLong(hwnd, GWL_EXSTYLE);
            value = value | WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, value);

            // The frame shows the changed styles only after SWP_FRAMECHANGED; the other flags keep
            // position, size and z-order unchanged.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                         SWP_NOMOVE | SWP_NOZORDER | SWP_NOSIZE | SWP_FRAMECHANGED);

            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(HelpHook);
        }

        /// <summary>
        /// Eventhandler für das Mausklick auf das Context-Help-Button.
        /// </summary>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The system uses the low four bits of wParam, so only the masked value identifies the
            // command. Marking the message handled stops the default help-cursor mode and opens
            // this window's help instead.
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                btHilfe_Click(null, null);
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
            if(e.Key == Key.F1)
            {
                btHilfe_Click(null,null);
            }
        }

        private readonly CancellationTokenSource _cancellationTokenSource = new();
        private void WndMehrfachexport_OnClosing(object sender, CancelEventArgs e)
        {
            // Closing the window by any route cancels a running export. All exports of this window
            // share this token source, and it is never renewed.
            _cancellationTokenSource?.Cancel();
        }
    }
}
