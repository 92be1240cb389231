/*
 * Shows rainfall intensities per DIN 1986-100 for one KOSTRA location and exports them as a PDF
 * report or an XML file. The constructor reads the surcharge settings, builds a DIN table cell by
 * cell plus a standard table, creates four DIN1986ViewModel instances from the DIN table and binds
 * them to the four result controls. This order matters because each step reads fields set by the
 * step before it. Print and XML export reuse the same tables and surcharge parameters. The Win32
 * calls replace the minimize and maximize boxes with a title-bar help button that, like F1, opens
 * the dialog's help page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using AlvoRio.Data;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;

using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Kostra.Bericht;

namespace Evdania.Kostra.AlvoRio.Windows
{
    /// <summary>
    /// Interactions for wnddin1986.xaml
    /// </summary>
    public partial class NiederschlagsspendenDin1986Dialog : Window
    {
        /// <summary>
        /// Used for the report name shown in txtOrtsname and passed to the file name generator; may
        /// be null, which Window_Initialized checks.
        /// </summary>
        private readonly Location _location;
        /// <summary>
        /// Used only when building a PDF, to read whether the online service is active and to get
        /// the KOSTRA grid for the map excerpt.
        /// </summary>
        private readonly MainWindowViewModel _mwvm;

        #region Initialisierungsparameter, die unveränderlich sind

        /// <summary>
        /// Filled by GetDINTabelle with DIN-adjusted values; it is the single source for the view
        /// models, the PDF report and both XML writers.
        /// </summary>
        private readonly KOSTRATabelle _tabelleDIN1986;
        /// <summary>
        /// Passed only to the PDF report, alongside the DIN table.
        /// </summary>
        private readonly KOSTRATabelle _tabelleStandard;
        private readonly KOSTRALocationProvider _kostraLocationProvider;

        #endregion

        /// <summary>
        /// Used only to build the window title.
        /// </summary>
        private readonly string vorschrift = "DIN 1986-100:2016-12";

        #region Berechnungsergebnisse

        /// <summary>
        /// Assigned in CreateRegenspendenViewModels and bound to its control in
        /// ConnectModelsToControls; null until then.
        /// </summary>
        private DIN1986ViewModel rwmDach;
        private DIN1986ViewModel rwmGrundstueck5;
        private DIN1986ViewModel rwmGrundstueck10;
        private DIN1986ViewModel rwmGrundstueck15;

        #endregion

        /// <summary>
        /// Stays null when the stored settings have no surcharge (KeinZuschlag). The null is then
        /// passed on unchanged to the DIN calculation, the report and the XML writers.
        /// </summary>
        private DIN1986Params _din1986params;

        #region P/Invoke declarations plus konstants for Windows API (user32)

        /// <summary>
        /// Reads a window style word; used with GWL_STYLE and GWL_EXSTYLE in OnSourceInitialized.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        /// <summary>
        /// Called only to make Windows redraw the frame after the style bits change.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        /// <summary>
        /// Standard Windows API values. Windows ignores the context help style while a minimize or
        /// maximize box is present, so both are removed.
        /// </summary>
        private const uint WS_EX_CONTEXTHELP = 0x00000400;
        private const uint WS_MINIMIZEBOX = 0x00020000;
        private const uint WS_MAXIMIZEBOX = 0x00010000;
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_CONTEXTHELP = 0xF180;

        #endregion

        /// <summary>
        /// Konstruktor für Dialog
        /// </summary>
        public NiederschlagsspendenDin1986Dialog(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, Location location, MainWindowViewModel mwvm)
        {
            // Assigned before InitializeComponent, so the location is already set for any handler
            // that runs while the XAML loads.
            _location = location;
            _mwvm = mwvm;
            InitializeComponent();

            _kostraLocationProvider = kostraLocationProvider;

            // The surcharge parameters are taken over only when a surcharge is configured. This
            // must happen before GetDINTabelle, which reads _din1986params for every cell.
            if (Settings.Default.Din1986Params.Zuschlag != EDIN1986Zuschlag.KeinZuschlag)
            {
                _din1986params = Settings.Default.Din1986Params;
            }

            // The surcharge label and panel are made visible only when a surcharge applies;
            // otherwise they keep their XAML visibility.
            if (_din1986params != null)
            {
                this.lbZuschlagDescription.Visibility = Visibility.Visible;
                this.spZuschlag.Visibility = Visibility.Visible;
                this.tbZuschlag.Text = _din1986params.ToString();
            }

            //Atlas-Tabelle für Konsistenzmatrix und DIN-Berechnungen
            this._tabelleDIN1986 = GetDINTabelle(kostra, kostraLocationProvider);

            //Atlas-Tabelle für anderen Infos
            this._tabelleStandard = kostra.GetNiederschlagsMatrixCustom(
                Dauer.DEFAULT_DAUERSTUFEN_41,
                Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41,
                kostraLocationProvider,
                null);

            Title = "Niederschlagsspenden nach " + vorschrift;

            // Treats the label's current XAML content as a format template and inserts the
            // location description into it.
            lblTitel.Content = string.Format(lblTitel.Content.ToString(), kostraLocationProvider.GetBeschreibung());
            // CreateRegenspendenViewModels needs _tabelleDIN1986 already filled.
            // ConnectModelsToControls needs the view models created, otherwise SetBindSource would
            // receive null.
            BindCommandsToEventhandler();
            CreateRegenspendenViewModels();
            ConnectModelsToControls();
        }

        #region Initialisierung

        #region Private methods

        /// <summary>
        /// Builds the table one cell at a time: one GetNiederschlagEinzelDIN call for each pair of
        /// default duration and return period. Each call applies the current _din1986params, which
        /// may be null.
        /// </summary>
        private KOSTRATabelle GetDINTabelle(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider)
        {
            KOSTRATabelle tabelle = new KOSTRATabelle(Dauer.DEFAULT_DAUERSTUFEN_41);

            foreach (var dauer in Dauer.DEFAULT_DAUERSTUFEN_41)
            {
                foreach (var wkz in Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41)
                {
                    var niederschlagDin1986 = kostra.GetNiederschlagEinzelDIN(dauer, wkz, kostraLocationProvider, _din1986params);
                    tabelle.Add(dauer, wkz, niederschlagDin1986);
                }
            }

            return tabelle;
        }

        #endregion 

        /// <summary>
        /// Fills the location name only when a location was given; otherwise the text box keeps its
        /// XAML content.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            if (_location != null)
                txtOrtsname.Text = _location.BerichtsName;
        }

        /// <summary>
        /// Diese Funktion bindet die ausführbaren Commands an entsprechenden Event-Handlern 
        /// für die CommandBindings.
        /// </summary>
        private void BindCommandsToEventhandler()
        {
            // Each binding pairs a routed command with an Executed and a CanExecute handler.
            // Adding the binding to the window's CommandBindings makes menu items or buttons
            // anywhere in the window that use these commands reach the handlers.
            var cmdBind = new CommandBinding(ApplicationCommands.Print);
            cmdBind.Executed += ExecutePrintModelfile;
            cmdBind.CanExecute += CanExecutePrintModelfile;
            CommandBindings.Add(cmdBind);

            cmdBind = new CommandBinding(ApplicationCommands.Close);
            cmdBind.Executed += new ExecutedRoutedEventHandler(ExecuteCloseDialog);
            cmdBind.CanExecute += new CanExecuteRoutedEventHandler(CanExecuteCloseDialog);
            CommandBindings.Add(cmdBind);

            cmdBind = new CommandBinding(ApplicationCommands.Copy);
            cmdBind.Executed += new ExecutedRoutedEventHandler(CopyToClipboard);
            cmdBind.CanExecute += new CanExecuteRoutedEventHandler(CanCopyToClipboard);
            CommandBindings.Add(cmdBind);

            cmdBind = new CommandBinding(KostraCommands.XMLOutput);
            cmdBind.Executed += new ExecutedRoutedEventHandler(PrintOutputToXML);
            cmdBind.CanExecute += new CanExecuteRoutedEventHandler(CanPrintOutputToXML);
            CommandBindings.Add(cmdBind);
        }
        private void ConnectModelsToControls()
        {
            ctlRegenspendenBerechnungDachflaechen.SetBindSource(this.rwmDach);
            ctlRegenspendenBerechnungGrundstueck5.SetBindSource(this.rwmGrundstueck5);
            ctlRegenspendenBerechnungGrundstueck10.SetBindSource(this.rwmGrundstueck10);
            ctlRegenspendenBerechnungGrundstueck15.SetBindSource(this.rwmGrundstueck15);
        }

        /// <summary>
        /// All four view models share the same DIN table and location provider. The three
        /// Grundstueck models differ only in the fourth argument (5, 10, 15); the roof model uses
        /// its own set of values.
        /// </summary>
        private void CreateRegenspendenViewModels()
        {
            rwmDach = new DIN1986ViewModel(
                _tabelleDIN1986,
                _kostraLocationProvider,
                FlaechenTyp.Dach,
                5,
                5,
                100);

            rwmGrundstueck5 = new DIN1986ViewModel(
                _tabelleDIN1986,
                _kostraLocationProvider,
                FlaechenTyp.Grundstueck,
                5,
                2,
                30);

            rwmGrundstueck10 = new DIN1986ViewModel(
                _tabelleDIN1986,
                _kostraLocationProvider,
                FlaechenTyp.Grundstueck,
                10,
                2,
                30);

            rwmGrundstueck15 = new DIN1986ViewModel(
                _tabelleDIN1986,
                _kostraLocationProvider,
                FlaechenTyp.Grundstueck,
                15,
                2,
                30);
        }

        #endregion

        #region Command-Event-Handlers
        /// <summary>
        /// Asks for a PDF path, using the export folder from the settings and a generated file
        /// name. If the user confirms, it builds a Din1986Report from both tables, the texts from
        /// the dialog and the surcharge parameters.
        /// </summary>
        private void ExecutePrintModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            var dlg = new SaveFileDialog()
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = "PDF Dateien (*.pdf)|*.pdf|Alle Dateien (*.*)|*.*",
                FilterIndex = 0,
                FileName = ReportFilenameGenerator.GetFileName("pdf",
                _kostraLocationProvider.ZeilenIndex,
                _kostraLocationProvider.SpaltenIndex,
                null,
                null,
                _location,
                true)
            };

            // ShowDialog returns bool?, so comparing with true also treats a null result as
            // cancel.
            if (dlg.ShowDialog() == true)
            {
                var report = new Din1986Report(
                    _tabelleDIN1986,
                    _tabelleStandard, 
                    _kostraLocationProvider,
                    txtOrtsname.Text,
                    txtBemerkung.Text, 
                    _din1986params);

                #region Anlegen Kartenausschnitt
                // The map excerpt is added only when the map setting is on and the online service
                // is active. In every other case the report is created without the grid
                // properties.
                if (Settings.Default.BerichtKarteErzeugen)
                {
                    if (_mwvm.OnlinedienstAktiv)
                    {
                        report.KostraRaster = _mwvm.KostraRaster;
                        // Looks up the grid cell of the current location by its row/column index.
                        report.KostraRasterZelle = _mwvm.KostraRaster.GetRasterfeld(_kostraLocationProvider.IndexRC);
                        report.UmrandungRasterfelder = Settings.Default.BerichtKarteBreiteUmrandung;
                    }
                }
                #endregion Anlegen Kartenausschnitt

                // One catch covers both creating the file and opening it, so a failure in either
                // step shows the same message with the exception text.
                try
                {
                    report.CreateEinseitig(dlg.FileName);

                    if (MessageBox.Show("Die Datei wurde erstellt.\nSoll die Datei jetzt angezeigt werden?", "Frage", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(dlg.FileName);
                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("Fehler bei der Erstellung/Anzeige der Datei.\nMeldung : " + e.Message);
                }
            }
        }

        private void ExecuteCloseDialog(object sender, ExecutedRoutedEventArgs args)
        {
            // Reports cancellation to a caller that opened the window with ShowDialog.
            this.DialogResult = false;
            Close();
        }
        private void CopyToClipboard(object sender, ExecutedRoutedEventArgs arg)
        { }
        #endregion

        #region Private Functions

        /// <summary>
        /// Returns one "description|pattern" pair for SaveFileDialog; for example, FormatKOSTRA2020
        /// gives "... RRX (*.rrx)|*.rrx". Unknown formats give an empty filter.
        /// </summary>
        private string GetFilter(EXMLExport format)
        {
            switch (format)
            {
                case EXMLExport.FormatKOSTRA2020:
                    {
                        {
                            return "KOSTRA-SOLNEREX 2020 RRX (*." + GetExt(format) + ")|*." + GetExt(format);
                        }
                    }
                    
                case EXMLExport.FormatLegacy:
                    {
                        return "KOSTRA-SOLNEREX XML (*.xml)|*.xml";
                    }
                    
                default:
                    break;
            }

            return "";
        }

        /// <summary>
        /// Returns the extension without a dot; this feeds both the file name generator and the
        /// filter. Unknown formats give an empty string.
        /// </summary>
        private string GetExt(EXMLExport format)
        {
            switch (format)
            {
                case EXMLExport.FormatKOSTRA2020: return "rrx";
                case EXMLExport.FormatLegacy: return "xml";
                default: break;
            }
            return "";
        }

        /// <summary>
        /// Runs two dialogs in turn, first the format choice and then the save path; cancelling
        /// either ends the export without writing.
        /// </summary>
        private void PrintOutputToXML(object sender, ExecutedRoutedEventArgs arg)
        {
            var dialogFormat = new WndXMLFormat
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = this
            };

            if (dialogFormat.ShowDialog() != true)
            {
                return;
            }

            // The suggested name uses the extension of the chosen format, so the default name
            // matches the filter built from the same format.
            string dateiname = ReportFilenameGenerator.GetFileName(
                GetExt(dialogFormat.XmlExport),
                _kostraLocationProvider.ZeilenIndex,
                _kostraLocationProvider.SpaltenIndex,
                null,
                null,
                _location,
                true);

            var dlg = new Microsoft.Win32.SaveFileDialog()
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = GetFilter(dialogFormat.XmlExport),
                FileName = dateiname
            };

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            dateiname = dlg.FileName;

            Dauer[] dauerstufen = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] wkz = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;

            // Both writers get the same DIN table, the default durations and return periods, the
            // dialog texts and the surcharge parameters. Only the file layout differs.
            if (dialogFormat.XmlExport == EXMLExport.FormatLegacy)
            {
                //Es wird das Format der KOSTRA-SOLNEREX-bis-2010 genutzt
                var xmlWriter = new AlvoRio2010StyleXMLWriter(
                    _tabelleDIN1986,
                    _kostraLocationProvider,
                    dauerstufen,
                    wkz,
                    txtOrtsname.Text,
                    _din1986params,
                    txtBemerkung.Text,
                    fromDIN1986Dialog: true);
                // The success message appears only when WriteXmlFile returns true; a false result
                // shows no message here.
                if (xmlWriter.WriteXmlFile(dateiname))
                {
                    MessageBox.Show("Die Datei wurde exportiert.");
                }
            }
            else if(dialogFormat.XmlExport == EXMLExport.FormatKOSTRA2020)
            {
                var xmlWriter = new AlvoRio2020StyleXMLWriter(this._tabelleDIN1986, this._kostraLocationProvider, dauerstufen, wkz, this.txtOrtsname.Text, _din1986params, txtBemerkung.Text, true);
                if (xmlWriter.WriteXmlFile(dateiname))
                {
                    MessageBox.Show("Die Datei wurde exportiert.");
                }
            }
        }

        /// <summary>
        /// Printing, closing and XML export are always enabled.
        /// </summary>
        private void CanExecutePrintModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanExecuteModifyGrunddaten(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanExecuteCloseDialog(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanCopyToClipboard(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = false;
        }

        private void CanPrintOutputToXML(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        #endregion

        #region Hilfefunktionen
        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            Help.Instance.ShowHelp(HelpIds.RegenDIN1986Dialog);
        }
        #endregion

        #region F1-Hilfe
        /// <summary>
        /// The window handle exists only from this point on, so the style changes and the message
        /// hook are set up here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            uint style = GetWindowLong(hwnd, GWL_STYLE); //get the current style
            style &= ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            SetWindowLong(hwnd, GWL_STYLE, style);   //set the style

            uint exstyle = GetWindowLong(hwnd, GWL_EXSTYLE); //get the current extended style
            exstyle |= WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, exstyle);   //set the extended style

            // SWP_FRAMECHANGED makes Windows apply the changed styles to the title bar. The
            // NOSIZE, NOMOVE and NOZORDER flags keep the size, position and z-order unchanged.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED); //update the non-client area

            // Hook up a message handler
            HwndSource src = PresentationSource.FromVisual(this) as HwndSource;
            // Routes every window message through HelpHook before WPF handles it.
            src.AddHook(new HwndSourceHook(HelpHook));
        }

        /// <summary>
        /// Handles only the title-bar help command; all other messages pass through untouched
        /// because handled stays false.
        /// </summary>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // If user clicked help button (i.e. SysCommand + HELP) show the help
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                btHilfe_Click(null, null);
                // Marking the message handled suppresses the default context help mode, so a click
                // on the help button opens the help page directly.
                handled = true;
            }

            return IntPtr.Zero;
        }
        #endregion

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens the same help page as the help button and the title-bar help button.
            if (e.Key == Key.F1) btHilfe_Click(null, null);
        }
    }
}
