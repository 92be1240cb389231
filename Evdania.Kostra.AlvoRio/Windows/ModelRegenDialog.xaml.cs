/*
 * Shows a model rain for one KOSTRA grid cell in a dialog and exports it as a PDF report, a
 * DAT/REG rain file or a clipboard table. The constructor builds the calculation parameters and an
 * optional surcharge from the settings. It then lets ModellregenCalculator fill the single
 * ModellRegenTabelle that the grid, the chart and the total-height box all show. Later changes to
 * the parameters refill that same table through CalculationParamsChanged. The routed commands
 * Print, SaveAs and Copy read the current table, chart and parameters. Native window styles add a
 * title-bar help button, which, like F1 and the help button, opens the help page for this dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using C1.Chart;
using C1.WPF.Chart;
using Evdania.ImportExport.Adapters;
using Evdania.ImportExport.MD;
using Evdania.Kostra.Bericht;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using Dauer = Evdania.Libs.KOSTRA2020.Core.Dauer;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace Evdania.Kostra.AlvoRio.Windows
{
    public partial class ModelRegenDialog
    {
        private readonly string title = "Modellregen";
        /// <summary>
        /// Interval widths in minutes that the MD export accepts; CreateModelfile checks the
        /// unrounded width against them with exact double equality.
        /// </summary>
        private readonly List<double> AllowedIntervalbreitenForMDExport = new List<double> { 5.0, 10.0, 15.0, 20.0, 30.0, 60.0, 120.0, 180.0, 240.0, 360.0, 720.0, 1440.0 };
        private Location m_location;
        private KostraKoordinate m_Koordinate;
        private ModellregenCalculationParams m_parameter;
        private ModellregenCalculator calculator;
        private ModellRegenTabelle tabelle;
        private EvdaniaHeaderDescripition headerDescription;
        /// <summary>
        /// Stays null unless the surcharge setting is on and a real surcharge is chosen; null then
        /// flows to the calculator and the PDF report.
        /// </summary>
        private DIN1986Params _din1986Params;
        private readonly MainWindowViewModel _mwvm;
        /// <summary>
        /// Filled by CreateAllowedModellregenDauerstufen with the default durations up to 720
        /// minutes.
        /// </summary>
        private ObservableCollection<Dauer> AllowedModellregenDauerstufen = new ObservableCollection<Dauer>();

        #region Constructors

        public ModelRegenDialog(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, KostraKoordinate koordinate, Location location, MainWindowViewModel mwvm)
        {
            InitializeComponent();
            m_location = location;
            m_Koordinate = koordinate;
            // The label text from the markup holds a format placeholder that receives the
            // grid-cell description.
            lblTitel.Content = string.Format(lblTitel.Content.ToString(), kostraLocationProvider.GetBeschreibung());
            _mwvm = mwvm;

            // Combobox item sources must be set before the data contexts are assigned in
            // ConnectModelsToControls, so the bound selections can match an item.
            InitComboboxes();

            tabelle = new ModellRegenTabelle();

            m_parameter = new ModellregenCalculationParams(kostra, kostraLocationProvider, location);
            // Subscribed before the first calculation, so every later change of the listed
            // properties recalculates the table.
            m_parameter.PropertyChanged += CalculationParamsChanged;
            // Surcharge parameters are taken only when the setting is on and the surcharge is not
            // KeinZuschlag. Otherwise _din1986Params stays null, and null is passed to the calculator and
            // the report.
            if (Settings.Default.ZuschlagAnwendenModellregen && Settings.Default.Din1986Params.Zuschlag != EDIN1986Zuschlag.KeinZuschlag) _din1986Params = Settings.Default.Din1986Params;

            // The check on _din1986Params is enough on its own, because it is only set when the
            // setting is on; the surcharge row is hidden otherwise.
            if (Settings.Default.ZuschlagAnwendenModellregen && _din1986Params != null)
            {
                lbZuschlagDescription.Visibility = Visibility.Visible;
                spZuschlag.Visibility = Visibility.Visible;
                tbZuschlag.Text = _din1986Params.ToString();
            }

            tabelle = new ModellRegenTabelle();
            // The calculator keeps references to tabelle and m_parameter and writes its results
            // into tabelle, which every view below then shares.
            calculator = new ModellregenCalculator(tabelle, m_parameter, _din1986Params);
            calculator.Calculate();

            BindCommandsToEventhandler();
            // headerDescription must exist before FillGridColumns and is reused later when the
            // table is copied to the clipboard.
            CreateHeaderDescription();
            headerDescription.FillGridColumns(this, dataGridModellregen);
            ConnectModelsToControls();
            CreateAllowedModellregenDauerstufen();
            // With a reversed Y axis, larger rain heights point downward, so the bars hang from
            // the top.
            c1ChartModelregen.AxisY.Reversed = true;
            c1ChartModelregen.AxisY.Title = "Niederschlagshöhe [mm]";
            c1ChartModelregen.AxisX.MinorUnit = 1;
            c1ChartModelregen.AxisX.Title = "Intervall [-]";
            // A cluster size of 100 percent makes each bar fill its whole interval slot, so
            // neighbouring intervals touch.
            c1ChartModelregen.Options.ClusterSize = new ElementSize { SizeType = ElementSizeType.Percentage, Value = 100 };
        }

        /// <summary>
        /// Keeps default durations in list order and stops at the first one longer than 720
        /// minutes. Anything after it is skipped even if shorter, so the result depends on the list
        /// being sorted.
        /// </summary>
        private void CreateAllowedModellregenDauerstufen()
        {
            foreach (var dauer in Dauer.DEFAULT_DAUERSTUFEN_41)
            {
                if (dauer.DauerMinuten > 720) break;
                AllowedModellregenDauerstufen.Add(dauer);
            }
        }

        #endregion Constructors

        /// <summary>
        /// Print command: asks for a PDF path, builds a ModelRegenReport from the current
        /// parameters, chart and grid, and offers to open the file.
        /// </summary>
        private void ExecutePrintModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            // The suggested name comes from the same generator as the DAT export, with its
            // extension switched to pdf.
            var saveDialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = "PDF Dateien (*.pdf)|*.pdf|Alle Dateien (*.*)|*.*",
                FilterIndex = 0,
                FileName = Path.ChangeExtension(ReportFilenameGenerator.GetFileName("dat", m_parameter.KostraLocationProvider.ZeilenIndex, m_parameter.KostraLocationProvider.SpaltenIndex, m_parameter.Dauer, m_parameter.Wiederkehrzeit, m_location, false), "pdf")
            };

            // ShowDialog returns a nullable bool; both false and null cancel.
            if (saveDialog.ShowDialog() != true) return;

            ModelRegenReport bericht = new ModelRegenReport(m_parameter.KostraLocationProvider, Dauer.DEFAULT_DAUERSTUFEN_41, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, txtOrtsname.Text, string.Empty, _din1986Params);
            // The map is added only when the setting asks for it and the online service is active,
            // because the raster comes from the main view model.
            if (Settings.Default.BerichtKarteErzeugen && _mwvm.OnlinedienstAktiv)
            {
                bericht.KostraRaster = _mwvm.KostraRaster;
                bericht.KostraRasterZelle = _mwvm.KostraRaster.GetRasterfeld(m_parameter.KostraLocationProvider.IndexRC);
                bericht.UmrandungRasterfelder = Settings.Default.BerichtKarteBreiteUmrandung;
            }

            try
            {
                using Image diagram = CreateImage(c1ChartModelregen);
                // The interval width is duration divided by interval count, for example 60 min /
                // 12 = 5.0 min. The chart image is disposed by the using declaration once the
                // report is written.
                bericht.MakeDocument(diagram, dataGridModellregen, saveDialog.FileName, m_parameter.Dauer, m_parameter.Wiederkehrzeit, (double)m_parameter.Dauer.DauerMinuten / m_parameter.AnzahlIntervalle, tbGesamtregenHoehe.Text, cmbModellregentyp.Text);
                if (MessageBox.Show("Die Datei wurde erstellt.\nSoll die Datei jetzt angezeigt werden?", "Frage",
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Process.Start(saveDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // Failures while writing or opening the PDF are only reported to the user; nothing
                // is rethrown.
                MessageBox.Show("Fehler bei der Erstellung/Anzeige der Datei.\nMeldung : " + ex.Message);
            }
        }

        /// <summary>
        /// Points the input controls at m_parameter and the result views at tabelle, so markup
        /// bindings on them resolve against these objects.
        /// </summary>
        private void ConnectModelsToControls()
        {
            txtOrtsname.DataContext = m_parameter;
            cmbDauerstufe.DataContext = m_parameter;
            cmbWiederkehrzeit.DataContext = m_parameter;
            cmbModellregentyp.DataContext = m_parameter;
            nmAnzahl.DataContext = m_parameter;
            tbSpitze.DataContext = m_parameter;
            tbGesamtregenHoehe.DataContext = tabelle;
            dataGridModellregen.ItemsSource = tabelle;
            // The Y axis maximum is the largest interval height rounded up to whole millimetres,
            // for example 23.4 mm gives 24.
            c1ChartModelregen.AxisY.Max = Math.Ceiling(tabelle.Select(zeile => zeile.Hoehe).Max());
            c1ChartModelregen.ItemsSource = tabelle;
        }

        /// <summary>
        /// Maps the standard commands to this dialog: Close closes it, SaveAs writes the rain file,
        /// Print creates the PDF and Copy puts the table on the clipboard.
        /// </summary>
        private void BindCommandsToEventhandler()
        {
            var binding = new CommandBinding(ApplicationCommands.Close);
            binding.Executed += ExecuteCloseDialog;
            binding.CanExecute += CanExecuteCloseDialog;
            CommandBindings.Add(binding);

            binding = new CommandBinding(ApplicationCommands.SaveAs);
            binding.Executed += ExecuteCreateModelfile;
            binding.CanExecute += CanExecuteCreateModelfile;
            CommandBindings.Add(binding);

            binding = new CommandBinding(ApplicationCommands.Print);
            binding.Executed += ExecutePrintModelfile;
            binding.CanExecute += CanExecutePrintModelfile;
            CommandBindings.Add(binding);

            CommandBindings.Add(binding);
            binding = new CommandBinding(ApplicationCommands.Copy);
            binding.Executed += ExecuteCopyToClipboard;
            binding.CanExecute += CanExecuteCopyToClipboard;
            CommandBindings.Add(binding);
        }

        private void InitComboboxes()
        {
            // Duration and return-period choices come from the model-rain schema in the settings,
            // not from the fixed default lists.
            cmbDauerstufe.ItemsSource = Settings.Default.SchemaModellregen.Dauerstufen.Select(dauer => Dauer.Create(dauer.Wert));
            cmbWiederkehrzeit.ItemsSource = Settings.Default.SchemaModellregen.Wiederkehrzeiten.Select(Wiederkehrzeit.Create);
            cmbModellregentyp.ItemsSource = ModelRegenTyp.DEFAULT_MODELLREGENTYPEN_41;
        }

        /// <summary>
        /// Only these property names trigger a recalculation; other property changes leave the
        /// table as it is.
        /// </summary>
        private void CalculationParamsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModellregenCalculationParams.AnzahlIntervalle) || e.PropertyName == nameof(ModellregenCalculationParams.Wiederkehrzeit)
                || e.PropertyName == nameof(ModellregenCalculationParams.ModelRegenTyp) || e.PropertyName == nameof(ModellregenCalculationParams.SpitzeBei)
                || e.PropertyName == nameof(ModellregenCalculationParams.CustomSpitzeAllowed))
            {
                // Calculate refills the same tabelle instance, so the grid source is detached and
                // reattached to make the grid rebuild its rows.
                dataGridModellregen.ItemsSource = null;
                calculator.Calculate();
                c1ChartModelregen.AxisY.Max = Math.Ceiling(tabelle.Select(zeile => zeile.Hoehe).Max());
                dataGridModellregen.ItemsSource = tabelle;
            }
        }

        /// <summary>
        /// Describes the four grid columns, with their bound property, type, header, format and
        /// width, for both the grid and the clipboard export.
        /// </summary>
        private void CreateHeaderDescription()
        {
            headerDescription = new EvdaniaHeaderDescripition();
            headerDescription.AddColumnDescription("Nummer", typeof(int), "Intervall", null, 10, "DefaultCellStyle", "DefaultHeaderStyle");
            headerDescription.AddColumnDescription("Start", typeof(double), "von [min]", "{0:0.0}", 10, "DefaultCellStyle", "DefaultHeaderStyle");
            headerDescription.AddColumnDescription("Ende", typeof(double), "bis [min]", "{0:0.0}", 10, "DefaultCellStyle", "DefaultHeaderStyle");
            headerDescription.AddColumnDescription("Hoehe", typeof(double), "Niederschlagshöhe [mm]", "{0:0.00}", 23, "DefaultCellStyle", "DefaultHeaderStyle");
        }

        /// <summary>
        /// Renders the chart as a 600 by 600 PNG into memory and rewinds the stream so
        /// Image.FromStream reads from the start; the stream stays with the returned image.
        /// </summary>
        private static Image CreateImage(C1FlexChart c1Chart)
        {
            var image = new MemoryStream();
            c1Chart.SaveImage(image, ImageFormat.Png, 600, 600);
            image.Seek(0, SeekOrigin.Begin);
            return Image.FromStream(image);
        }

        /// <summary>
        /// SaveAs command: checks the interval width, asks for a start time and a target file, and
        /// then writes the table as a timed rain series through ExportRegenMdCore.
        /// </summary>
        private void CreateModelfile()
        {
            // This rounded width only feeds the start-time dialog; the check below uses the
            // unrounded quotient.
            double intervallbreite = Math.Round((double)m_parameter.Dauer.DauerMinuten / m_parameter.AnzahlIntervalle, 2);

            // For example, 60 min with 12 intervals gives 5.0 and passes, while 120 min with 7
            // intervals gives 17.142857 and is rejected with the message below.
            if (!AllowedIntervalbreitenForMDExport.Contains((double)m_parameter.Dauer.DauerMinuten / m_parameter.AnzahlIntervalle))
            {
                MessageBox.Show($"Die Intervallbreite {Math.Round((double)m_parameter.Dauer.DauerMinuten / m_parameter.AnzahlIntervalle, 2)} min ist für einen Export in das MD-Format nicht zulässig. Zulässige Intervallbreiten sind: {string.Join(", ", AllowedIntervalbreitenForMDExport)} [min].");
                return;
            }

            var initialDirectory = Settings.Default.ExportPathWithDefault;
            var defaultFileName = ReportFilenameGenerator.GetFileName("dat", m_parameter.KostraLocationProvider.ZeilenIndex, m_parameter.KostraLocationProvider.SpaltenIndex, m_parameter.Dauer, m_parameter.Wiederkehrzeit, m_location, false);

            // The start-time dialog gets the width rounded to whole minutes and a suggested full
            // path, and it is owned by this window so it stays in front.
            var startzeitpunktDialog = new CreateModelRegenDialog((int)Math.Round(intervallbreite), Path.Combine(initialDirectory, defaultFileName))
            {
                Owner = this
            };

            // Cancelling either dialog leaves without writing anything.
            if (startzeitpunktDialog.ShowDialog() != true) return;

            var saveDialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = "Dat Dateien (*.dat)|*.dat|Reg Dateien (*.reg)|*.reg",
                FilterIndex = 0,
                FileName = defaultFileName
            };

            if (saveDialog.ShowDialog() != true) return;

            // DAT-Format
            // RegenschreiberAdapter und RegenreiheAdapter befüllen für den Exporter.WriteFile();
            var kommentare = new List<string> {
                $"ALVORIO 2020 Rasterfeld Zeile: {m_parameter.KostraLocationProvider.ZeilenIndex}, Spalte: {m_parameter.KostraLocationProvider.SpaltenIndex}"
            };
            // The place name is only added as a comment line when the user has entered one.
            if (!string.IsNullOrEmpty(txtOrtsname.Text))
            {
                kommentare.Add(txtOrtsname.Text);
            }
            kommentare.Add($"Modellregen nach {cmbModellregentyp.Text}");
            kommentare.Add($"Dauer: {m_parameter.Dauer}");
            kommentare.Add($"Wiederkehrzeit: {m_parameter.Wiederkehrzeit}");

            //Adapter mit Metainformationen
            var regenschreiber = new RegenschreiberAdapter
            {
                Kommentar = string.Join(Environment.NewLine, kommentare),
                Name = "ALVORIO 2020",
                Station = "KDWD",
                XKoordinate = m_Koordinate.GKRechtswert,
                YKoordinate = m_Koordinate.GKHochwert
            };
            //Adapter mit Intervalldaten
            var regenreiheAdapter = new RegenreiheAdapter();
            // The series adapter gets one comment entry per line. The station adapter above
            // receives the same entries, one per line.
            var kommentarText = new StringBuilder();
            foreach (var kommentar in kommentare)
            {
                kommentarText.AppendLine(kommentar);
            }
            regenreiheAdapter.Kommentar = kommentarText.ToString();
            regenreiheAdapter.Station = "KDWD";
            var gefilterteTabelle = new List<EvdaniaKeyValuePair<DateTime, double?>>();
            foreach (var zeile in tabelle)
            {
                // Each row's timestamp is the chosen start time plus the row's Start in minutes;
                // for example, a 10:00 start and Start 15.0 give 10:15.
                gefilterteTabelle.Add(new EvdaniaKeyValuePair<DateTime, double?>(startzeitpunktDialog.StartTime.AddMinutes(zeile.Start), zeile.Hoehe));
            }
            regenreiheAdapter.Niederschlag = gefilterteTabelle;
            regenreiheAdapter.Intervallbreite = m_parameter.Dauer.DauerMinuten / m_parameter.AnzahlIntervalle;
            // The export window runs from the start time to the start time plus the full duration.
            var datExporter = new ExportRegenMdCore(regenschreiber, regenreiheAdapter,
                                                    startzeitpunktDialog.StartTime,
                                                    startzeitpunktDialog.StartTime.AddMinutes(m_parameter.Dauer.DauerMinuten),
                                                    saveDialog.FileName);

            try
            {
                // Any write error is shown as its message and is not rethrown.
                datExporter.WriteFile();
                MessageBox.Show(string.Format(Properties.Resources.DateiGeschrieben, saveDialog.FileName));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ExecuteCreateModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            CreateModelfile();
        }

        private void ExecuteCloseDialog(object sender, ExecutedRoutedEventArgs args)
        {
            DialogResult = false;
            Close();
        }

        private void ExecuteCopyToClipboard(object sender, ExecutedRoutedEventArgs arg)
        {
            WriteReport(new ClipboardBericht());
        }

        /// <summary>
        /// Writes nothing if Open fails. Only a ClipboardBericht gets the table written and is
        /// closed here.
        /// </summary>
        private void WriteReport(BasisBericht report)
        {
            if (!report.Open()) return;

            if (report is ClipboardBericht)
            {
                report.WriteTable("Modelregen", headerDescription, dataGridModellregen);
                report.Close();
            }
        }

        /// <summary>
        /// Each of the four commands is always enabled.
        /// </summary>
        private void CanExecuteCreateModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanExecutePrintModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanExecuteCloseDialog(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanExecuteCopyToClipboard(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            // The title-bar help button, F1 and the help button all open this help context.
            Common.Help.Instance.ShowHelp(HelpContext.Windows_ModellRegen);
        }

        /// <summary>
        /// Reads a window's style or extended-style bits from user32, selected by the index
        /// argument.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Writes new style bits back; the frame only redraws after SetWindowPos below.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
            IntPtr hwnd,           // window handle
            IntPtr hwndInsertAfter,    // placement-order handle
            int x,                // horizontal position
            int y,                // vertical position
            int width,            // width
            int height,           // height
            uint flags);          // window-positioning options

        /// <summary>
        /// Win32 style, window-position and system-command values used by OnSourceInitialized and
        /// HelpHook.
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

        /// <summary>
        /// Runs once the native window handle exists, which is the earliest point the style calls
        /// can act on it.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            // adding WS_EX_CONTEXTHELP adds the ?-button on the top right corner and 
            // disables system menu. Disable maximize and minimize buttons to restore  
            // normal system menu 
            uint style = GetWindowLong(hwnd, GWL_STYLE);
            // Clearing the maximize and minimize bits removes those buttons, which lets the
            // context help button appear.
            style &= ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
            SetWindowLong(hwnd, GWL_STYLE, style);

            // add context help button
            uint exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            // The context help extended style puts a question-mark button in the title bar.
            exStyle |= WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle);

            // make changes effective
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);

            // The hook sees every window message before WPF handles it, which is how the help
            // button click is caught.
            var source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(HelpHook);
        }

        /// <summary>
        /// Catches the system command sent by the title-bar question-mark button and opens the help
        /// page instead.
        /// </summary>
        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handle WM_SYSCOMMAND with SC_CONTEXTHELP parameter
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                // display help
                btHilfe_Click(null, null);
                // Marking the message as handled stops it from being processed any further by WPF
                // or the default window procedure.
                handled = true;
            }

            // The return value only matters when handled is set, and zero is returned in both
            // cases.
            return IntPtr.Zero;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens the same help page as the help button.
            if (Key.F1 == e.Key) btHilfe_Click(null, null);
        }
    }
}
