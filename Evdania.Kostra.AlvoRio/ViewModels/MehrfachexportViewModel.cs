/*
 * Exports KOSTRA precipitation data for many raster cells in one run and shows the export options
 * and progress to a WPF view through property change notifications. The constructor maps each LAEA
 * coordinate of a multiraster location to its raster cell. Export then walks those cells, builds a
 * row/column location for each, and calls the selected export methods, which write PDF, XML or RRX
 * tables and model-rain files into the target folder. Each export method reads again from the
 * application settings whether a DIN 1986 surcharge applies. Progress runs through InitProgress,
 * one StepProgress per finished cell and EndProgress, which the table and DIN exports also call
 * before rethrowing a write failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using Evdania.ImportExport.Adapters;
using Evdania.ImportExport.MD;
using Evdania.Kostra.Bericht;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using NetTopologySuite.Geometries;

namespace Evdania.Kostra.AlvoRio.ViewModels
{
    internal class MehrfachexportViewModel : INotifyPropertyChanged, IProgressViewModel
    {
        #region Export-Einstellungen

        private bool _exportTabellePDF;
        /// <summary>
        /// Besides its own name, the setter raises AtLeastOneExport, because that property has no
        /// backing field and bindings would otherwise keep a stale value.
        /// </summary>
        public bool ExportTabellePDF
        {
            get => _exportTabellePDF;
            set
            {
                _exportTabellePDF = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AtLeastOneExport));
            }
        }

        private bool _exportTabelleXML;
        /// <summary>
        /// Both XML flags also raise DoAtLeastOneXMLExport, since it is derived from exactly these
        /// two flags.
        /// </summary>
        public bool ExportTabelleXML
        {
            get => _exportTabelleXML;
            set
            {
                _exportTabelleXML = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DoAtLeastOneXMLExport));
                OnPropertyChanged(nameof(AtLeastOneExport));
            }
        }

        private bool _exportDINPDF;
        public bool ExportDINPDF
        {
            get => _exportDINPDF;
            set
            {
                _exportDINPDF = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AtLeastOneExport));
            }
        }

        private bool _exportDINXML;
        public bool ExportDINXML
        {
            get => _exportDINXML;
            set
            {
                _exportDINXML = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(DoAtLeastOneXMLExport));
                OnPropertyChanged(nameof(AtLeastOneExport));
            }
        }

        private bool _exportModellregenMD;
        public bool ExportModellregenMD
        {
            get => _exportModellregenMD;
            set
            {
                _exportModellregenMD = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(AtLeastOneExport));
            }
        }

        /// <summary>
        /// True as soon as any one of the five export flags is set; with all five false, Export
        /// still walks every cell but writes nothing.
        /// </summary>
        public bool AtLeastOneExport => ExportDINXML || ExportDINPDF || ExportTabelleXML || ExportTabellePDF || ExportModellregenMD;

        /// <summary>
        /// Every read runs the Select over the settings schema again, so the list follows the
        /// current settings.
        /// </summary>
        public IEnumerable<Dauer> ModellregenDauerstufen => Properties.Settings.Default.SchemaModellregen.Dauerstufen.Select(dauer => Dauer.Create(dauer.Wert));

        /// <summary>
        /// Plain auto-property with no change notification; the constructor sets it to the first
        /// schema entry, or to the type's default when the schema has no durations.
        /// </summary>
        public Dauer AusgewaehlteDauerstufe { get; set; }

        public IEnumerable<Wiederkehrzeit> ModellregenWiederkehrzeiten => Properties.Settings.Default.SchemaModellregen.Wiederkehrzeiten.Select(Wiederkehrzeit.Create);

        public Wiederkehrzeit AusgewaehlteWiederkehrzeit { get; set; }

        /// <summary>
        /// Start time of the model-rain series; each row's start minutes are added to it, and the
        /// series ends after the selected duration.
        /// </summary>
        public DateTime ModellregenBeginn { get; set; }

        public ModelRegenTyp[] Modellregentypen { get; private set; } = ModelRegenTyp.DEFAULT_MODELLREGENTYPEN_41_NO_CUSTOM;

        public ModelRegenTyp SelectedModellregenTyp { get; set; } = ModelRegenTyp.EulerTyp1;

        /// <summary>
        /// Chooses both the writer and the file extension for the two XML exports; GetExt maps the
        /// two known values to "xml" and "rrx".
        /// </summary>
        public EXMLExport SelectedXMLFormat { get; set; }

        /// <summary>
        /// Content is the text shown in the list, and Tag carries the format value that is meant to
        /// end up in SelectedXMLFormat.
        /// </summary>
        public ComboBoxItem[] XMLFormate { get; private set; } =
            {
                new ComboBoxItem { Content = "XML", Tag = EXMLExport.FormatLegacy},
                new ComboBoxItem { Content = "RRX", Tag = EXMLExport.FormatKOSTRA2020}
            };

        public bool DoAtLeastOneXMLExport => ExportTabelleXML || ExportDINXML;

        public string Bemerkung { get; set; }

        private readonly Evdania.Libs.KOSTRA2020.KOSTRA2020 _kostra;
        /// <summary>
        /// Filled once in the constructor; a HashSet keeps each cell once under RasterZelle's
        /// equality, even when several coordinates map to the same cell.
        /// </summary>
        public HashSet<RasterZelle> Rasterzellen { get; private set; }

        #endregion Export-Einstellungen

        public event PropertyChangedEventHandler PropertyChanged;
        private readonly MainWindowViewModel _mwvm;

        /// <summary>
        /// location must be a MultirasterLocation: the as-cast below yields null for any other
        /// type, and the foreach over it then throws.
        /// </summary>
        public MehrfachexportViewModel(Libs.KOSTRA2020.KOSTRA2020 kostra, global::AlvoRio.Data.Location location, MainWindowViewModel mwvm)
        {
            this._kostra = kostra;
            this._mwvm = mwvm;

            // The surcharge hint is shown only when settings parameters exist and name a surcharge
            // other than KeinZuschlag; otherwise it stays collapsed.
            if (Properties.Settings.Default.Din1986Params != null
              && Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                ZuschlagVisibility = Visibility.Visible;
                ZuschlagDescription = Properties.Settings.Default.Din1986Params.ToString();
            }

            AusgewaehlteDauerstufe = ModellregenDauerstufen.FirstOrDefault();
            AusgewaehlteWiederkehrzeit = ModellregenWiederkehrzeiten.FirstOrDefault();

            // Truncates the current time to the first day of its month at midnight, so the default
            // start never carries the current day or hour.
            ModellregenBeginn = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0);

            this.Rasterzellen = new HashSet<RasterZelle>();
            foreach (Coordinate coordInLAEA in location as MultirasterLocation)
            {
                // The raster looks up the cell containing this LAEA coordinate.
                RasterZelle rasterFeld = this._mwvm.KostraRaster.GetRasterfeldVonLAEA(coordInLAEA);

                this.Rasterzellen.Add(rasterFeld);
            }
        }

        /// <summary>
        /// Each cell runs all selected exports in a fixed order. Cancellation is checked only after
        /// a cell is fully done. A failing export, a file that is not written included, stops the
        /// whole run with its exception, which the window reports.
        /// </summary>
        public void Export(string path, CancellationToken token)
        {
            InitProgress();
            foreach (RasterZelle rasterZelle in this.Rasterzellen)
            {
                // RasterIndexLocation takes the column first and the row second; every export
                // method for this cell receives this location.
                RasterIndexLocation kostraLocationProvider = new RasterIndexLocation(rasterZelle.Spalte, rasterZelle.Zeile);
                if (ExportTabellePDF)
                {
                    DoExportTabellePDF(path, kostraLocationProvider);
                }

                if (ExportTabelleXML)
                {
                    DoExportTabelleXML(path, kostraLocationProvider);
                }

                if (ExportDINPDF)
                {
                    DoExportDINPDF(path, kostraLocationProvider);
                }

                if (ExportDINXML)
                {
                    DoExportDINXML(path, kostraLocationProvider);
                }

                if (ExportModellregenMD)
                {
                    DoExportModellregen(path, kostraLocationProvider, rasterZelle);
                }

                // The step comes before the cancellation check, so the cell just finished still
                // counts in the progress shown.
                StepProgress();
                if (token.IsCancellationRequested)
                {
                    // A cancelled run hides the progress display like a finished one.
                    EndProgress();
                    return;
                }
            }
            EndProgress();
        }

        /// <summary>
        /// Writes a single model-rain file for one cell: it computes the rain table, builds the
        /// header text, converts the cell centre to Gauss-Krüger and hands everything to the MD
        /// writer.
        /// </summary>
        private void DoExportModellregen(string path, RasterIndexLocation kostraLocationProvider, RasterZelle zelle)
        {
            DIN1986Params din1986Params = null;
            // The surcharge applies only when the model-rain setting asks for it and a surcharge
            // other than KeinZuschlag is configured; otherwise the calculator gets null.
            if (Properties.Settings.Default.ZuschlagAnwendenModellregen && Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                din1986Params = Properties.Settings.Default.Din1986Params;
            }

            // Starts empty; it is the table iterated further down, so its rows come from
            // calculator.Calculate, which must run first.
            ModellRegenTabelle modellRegenTabelle = new ModellRegenTabelle();
            ModellregenCalculationParams calculationParameters = new ModellregenCalculationParams(this._kostra, kostraLocationProvider, null)
            {
                Dauer = this.AusgewaehlteDauerstufe,
                Wiederkehrzeit = this.AusgewaehlteWiederkehrzeit,
                ModelRegenTyp = this.SelectedModellregenTyp
            };

            ModellregenCalculator calculator = new ModellregenCalculator(modellRegenTabelle, calculationParameters, din1986Params);
            calculator.Calculate();

            // isDIN1986 is false here even when din1986Params is applied.
            string file = ReportFilenameGenerator.GetFileName("dat", kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex, this.AusgewaehlteDauerstufe, this.AusgewaehlteWiederkehrzeit, null, isDIN1986: false);

            // Each entry becomes one line of the file comment: the cell's row and column, the
            // model-rain type, the duration and the return period.
            List<string> list = new List<string>
                                    {
                                        $"ALVORIO 2020 Rasterfeld Zeile: {kostraLocationProvider.ZeilenIndex}, Spalte: {kostraLocationProvider.SpaltenIndex}",
                                        $"Modellregen nach {this.SelectedModellregenTyp}",
                                        $"Dauer: {this.AusgewaehlteDauerstufe}",
                                        $"Wiederkehrzeit: {this.AusgewaehlteWiederkehrzeit}"
                                    };

            if (!string.IsNullOrEmpty(this.Bemerkung))
            {
                string s = "Bemerkung: " + this.Bemerkung;
                // Only one extra entry is ever added: for a 130-character Bemerkung, s has 141
                // characters, the first entry holds 60 and the second the remaining 81, unwrapped.
                list.Add(s.Length > 60 ? s.Substring(0, 60) : s);

                // A long remark is split after 60 characters of s, which includes the 11-character
                // prefix. For a 70-character Bemerkung, s has 81 characters: the first line holds
                // 60 and the added entry the last 21.
                if (s.Length > 60)
                {
                    list.Add(s.Substring(60));
                }
            }

            // The station coordinates in the file are the Gauss-Krüger coordinates of the cell's
            // computed centre, not of the original input coordinates.
            Coordinate zelleMittelpunktGK = GKKFromLAEA(zelle.BerechneterMittelpunktLAEA);

            // The station comment and the series comment below both hold one line per entry.
            RegenschreiberAdapter regenschreiberAdapter = new RegenschreiberAdapter
            {
                Kommentar = string.Join(Environment.NewLine, list),
                Name = "ALVORIO 2020",
                Station = "KDWD",
                XKoordinate = zelleMittelpunktGK.X,
                YKoordinate = zelleMittelpunktGK.Y
            };

            RegenreiheAdapter regenreihe = new RegenreiheAdapter();
            // Unlike the Join for the station comment, AppendLine leaves a line break after the
            // last entry.
            var comment = new StringBuilder();

            foreach (string item in list)
                comment.AppendLine(item);

            regenreihe.Kommentar = comment.ToString();
            regenreihe.Station = "KDWD";

            List<EvdaniaKeyValuePair<DateTime, double?>> niederschlag = new List<EvdaniaKeyValuePair<DateTime, double?>>();
            foreach (ModelRegenZeile modelRegenZeile in modellRegenTabelle)
            {
                // Each row's Start is read as minutes from ModellregenBeginn: a row with Start 5
                // and Hoehe 1.2 becomes the value 1.2 stamped five minutes after the start.
                niederschlag.Add(new EvdaniaKeyValuePair<DateTime, double?>(ModellregenBeginn.AddMinutes(modelRegenZeile.Start), modelRegenZeile.Hoehe));
            }

            regenreihe.Niederschlag = niederschlag;
            // Width of one interval in minutes: a 60-minute duration split into 12 intervals gives
            // 5.
            regenreihe.Intervallbreite = this.AusgewaehlteDauerstufe.DauerMinuten / calculationParameters.AnzahlIntervalle;

            // The exported range runs from ModellregenBeginn to that time plus the duration in
            // minutes, and the file goes into the chosen folder.
            ExportRegenMdCore expRegenMd = new ExportRegenMdCore(regenschreiberAdapter, regenreihe, ModellregenBeginn, ModellregenBeginn.AddMinutes(AusgewaehlteDauerstufe.DauerMinuten), Path.Combine(path, file));
            expRegenMd.WriteFile();
        }

        /// <summary>
        /// Converts twice: first to geographic coordinates only to pick the zone, then straight
        /// from LAEA into that zone's projection; the geographic result is not used for the output.
        /// </summary>
        private Coordinate GKKFromLAEA(Coordinate coord)
        {
            KoordinatenConverter.ConvertWithDotSpatial(KostraKoordinate.ProjectionLAEA, KostraKoordinate._projectionLatLon, coord.X, coord.Y, out double lat, out double lon);
            // The zone comes from the value in the variable named lat from the first conversion.
            var gkkZone = KostraKoordinate.GetGKKZone(lat);
            var gkkProjection = KostraKoordinate.GetGKKProjection(gkkZone);

            KoordinatenConverter.ConvertWithDotSpatial(KostraKoordinate.ProjectionLAEA, gkkProjection, coord.X, coord.Y, out double x, out double y);
            return new Coordinate(x, y);
        }

        #region IProgressViewController

        /// <summary>
        /// Stays true until the first StepProgress, which sets it to false and raises the change
        /// itself, because this auto-property raises nothing.
        /// </summary>
        public bool ProgressIsInDeterminate { get; set; } = true;

        private int _progressIntPercent;
        public int ProgressIntPercent
        {
            get => _progressIntPercent;
            set
            {
                _progressIntPercent = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ProgressDouble));
            }
        }
        /// <summary>
        /// Fraction form of the percentage for bindings that expect 0 to 1: 37 percent gives 0.37.
        /// </summary>
        public double ProgressDouble => this.ProgressIntPercent / 100.0d;

        private string _progressString;
        public string ProgressString
        {
            get => _progressString;
            set
            {
                _progressString = value;
                OnPropertyChanged();
            }
        }

        private TaskbarItemProgressState _taskbarItemProgressState;
        public TaskbarItemProgressState TaskbarProgressState
        {
            get => _taskbarItemProgressState;
            set
            {
                _taskbarItemProgressState = value;
                OnPropertyChanged();
            }
        }

        #endregion IProgressViewController

        #region GUI

        private Visibility _progressVisibility = Visibility.Hidden;
        public Visibility ProgressVisibility
        {
            get => _progressVisibility;
            set
            {
                _progressVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed on each read from the cell count; Rasterzellen changes only in the constructor,
        /// so no change notification is needed.
        /// </summary>
        public String DescriptionCellsToExport
        {
            get
            {
                return "Zu exportierende Rasterzellen (" + Rasterzellen.Count + ")";
            }
        }

        public string ZuschlagDescription { get; private set; }

        /// <summary>
        /// Starts collapsed and is changed only in the constructor, together with
        /// ZuschlagDescription.
        /// </summary>
        public Visibility ZuschlagVisibility { get; private set; } = Visibility.Collapsed;

        #endregion GUI

        #region Progress

        /// <summary>
        /// Running total of the percentage and the number of the next cell to report; both start at
        /// 0 and 1 and only StepProgress changes them.
        /// </summary>
        private double _progress = 0;
        private int _progressStep = 1;

        private void InitProgress()
        {
            ProgressVisibility = Visibility.Visible;
            ProgressString = string.Format("Starte Verarbeitung von {0} Rasterfeldern.", Rasterzellen.Count);
            // The taskbar shows an undetermined state until the first cell is finished.
            TaskbarProgressState = TaskbarItemProgressState.Indeterminate;
        }

        private void StepProgress()
        {
            TaskbarProgressState = TaskbarItemProgressState.Normal;

            ProgressIsInDeterminate = false;
            OnPropertyChanged(nameof(ProgressIsInDeterminate));

            // Each cell adds an equal share, and the cast truncates: with 3 cells the share is
            // 33.33…, giving 33 after the first cell and 66 after the second. With no cells Export
            // never calls this, so the division is never reached.
            double anteil = 100.0d / this.Rasterzellen.Count;
            _progress += anteil;
            ProgressIntPercent = (int)_progress;
            ProgressString = string.Format("Rasterfeld {0} / {1} verarbeitet.", _progressStep++, Rasterzellen.Count);
        }

        /// <summary>
        /// Only the visibility changes; the percentage, text and taskbar state keep their last
        /// values.
        /// </summary>
        private void EndProgress()
        {
            ProgressVisibility = Visibility.Hidden;
        }

        #endregion Progress

        #region Export

        /// <summary>
        /// Writes the table report as a PDF for one cell, with the optional surcharge, a second
        /// table and an optional map.
        /// </summary>
        private void DoExportTabellePDF(string path, KOSTRALocationProvider kostraLocationProvider)
        {
            DIN1986Params din1986Params = null;
            // For table exports the surcharge needs both the table setting and a configured
            // surcharge other than KeinZuschlag.
            if (Properties.Settings.Default.ZuschlagAnwendenTabelle && Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                din1986Params = Properties.Settings.Default.Din1986Params;
            }

            Dauer[] durationsList = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] periodsList = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;
            KOSTRATabelle tableMittel = _kostra.GetNiederschlagsMatrixCustom(durationsList, periodsList, kostraLocationProvider, din1986Params);
            // The same matrix computed without DIN 1986 parameters; when din1986Params is null,
            // both calls get identical arguments.
            KOSTRATabelle tableUnteresKonfidenzintervall = _kostra.GetNiederschlagsMatrixCustom(durationsList, periodsList, kostraLocationProvider, null);

            var report = new NiederschlagReport(
                tableMittel,
                tableUnteresKonfidenzintervall,
                kostraLocationProvider,
                durationsList,
                periodsList,
                ort: null,
                strBemerkung: Bemerkung,
                din1986Params: din1986Params);

            // The map parts are set only when the settings ask for a map and the online service is
            // active; otherwise the report gets none of them.
            if (Properties.Settings.Default.BerichtKarteErzeugen && _mwvm.OnlinedienstAktiv)
            {
                report.KostraRaster = _mwvm.KostraRaster;
                report.KostraRasterZelle = _mwvm.KostraRaster.GetRasterfeld(kostraLocationProvider.IndexRC);
                report.UmrandungRasterfelder = Properties.Settings.Default.BerichtKarteBreiteUmrandung;
            }

            // A failure while writing ends the run: the progress display is hidden and the window
            // reports the exception.
            try
            {
                // No duration or return period goes into the name, and isDIN1986 is false, which
                // is the only argument that differs from the DIN PDF name.
                string outfile = ReportFilenameGenerator.GetFileName("pdf", kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex, null, null, null, isDIN1986: false);
                report.CreateDreiseitig(Path.Combine(path, outfile));
            }
            catch
            {
                EndProgress();
                throw;
            }
        }

        /// <summary>
        /// Writes the table for one cell in the selected XML format, with the same surcharge rule
        /// as the table PDF.
        /// </summary>
        private void DoExportTabelleXML(string path, KOSTRALocationProvider kostraLocationProvider)
        {
            DIN1986Params din1986Params = null;
            if (Properties.Settings.Default.ZuschlagAnwendenTabelle && Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                din1986Params = Properties.Settings.Default.Din1986Params;
            }

            Dauer[] durationsList = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] periodsList = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;
            KOSTRATabelle tableMittel = this._kostra.GetNiederschlagsMatrixCustom(durationsList, periodsList, kostraLocationProvider, din1986Params);
            
            // The extension comes from the selected format, so the file name and the writer stay
            // in step.
            string outfile = ReportFilenameGenerator.GetFileName(GetExt(SelectedXMLFormat), kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex, null, null, null, isDIN1986: false); 
            try
            {
                // For any format value other than these two, no writer runs, nothing is written
                // and no exception is raised.
                if (SelectedXMLFormat == EXMLExport.FormatLegacy)
                {
                    var writer = new AlvoRio2010StyleXMLWriter(tableMittel, kostraLocationProvider, durationsList, periodsList, location: null, din1986Params: din1986Params, description: Bemerkung);
                    if (!writer.WriteXmlFile(Path.Combine(path, outfile)))
                    {
                        // The writer has shown why; the run must not count as done.
                        throw new IOException($"Die Datei {outfile} wurde nicht geschrieben.");
                    }
                }
                else if (SelectedXMLFormat == EXMLExport.FormatKOSTRA2020)
                {
                    var writer = new AlvoRio2020StyleXMLWriter(tableMittel, kostraLocationProvider, durationsList, periodsList, location: null, din1986Params: din1986Params, description: Bemerkung);
                    if (!writer.WriteXmlFile(Path.Combine(path, outfile)))
                    {
                        // The writer has shown why; the run must not count as done.
                        throw new IOException($"Die Datei {outfile} wurde nicht geschrieben.");
                    }
                }
            }
            catch
            {
                EndProgress();
                throw;
            }
        }

        /// <summary>
        /// Maps the format to a file extension; any unknown value gives an empty extension.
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


        /// <summary>
        /// Writes the DIN 1986 report for one cell; unlike the table exports, the surcharge applies
        /// whenever one is configured, without a separate setting.
        /// </summary>
        private void DoExportDINPDF(string path, KOSTRALocationProvider kostraLocationProvider)
        {
            DIN1986Params din1986Params = null;

            if (Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                din1986Params = Properties.Settings.Default.Din1986Params;
            }

            // The main table is built cell by cell by GetDINTabelle, while the second table is the
            // ordinary matrix with no DIN 1986 parameters.
            KOSTRATabelle table = GetDINTabelle(this._kostra, kostraLocationProvider, din1986Params);
            KOSTRATabelle unteresKonfidenzIntervall = _kostra.GetNiederschlagsMatrixCustom(Dauer.DEFAULT_DAUERSTUFEN_41, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, kostraLocationProvider, null);

            var report = new Din1986Report(table, unteresKonfidenzIntervall, kostraLocationProvider, location: null, strBemerkung: Bemerkung, din1986Params: din1986Params);
            if (Properties.Settings.Default.BerichtKarteErzeugen && this._mwvm.OnlinedienstAktiv)
            {
                report.KostraRaster = this._mwvm.KostraRaster;
                report.KostraRasterZelle = this._mwvm.KostraRaster.GetRasterfeld(kostraLocationProvider.IndexRC);
                report.UmrandungRasterfelder = Properties.Settings.Default.BerichtKarteBreiteUmrandung;
            }

            try
            {
                string outfile = ReportFilenameGenerator.GetFileName("pdf", kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex, null, null, null, isDIN1986: true);
                report.CreateEinseitig(Path.Combine(path, outfile));
            }
            catch
            {
                EndProgress();
                throw;
            }
        }

        /// <summary>
        /// DIN 1986 counterpart of the table XML export: the same format choice and error handling,
        /// but the table comes from GetDINTabelle and the writers get fromDIN1986Dialog set.
        /// </summary>
        private void DoExportDINXML(string path, KOSTRALocationProvider kostraLocationProvider)
        {
            DIN1986Params din1986Params = null;

            if (Properties.Settings.Default.Din1986Params.Zuschlag != Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                din1986Params = Properties.Settings.Default.Din1986Params;
            }

            Dauer[] durationsList = Dauer.DEFAULT_DAUERSTUFEN_41;
            Wiederkehrzeit[] periodsList = Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41;

            KOSTRATabelle table = GetDINTabelle(this._kostra, kostraLocationProvider, din1986Params);
            // isDIN1986 is true here, while the table XML export uses false for the name.
            string outfile = ReportFilenameGenerator.GetFileName(GetExt(SelectedXMLFormat), kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex, null, null, null, isDIN1986: true);

            try
            {
                if (SelectedXMLFormat == EXMLExport.FormatLegacy)
                {
                    var writer = new AlvoRio2010StyleXMLWriter(table, kostraLocationProvider, durationsList, periodsList, location: null, din1986Params: din1986Params, description: Bemerkung, fromDIN1986Dialog: true);
                    if (!writer.WriteXmlFile(Path.Combine(path, outfile)))
                    {
                        // The writer has shown why; the run must not count as done.
                        throw new IOException($"Die Datei {outfile} wurde nicht geschrieben.");
                    }
                }
                else if (SelectedXMLFormat == EXMLExport.FormatKOSTRA2020)
                {
                    var writer = new AlvoRio2020StyleXMLWriter(table, kostraLocationProvider, durationsList, periodsList, location: null, din1986Params: din1986Params, description: Bemerkung, fromDIN1986Dialog: true);
                    if (!writer.WriteXmlFile(Path.Combine(path, outfile)))
                    {
                        // The writer has shown why; the run must not count as done.
                        throw new IOException($"Die Datei {outfile} wurde nicht geschrieben.");
                    }
                }
            }
            catch
            {
                EndProgress();
                throw;
            }
        }

        /// <summary>
        /// Fills a table holding one value per pair of duration and return period, with durations
        /// in the outer loop; it uses the kostra argument, which the callers pass as _kostra.
        /// </summary>
        private KOSTRATabelle GetDINTabelle(KOSTRA2020 kostra, KOSTRALocationProvider kostraLocationProvider, DIN1986Params din1986Params)
        {
            KOSTRATabelle result = new KOSTRATabelle(Dauer.DEFAULT_DAUERSTUFEN_41);

            foreach (Dauer dauer in Dauer.DEFAULT_DAUERSTUFEN_41)
            {
                foreach (Wiederkehrzeit wiederkehrzeit in Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41)
                {
                    // Each value comes from its own GetNiederschlagEinzelDIN call, so the number
                    // of calls is the product of the two list lengths.
                    result.Add(dauer, wiederkehrzeit, kostra.GetNiederschlagEinzelDIN(dauer, wiederkehrzeit, kostraLocationProvider, din1986Params));
                }
            }

            return result;
        }

        #endregion Export

        /// <summary>
        /// CallerMemberName puts in the calling setter's name when no name is passed; the
        /// null-conditional call makes raising without any subscriber a no-op.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
