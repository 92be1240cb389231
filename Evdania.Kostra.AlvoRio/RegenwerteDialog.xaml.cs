/*
 * Displays precipitation heights and intensities for one KOSTRA grid cell in a grid and exports
 * them as a PDF report, clipboard text or an RRX or XML file. The constructor fixes the surcharge
 * parameters once, builds the schema list, binds the routed commands and then selects the standard
 * schema, whose SelectionChanged event rebuilds m_tabelle and the grid columns. Every table and
 * export is recomputed through GetNiederschlagsMatrixCustom with the same location provider and
 * _din1986params. OnSourceInitialized alters the native window styles and hooks WM_SYSCOMMAND, so
 * the caption help button and F1 open the same help page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Evdania.Kostra.Bericht;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Kostra.AlvoRio.Windows;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using AlvoRio.Data.AlvoRio.Data;
using Microsoft.Win32;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Zeigt die Regenwerte für die Rasterzelle als Dialog an.
    /// Zudem können verschiedene Exportformate generiert werden.
    /// </summary>
    public partial class RegenwerteDialog : Window
    {
        /// <summary>
        /// Titel der Anzeige
        /// </summary>
        private readonly string title = "Niederschlagshöhen und -spenden" + Environment.NewLine + "nach ALVORIO 2020";

        /// <summary>
        /// KOSTRA
        /// </summary>
        private KOSTRA2020 _kostra;

        /// <summary>
        /// KostraLocationProvider
        /// </summary>
        private KOSTRALocationProvider _kostraLocationProvider;

        /// <summary>
        /// DIN1986Params
        /// </summary>
        private DIN1986Params _din1986params;

        /// <summary>
        /// MainWindowViewModel
        /// </summary>
        private MainWindowViewModel _mwvm;

        /// <summary>
        /// m_schemas must be created by InitSchemata before InitComboboxes reads its names;
        /// m_tabelle is replaced on every schema change and is the grid's data source; m_location
        /// may be null, which the constructor and WriteReport check before reading BerichtsName.
        /// </summary>
        private Tabellenschemata m_schemas;
        private RegenwerteTabelle m_tabelle;
        private readonly Location m_location;

        /// <summary>
        /// Win32 style bits changed in OnSourceInitialized: the two box bits are cleared from the
        /// normal style, and the context help bit is set in the extended style.
        /// </summary>
        private const uint WS_EX_CONTEXTHELP = 0x00000400;
        private const uint WS_MINIMIZEBOX = 0x00020000;
        private const uint WS_MAXIMIZEBOX = 0x00010000;

        /// <summary>
        /// GetWindowLong and SetWindowLong read and write a style word selected by GWL_STYLE or
        /// GWL_EXSTYLE.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint newStyle);

        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
          IntPtr hwnd,
          IntPtr hwndInsertAfter,
          int x,
          int y,
          int width,
          int height,
          uint flags);

        /// <summary>
        /// Flags for SetWindowPos so the call keeps size, position and z-order and only makes
        /// Windows recompute the frame after the style change.
        /// </summary>
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;

        /// <summary>
        /// WM_SYSCOMMAND with SC_CONTEXTHELP is what the caption help button sends; HelpHook
        /// compares against these.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CONTEXTHELP = 0xF180;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="kostra">KOSTRA</param>
        /// <param name="kostraLocationProvider">KostraLocationProvider</param>
        /// <param name="location">Ort</param>
        /// <param name="mwvm">MainWindowViewModel</param>
        public RegenwerteDialog(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, Location location,
            MainWindowViewModel mwvm)
        {
            // The provider and KOSTRA instance are stored for reuse, because each table, PDF and
            // XML export calls GetNiederschlagsMatrixCustom again instead of caching a result.
            _kostra = kostra;
            _kostraLocationProvider = kostraLocationProvider;
            // _din1986params stays null unless the surcharge setting is on and a surcharge other
            // than KeinZuschlag is configured. Passing null to GetNiederschlagsMatrixCustom is what yields
            // values without a surcharge throughout this dialog.
            if (Properties.Settings.Default.ZuschlagAnwendenTabelle
                && Properties.Settings.Default.Din1986Params.Zuschlag != EDIN1986Zuschlag.KeinZuschlag)
            {
                _din1986params = Properties.Settings.Default.Din1986Params;
            }

            _mwvm = mwvm;
            m_location = location;
            InitializeComponent();
            // A null description becomes an empty string, and the label's XAML content is used as
            // a format string whose {0} receives it.
            var sBereinigtRasterfeldBeschreibung = kostraLocationProvider.GetBeschreibung() ?? "";
            lblTitel.Content = string.Format(lblTitel.Content.ToString(), sBereinigtRasterfeldBeschreibung);

            // The surcharge label, panel and text are shown only when a surcharge is active, i.e.
            // when _din1986params was set above.
            if (Properties.Settings.Default.ZuschlagAnwendenTabelle && _din1986params != null)
            {
                lbZuschlagDescription.Visibility = Visibility.Visible;
                spZuschlag.Visibility = Visibility.Visible;
                tbZuschlag.Text = _din1986params.ToString();
            }

            // InitSchemata must run before InitComboboxes, since the combobox is filled from
            // m_schemas.
            InitSchemata();
            InitComboboxes();

            if (location != null)
            {
                txtOrtsname.Text = location.BerichtsName;
            }

            // SelectStandardSchema comes last because changing the selection raises
            // SelectionChanged, which builds the table and needs schemas, grid and provider to be
            // ready.
            BindCommandsToEventhandler();
            SelectStandardSchema();
        }

        private void SelectStandardSchema()
        {
            // If the standard schema name is not in the list, IndexOf returns -1, nothing is
            // selected, no table is built and Schema stays without a selected name.
            cbSchema.SelectedIndex = cbSchema.Items.IndexOf(Tabellenschemata.SCHEMA4x_NAME);
        }

        /// <summary>
        /// Bindet Eventhandler
        /// </summary>
        private void BindCommandsToEventhandler()
        {
            // Print, Close, Copy and the custom XML command are routed to this window's handlers;
            // Copy and XML are enabled only while a schema is selected.
            var printBinding = new CommandBinding(ApplicationCommands.Print);
            printBinding.Executed += ExecutePrintModelfile;
            printBinding.CanExecute += CanExecutePrintModelfile;
            CommandBindings.Add(printBinding);
            CommandBindings.Add(printBinding);
            var closeBinding = new CommandBinding(ApplicationCommands.Close);
            closeBinding.Executed += CancelModifying;
            closeBinding.CanExecute += CanCancelModifying;
            CommandBindings.Add(closeBinding);
            var clipboardBinding = new CommandBinding(ApplicationCommands.Copy);
            clipboardBinding.Executed += CopyToClipboard;
            clipboardBinding.CanExecute += CanCopyToClipboard;
            CommandBindings.Add(clipboardBinding);
            var xmlBinding = new CommandBinding(KostraCommands.XMLOutput);
            xmlBinding.Executed += PrintOutputToXML;
            xmlBinding.CanExecute += CanPrintOutputToXML;
            CommandBindings.Add(xmlBinding);
        }

        /// <summary>
        /// Initialisiert die Combobox (Schemata) anhand der übergebenen intervallSchemata.
        /// </summary>
        private void InitComboboxes()
        {
            // The items are plain schema names; the Schema property looks the schema up again by
            // the selected string.
            cbSchema.ItemsSource = m_schemas.GetSchemaNames();
        }

        /// <summary>
        /// Befüllt die Tabelle mit Werten anhand der übergebenen BerechnungParameter.
        /// </summary>
        private void FillTable(IEnumerable<Dauer> dauerstufen, IEnumerable<Wiederkehrzeit> wiederkehrzeiten)
        {
            // Einträge setzen
            KOSTRATabelle tabelle = _kostra.GetNiederschlagsMatrixCustom(
                dauerstufen,
                wiederkehrzeiten,
                _kostraLocationProvider,
                _din1986params);

            // Each duration/return-period pair is copied from the computed matrix into m_tabelle
            // as intensity (Spende) and height (Hoehe); the rows were created in SelectSchema
            // beforehand.
            foreach (Dauer dstufe in dauerstufen)
            {
                foreach (Wiederkehrzeit twert in wiederkehrzeiten)
                {
                    Niederschlag w = tabelle.GetNiederschlag(dstufe, twert);
                    m_tabelle.SetRegenwerte(dstufe, twert, w.Spende, w.Hoehe);
                }
            }

            // Columns are locked against editing and reordering, and every odd index is shaded,
            // e.g. with five columns indices 1 and 3 get the light grey background while 0, 2 and
            // 4 keep the default.
            foreach (var col in dataGridRegenwerte.Columns)
            {
                col.IsReadOnly = true;
                col.CanUserReorder = false;
                if (dataGridRegenwerte.Columns.IndexOf(col) % 2 != 0)
                {
                    col.CellStyle = new Style(typeof(DataGridCell));
                    col.CellStyle.Setters.Add(new Setter(BackgroundProperty, new SolidColorBrush(Color.FromRgb(241, 241, 241))));
                }
            }
        }

        /// <summary>
        /// Erstellt die Tabelle anhand des gerade ausgewählten
        /// Schemas. Wo zuvor Tabellenzeilen waren, sind jetzt keine mehr. Und andersherum genauso.
        /// </summary>
        private void SelectSchema()
        {
            // Without a selected schema the previous table and grid stay as they are.
            if (Schema != null)
            {
                IEnumerable<Dauer> dauerstufen = Schema.Dauerstufen
                    .Select(d => Dauer.Create(d.Wert));

                IEnumerable<Wiederkehrzeit> wiederkehrzeiten = Schema.Wiederkehrzeiten
                    .Select(Wiederkehrzeit.Create);

                // The order matters: the header description first defines the table columns, then
                // one row per duration is added, then the grid columns are built, and only after
                // binding the view are the values filled and the columns styled.
                m_tabelle = new RegenwerteTabelle();
                EvdaniaHeaderDescripition headerdescr = Schema.CreateHeaderDescription();
                headerdescr.FillTableColumns(m_tabelle);
                m_tabelle.AddRows(dauerstufen);
                headerdescr.FillGridColumns(this, dataGridRegenwerte);
                dataGridRegenwerte.ItemsSource = m_tabelle.DefaultView;

                FillTable(dauerstufen, wiederkehrzeiten);
            }
        }

        /// <summary>
        /// Legt Tabellenschemata fest.
        /// </summary>
        private void InitSchemata()
        {
            m_schemas = new Tabellenschemata();
            m_schemas.CreateDefaults();
        }

        private void WriteReport(BasisBericht report)
        {
            // Open must succeed before anything is written; if it fails the method returns without
            // calling Close.
            EvdaniaHeaderDescripition headerdescription = Schema.CreateHeaderDescription();
            if (!report.Open())
            {
                return;
            }

            // Only a ClipboardBericht gets content: four tab-separated key/value lines, e.g.
            // "Ortsname" followed by a tab and the location's BerichtsName or an empty string when
            // there is no location, then the grid as table "Regenwerte"; other report types are
            // only opened and closed.
            if (report is ClipboardBericht)
            {
                var format = "{0}\t{1}";
                report.WriteComment(string.Format(format, "Rasterfeld", _kostraLocationProvider.GetBeschreibung()));
                report.WriteComment(string.Format(format, "Ortsname", m_location != null ? m_location.BerichtsName : string.Empty));
                report.WriteComment(string.Format(format, "Bemerkung", txtBemerkungen.Text));
                report.WriteComment(string.Format(format, "Tabellenschema", Schema.Name));
                report.WriteTable("Regenwerte", headerdescription, dataGridRegenwerte);
            }

            report.Close();
        }

        /// <summary>
        /// Gibt das aktuell ausgewählte Schema zurück.
        /// </summary>
        private Tabellenschema Schema => m_schemas.GetSchema(cbSchema.SelectedItem as string);

        /// <summary>
        /// EventHandler:
        /// Neues Tabellenschema ausgewählt
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void cbSchema_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectSchema();
        }

        /// <summary>
        /// Erzeugt Modelldatei (PDF).
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">ExecutedRoutedEventArgs</param>
        private void ExecutePrintModelfile(object sender, ExecutedRoutedEventArgs args)
        {
            // The file name proposal is built from the cell's row and column index and the
            // location, with extension "pdf"; the export directory comes from the settings.
            var savedialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "PDF Dateien (*.pdf)|*.pdf|Alle Dateien (*.*)|*.*",
                FilterIndex = 0,
                InitialDirectory = Properties.Settings.Default.ExportPathWithDefault,
                FileName = ReportFilenameGenerator.GetFileName(
                    "pdf",
                    _kostraLocationProvider.ZeilenIndex,
                    _kostraLocationProvider.SpaltenIndex,
                    null,
                    null,
                    m_location,
                    false)
            };

            if (savedialog.ShowDialog() != true)
            {
                return;
            }

            // With ExportStandardSchema set, the PDF always uses the default 41 grid regardless of
            // the on-screen schema; otherwise it uses the selected schema's durations and return
            // periods.
            Dauer[] dauerstufen = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] wiederkehrzeiten = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;
            if (!Properties.Settings.Default.ExportStandardSchema)
            {
                dauerstufen = Schema.Dauerstufen
                    .Select(d => Dauer.Create(d.Wert))
                    .ToArray();

                wiederkehrzeiten = Schema.Wiederkehrzeiten
                    .Select(Wiederkehrzeit.Create)
                    .ToArray();
            }

            // Two matrices are computed, one with the configured surcharge and one with null
            // parameters, so the report can show values with and without surcharge; when no
            // surcharge is active both are computed with null and match.
            KOSTRATabelle tabelle = _kostra.GetNiederschlagsMatrixCustom(
                dauerstufen,
                wiederkehrzeiten,
                _kostraLocationProvider,
                _din1986params);

            KOSTRATabelle tabelleohnezuschlag = _kostra.GetNiederschlagsMatrixCustom(
                dauerstufen,
                wiederkehrzeiten,
                _kostraLocationProvider,
                null);

            var report = new NiederschlagReport(
                tabelle,
                tabelleohnezuschlag,
                _kostraLocationProvider,
                dauerstufen,
                wiederkehrzeiten,
                txtOrtsname.Text,
                txtBemerkungen.Text,
                _din1986params);

            // The map data is attached only when map output is enabled in the settings and the
            // online service of the main view model is active.
            if (Properties.Settings.Default.BerichtKarteErzeugen && _mwvm.OnlinedienstAktiv)
            {
                report.KostraRaster = _mwvm.KostraRaster;
                report.KostraRasterZelle =
                    _mwvm.KostraRaster.GetRasterfeld(_kostraLocationProvider.IndexRC);
                report.UmrandungRasterfelder = Properties.Settings.Default.BerichtKarteBreiteUmrandung;
            }

            // Both the PDF creation and the optional opening of the file run inside the try, so a
            // failure in either is shown as one error message instead of propagating.
            try
            {
                report.CreateDreiseitig(savedialog.FileName);

                if (MessageBox.Show("Die Datei wurde erstellt.\nSoll die Datei jetzt angezeigt werden?", "Frage", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Process.Start(savedialog.FileName);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Fehler bei der Erstellung/Anzeige der Datei." +
                                "\nMeldung : " + e.Message);
            }
        }

        private void CancelModifying(object sender, ExecutedRoutedEventArgs args)
        {
            // Setting DialogResult requires that the window was opened with ShowDialog.
            DialogResult = false;
            Close();
        }

        private void CopyToClipboard(object sender, ExecutedRoutedEventArgs arg)
        {
            // The table header named "Regenwerte" is registered before WriteReport writes the
            // table of the same name.
            var clipboardBericht = new ClipboardBericht();
            clipboardBericht.AddTableWithColumnHeader("Regenwerte");
            WriteReport(clipboardBericht);
        }

        private string GetFilter(EXMLExport format)
        {
            switch (format)
            {
                case EXMLExport.FormatKOSTRA2020:
                    // The extension comes from GetExt, so the filter and the proposed file name
                    // always agree, e.g. "ALVORIO 2020 RRX (*.rrx)|*.rrx".
                    return "ALVORIO 2020 RRX (*." + GetExt(format) + ")|*." + GetExt(format);
                // The legacy filter uses the same "xml" extension that GetExt returns for this
                // format.
                case EXMLExport.FormatLegacy:
                    return "ALVORIO XML (*.xml)|*.xml";
                // An unknown format yields an empty filter, matching the empty extension from
                // GetExt.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Extension for the chosen export format, used both for the proposed file name and in
        /// GetFilter.
        /// </summary>
        private string GetExt(EXMLExport format)
        {
            switch (format)
            {
                case EXMLExport.FormatKOSTRA2020:
                    return "rrx";
                case EXMLExport.FormatLegacy:
                    return "xml";
                default:
                    return "";
            }
        }
        private void PrintOutputToXML(object sender, ExecutedRoutedEventArgs arg)
        {
            // The format window is owned by this dialog and centered on it; cancelling it ends the
            // export before any file dialog appears.
            var wndxml = new WndXMLFormat();
            wndxml.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wndxml.Owner = this;

            if (wndxml.ShowDialog() != true)
            {
                return;
            }

            var sFileName = ReportFilenameGenerator.GetFileName(
                GetExt(wndxml.XmlExport),
                _kostraLocationProvider.ZeilenIndex,
                _kostraLocationProvider.SpaltenIndex,
                null,
                null,
                m_location,
                false);

            SaveFileDialog savedialog = new Microsoft.Win32.SaveFileDialog()
            {
                InitialDirectory = Properties.Settings.Default.ExportPathWithDefault,
                Filter = GetFilter(wndxml.XmlExport),
                FileName = sFileName,
            };
            if (savedialog.ShowDialog() != true)
            {
                return;
            }

            // From here on the path chosen in the save dialog replaces the generated proposal.
            sFileName = savedialog.FileName;

            // As with the PDF, ExportStandardSchema decides between the default 41 grid and the
            // selected schema.
            Dauer[] dauerstufen = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] wiederkehrzeiten = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;
            if (!Properties.Settings.Default.ExportStandardSchema)
            {
                dauerstufen = Schema.Dauerstufen
                    .Select(d => Dauer.Create(d.Wert))
                    .ToArray();

                wiederkehrzeiten = Schema.Wiederkehrzeiten
                    .Select(Wiederkehrzeit.Create)
                    .ToArray();
            }

            // The exported matrix includes the surcharge when one is active; unlike the PDF, no
            // second matrix without surcharge is computed.
            KOSTRATabelle auslage = _kostra.GetNiederschlagsMatrixCustom(
                dauerstufen,
                wiederkehrzeiten,
                _kostraLocationProvider,
                _din1986params);

            // The two writers take the same arguments; the confirmation is shown only when
            // WriteXmlFile returns true, a false result shows no message.
            if (wndxml.XmlExport == EXMLExport.FormatLegacy)
            {
                var writer = new AlvoRio2010StyleXMLWriter(
                    auslage,
                    _kostraLocationProvider,
                    dauerstufen,
                    wiederkehrzeiten,
                    txtOrtsname.Text,
                    _din1986params,
                    txtBemerkungen.Text,
                    false);

                if (writer.WriteXmlFile(sFileName))
                {
                    MessageBox.Show("Die Datei wurde exportiert.");
                }
            }
            else if (wndxml.XmlExport == EXMLExport.FormatKOSTRA2020)
            {
                var writer = new AlvoRio2020StyleXMLWriter(
                    auslage,
                    _kostraLocationProvider,
                    dauerstufen,
                    wiederkehrzeiten,
                    txtOrtsname.Text,
                    _din1986params,
                    txtBemerkungen.Text,
                    false);

                if (writer.WriteXmlFile(sFileName))
                {
                    MessageBox.Show("Die Datei wurde exportiert.");
                }
            }
            
        }

        private void CanExecutePrintModelfile(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanCancelModifying(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        private void CanCopyToClipboard(object sender, CanExecuteRoutedEventArgs args)
        {
            // Copy needs a schema because WriteReport reads Schema.Name and its header
            // description.
            args.CanExecute = Schema != null;
        }

        private void CanPrintOutputToXML(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = Schema != null;
        }

        private void btHilfe_Click(object sender, RoutedEventArgs e)
        {
            Common.Help.Instance.ShowHelp(Common.HelpIds.RegenstatsitikDialog);
        }

        /// <summary>
        /// The native handle exists only from this point on, so the style changes must happen here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            uint rc = GetWindowLong(hwnd, GWL_STYLE);
            // Windows shows the caption help button only when neither minimize nor maximize box is
            // present, so both are cleared before the help bit is set.
            rc = rc & ~WS_MINIMIZEBOX;
            rc = rc & ~WS_MAXIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, rc);
            rc = GetWindowLong(hwnd, GWL_EXSTYLE);
            rc = rc | WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, rc);
            // SWP_FRAMECHANGED makes the new styles take effect on the existing frame without
            // moving or resizing the window.
            SetWindowPos(
              hwnd,
              IntPtr.Zero,
              0,
              0,
              0,
              0,
              SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
            var source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(HelpHook);
        }

        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The low four bits of a system command's wParam are used by Windows itself, so they
            // are masked off before comparing with SC_CONTEXTHELP.
            if (msg == WM_SYSCOMMAND && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                btHilfe_Click(null, null);
                // Marking the message handled stops the default context help mode; zero is the
                // required return value for a processed WM_SYSCOMMAND.
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 opens the same help page as the caption button; btHilfe_Click ignores its
            // arguments, so null is passed for both.
            if (e.Key == Key.F1)
            {
                btHilfe_Click(null, null);
            }
        }

        private void dataGridRegenwerte_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }

        private void dataGridRegenwerte_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }
    }
}
