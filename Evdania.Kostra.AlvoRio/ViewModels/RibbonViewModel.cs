/*
 * Connects the ribbon to the main window view model. Each command is built lazily and forwards to
 * a method on MainWindowViewModel, with its CanExecute check where one is given. Layer toggle
 * flags follow MapViewModel through its PropertyChanged events. Coordinate input is held in
 * nullable buffer fields. The getters fill these buffers from KostraKoordinate for the chosen
 * coordinate system, and GotoCoordinateCommand writes them back into KostraKoordinate before
 * asking the main window to move there. A change in KostraKoordinate, a switch of coordinate
 * system, or a completed goto clears the buffers, so the next read shows fresh values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Evdania.Gis.WebMaps;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Libs.KOSTRA2020.Core;

using AlvoRio.Data;

using MessageBox = System.Windows.MessageBox;

namespace Evdania.Kostra.AlvoRio.ViewModels
{
    /// <summary>
    /// Represents the ViewModel of the Ribbon.
    /// </summary>
    public class RibbonViewModel : INotifyPropertyChanged
    {
        #region Fields

        #region Private

        /// <summary>
        /// Main window view model that every command and both mode toggles call into; set once in
        /// the constructor.
        /// </summary>
        private MainWindowViewModel _mwvm;
        /// <summary>
        /// Source of the map layer state; it is only read inside MapViewModelOnPropertyChanged.
        /// </summary>
        private MapViewModel _mapViewModel;

        /// <summary>
        /// Chooses which pair of KostraKoordinate values the coordinate getters read and which one
        /// SyncCoordTupelToViewModel writes; UTM until the user picks another system.
        /// </summary>
        private KoordinatenSystem _koordinatenSystem = KoordinatenSystem.UTM;

        /// <summary>
        /// Backing fields for the commands; each is created on first access to its property and
        /// reused after that, so every binding gets the same instance.
        /// </summary>
        private DelegateCommand _gotoCoordinate;
        private DelegateCommand _toggleRaster;
        private DelegateCommand _toggleKOSTRARaster;
        private DelegateCommand<string> _toggleOnlinedienst;
        private DelegateCommand<string> _toggleKOSTRAKartenthema;
        private DelegateCommand<string> _kostraBULAZoom;

        private DelegateCommand _showTableCommand;
        private DelegateCommand _showNiederschlagsSpenden;
        private DelegateCommand _showModellregen;
        private DelegateCommand _showSRI;
        private DelegateCommand _showMehrfachexportCommand;
        private DelegateCommand _beenden;
        private DelegateCommand _zoomToFit;
        private DelegateCommand _zoomIn;
        private DelegateCommand _zoomOut;
        private DelegateCommand _pan;
        private DelegateCommand _windowSelectCommand;
        private DelegateCommand _fokus;
        private DelegateCommand _toggleOrtsstufe;
        private DelegateCommand _toggleOrtslage;
        private DelegateCommand _showSettings;
        private DelegateCommand _showLizenzassistent;
        private DelegateCommand _showSolnerexHomepage;
        private DelegateCommand _showSolnerexAbschlussbericht;
        private DelegateCommand _showSolnerexSynthesebericht;
        private DelegateCommand _showHomepage;
        private DelegateCommand _showRegendaten;
        private DelegateCommand _checkupdate;
        private DelegateCommand _showerrreport;
        private DelegateCommand _showAbout;
        private DelegateCommand _exportRasternetzCommand;
        private DelegateCommand _showHelp;
        private DelegateCommand _showProblembericht;

        /// <summary>
        /// Ribbon copies of the map layer states; Landesgrenzen, stehende Gewässer, Meere and Orte
        /// start as true until MapViewModel reports otherwise.
        /// </summary>
        private bool _kartenthemaLandesgrenzenActive = true;
        private bool _kartenthemaKOSTRARasterActive;
        private bool _kartenthemaKOSTRAFarbkarteActive;
        private bool _kartenthemaGemeindegrenzenActive;
        private bool _kartenthemaKreisgrenzenActive;
        private bool _kartenthemaPLZBezirkeActive;
        private bool _kartenthemaSiedlungsflaechenActive;
        private bool _kartenthemaStehGewaesserActive = true;
        private bool _kartenthemaFliessgewaesserActive;
        private bool _kartenthemaMeereActive = true;
        private bool _kartenthemaBABActive;
        private bool _kartenthemaOrteActive = true;
        private bool _kartenthemaOrtslagenActive;

        /// <summary>
        /// Edit buffers for the two numeric inputs; null means "not read or edited yet", and the
        /// getters then fill them from Koordinaten for the current system.
        /// </summary>
        private double? _koordinateX;
        private double? _koordinateY;
        /// <summary>
        /// Text buffer used only for INDEX_RC; an empty string counts as unset, just like null.
        /// </summary>
        private string _koordinateXY;

        public Dauer _dauerstufeKOSTRAKarte;

        public Wiederkehrzeit _wiederkehrzeitKOSTRAKarte;

        /// <summary>
        /// Selected online background service, or null when none is selected.
        /// </summary>
        private EOnlinedienst? _kartenthemaOnlinedienst;
        /// <summary>
        /// Pan and window selection flags; the setters keep at most one of the two true.
        /// </summary>
        private bool _isPanActive;
        private bool _isWindowSelectActive;

        #endregion Private

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Subscribes to both sources so that coordinate edits and map layer changes reach the
        /// ribbon; Koordinaten must be assigned before the getters run, because they read from it.
        /// </summary>
        public RibbonViewModel(MainWindowViewModel mwvm, KostraKoordinate kk, MapViewModel mapViewModel)
        {
            _mwvm = mwvm;
            _mapViewModel = mapViewModel;
            Koordinaten = kk;
            kk.PropertyChanged += kk_PropertyChanged;
            _mapViewModel.PropertyChanged += MapViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Copies a single map layer flag into the matching ribbon property. The property setter
        /// raises its own change event, so the toggle button follows the map. Names not listed
        /// here, KOSTRA-Farbkarte among them, are ignored, and the ribbon setters never write back
        /// to MapViewModel.
        /// </summary>
        private void MapViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(MapViewModel.KartenthemaBABActive):
                    KartenthemaBABActive = _mapViewModel.KartenthemaBABActive;
                    break;
                case nameof(MapViewModel.KartenthemaMeereActive):
                    KartenthemaMeereActive = _mapViewModel.KartenthemaMeereActive;
                    break;
                case nameof(MapViewModel.KartenthemaFliessgewaesserActive):
                    KartenthemaFliessgewaesserActive = _mapViewModel.KartenthemaFliessgewaesserActive;
                    break;
                case nameof(MapViewModel.KartenthemaStehendeGewaesserActive):
                    KartenthemaStehendeGewaesserActive = _mapViewModel.KartenthemaStehendeGewaesserActive;
                    break;
                case nameof(MapViewModel.KartenthemaLandesgrenzenActive):
                    KartenthemaLandesgrenzenActive = _mapViewModel.KartenthemaLandesgrenzenActive;
                    break;
                case nameof(MapViewModel.KartenthemaSiedlungsflaechenActive):
                    KartenthemaSiedlungsflaechenActive = _mapViewModel.KartenthemaSiedlungsflaechenActive;
                    break;
                case nameof(MapViewModel.KartenthemaPLZBezirkeActive):
                    KartenthemaPLZBezirkeActive = _mapViewModel.KartenthemaPLZBezirkeActive;
                    break;
                case nameof(MapViewModel.KartenthemaKreisgrenzenActive):
                    KartenthemaKreisgrenzenActive = _mapViewModel.KartenthemaKreisgrenzenActive;
                    break;
                case nameof(MapViewModel.KartenthemaGemeindegrenzenActive):
                    KartenthemaGemeindegrenzenActive = _mapViewModel.KartenthemaGemeindegrenzenActive;
                    break;
                case nameof(MapViewModel.KartenthemaKOSTRARasterActive):
                    KartenthemaKOSTRARasterActive = _mapViewModel.KartenthemaKOSTRARasterActive;
                    break;
                case nameof(MapViewModel.KartenthemaOnlinedienst):
                    KartenthemaOnlinedienst = _mapViewModel.KartenthemaOnlinedienst;
                    break;
                case nameof(MapViewModel.KartenthemaOrtslagenActive):
                    KartenthemaOrtslagenActive = _mapViewModel.KartenthemaOrtslagenActive;
                    break;
                case nameof(MapViewModel.KartenthemaOrteActive):
                    KartenthemaOrteActive = _mapViewModel.KartenthemaOrteActive;
                    break;
            }
        }

        /// <summary>
        /// Any property change on the coordinate object drops all three buffers and notifies the
        /// view, so the bound boxes read the new values from Koordinaten in place of stale edits.
        /// </summary>
        void kk_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _koordinateX = null;
            NotifyPropertyChanged("KoordinateX");
            _koordinateY = null;
            NotifyPropertyChanged("KoordinateY");
            _koordinateXY = null;
            NotifyPropertyChanged("KoordinateXY");
        }

        #endregion Constructors

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with a hard-coded property name; a misspelled name leaves the
        /// bound control showing its old value.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Builds the goto command lazily; it has no CanExecute check, so it is always enabled.
        /// </summary>
        public ICommand GotoCoordinateCommand 
            => _gotoCoordinate ?? (_gotoCoordinate = new DelegateCommand(SyncCoordTupelToViewModel));

        /// <summary>
        /// Writes the buffered input into Koordinaten for the active system and then hands off to
        /// the main window. A null buffer falls back to the current stored value. Example in UTM:
        /// if X was edited to 500000 and Y was only read, the getter has already cached Y, so the
        /// new point is (500000, cached Y).
        /// </summary>
        void SyncCoordTupelToViewModel()
        {
            // Das fokussierte Element erhält LostFocus, damit das Edit im Binding festgeschrieben wird
            Keyboard.FocusedElement?.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
            // Makes Koordinaten throw on invalid input, so the catch below can report it; it is
            // switched off again after the switch block.
            Koordinaten.EnableExceptionRethrow = true;
            // The raster is recalculated only after a GK, Geo or UTM input; row/column and index
            // input leave this false.
            var reCalcRaster = false;
            try
            {
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                        // In every branch the X buffer is the first component and the Y buffer the
                        // second; for ZEILE_SPALTE that means row and column.
                        var rw = _koordinateX.HasValue ? _koordinateX.Value : Koordinaten.GKRechtswert;
                        var hw = _koordinateY.HasValue ? _koordinateY.Value : Koordinaten.GKHochwert;
                        Koordinaten.GKKKoordinate = new Point(rw, hw);
                        reCalcRaster = true;
                        break;
                    case KoordinatenSystem.Geo:
                        var laenge = _koordinateX.HasValue ? _koordinateX.Value : Koordinaten.GeoRechtswert;
                        var breite = _koordinateY.HasValue ? _koordinateY.Value : Koordinaten.GeoHochwert;
                        Koordinaten.GeoKoordinate = new Point(laenge, breite);
                        reCalcRaster = true;
                        break;
                    case KoordinatenSystem.UTM:
                        var rwUtm = _koordinateX.HasValue ? _koordinateX.Value : Koordinaten.UTMRechtswert;
                        var hwUtm = _koordinateY.HasValue ? _koordinateY.Value : Koordinaten.UTMHochwert;
                        Koordinaten.UTMKoordinate = new Point(rwUtm, hwUtm);
                        reCalcRaster = true;
                        break;
                    case KoordinatenSystem.ZEILE_SPALTE:
                        var zeile = _koordinateX.HasValue ? _koordinateX.Value : Koordinaten.Zeile;
                        var spalte = _koordinateY.HasValue ? _koordinateY.Value : Koordinaten.Spalte;
                        Koordinaten.ZeileSpalteKoordinate = new Point(zeile, spalte);
                        break;
                    case KoordinatenSystem.INDEX_RC:
                        // An empty or missing index text keeps the current index; the value is
                        // written back to itself.
                        Koordinaten.INDEX_RCKoordinate = string.IsNullOrEmpty(_koordinateXY) ? Koordinaten.INDEX_RCKoordinate : _koordinateXY;
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from a coordinate setter lands here, so the user sees one message
                // whatever the cause.
                MessageBox.Show("Die eingebenen Koordinaten waren ungültig. Die letzten gültigen Koordinaten wurden wiederhergestellt.");
            }
            // Resets the rethrow flag only after the try/catch has finished, so later programmatic
            // updates of Koordinaten do not raise.
            Koordinaten.EnableExceptionRethrow = false;
            // Clears the buffers without raising change events; the next read of KoordinateX/Y/XY
            // fills them again from Koordinaten.
            _koordinateX = null;
            _koordinateY = null;
            _koordinateXY = null;
            // Runs even after an error, so the main window still moves to whatever coordinate
            // Koordinaten now holds.
            _mwvm.GotoCoordinate(reCalcRaster);
        }

        /// <summary>
        /// Null when the table command can execute, which removes the tooltip; otherwise explains
        /// why the single-cell functions are disabled.
        /// </summary>
        public string TooltipSingleSelectionCommands
            => ShowTableCommand.CanExecute()
                ? null
                : "Diese Funktion steht nur bei Selektion eines einzelnen Rasterfelds zur Verfügung.";

        /// <summary>
        /// Same pattern for the multi-export command; both tooltips are refreshed from
        /// RaiseCanExecuteChangedForSingleMultiSelectionDependantCommands.
        /// </summary>
        public string TooltipMultiSelectionCommands 
            => ShowMehrfachexportCommand.CanExecute()
                ? null
                : "Diese Funktion steht nur bei mehreren gleichzeitig selektierten Rasterfeldern zur Verfügung.";

        /// <summary>
        /// The toggle commands pass straight to the main window; the commands taking a string
        /// forward their CommandParameter unchanged.
        /// </summary>
        public ICommand ToggleRasterCommand 
            => _toggleRaster ?? (_toggleRaster = new DelegateCommand(_mwvm.ToggleKOSTRARaster));

        public ICommand ToggleKOSTRARasterCommand 
            => _toggleKOSTRARaster ?? (_toggleKOSTRARaster = new DelegateCommand(_mwvm.ToggleKOSTRAFarbkarten));

        public ICommand ToggleOnlinedienstCommand 
            => _toggleOnlinedienst ??
               (_toggleOnlinedienst = new DelegateCommand<string>(_mwvm.ToggleOnlinemode));

        public ICommand ToggleKOSTRAKartenthemaCommand 
            => _toggleKOSTRAKartenthema ??
               (_toggleKOSTRAKartenthema = new DelegateCommand<string>(_mwvm.ToggleKOSTRAKartenthema));

        public ICommand KOSTRABULAZoomCommand 
            => _kostraBULAZoom ?? (_kostraBULAZoom = new DelegateCommand<string>(_mwvm.KOSTRABULAZoom));

        /// <summary>
        /// Computed on each read; no change notification is raised for it in this class.
        /// </summary>
        public bool EnableKostraRaster => _mwvm.CanShowKostraRasterKarten();

        /// <summary>
        /// Anzeige der Tabelle
        /// </summary>
        public DelegateCommand ShowTableCommand =>
            _showTableCommand ??
            (_showTableCommand = new DelegateCommand(_mwvm.OpenTabellenDialog, _mwvm.CanOpenDataDialogs));

        /// <summary>
        /// Anzeige der Niederschlagsspenden
        /// </summary>
        public DelegateCommand ShowNiederschlagsSpendenCommand =>
            _showNiederschlagsSpenden ??
            (_showNiederschlagsSpenden =
                new DelegateCommand(_mwvm.OpenNiederschlagsspendenDin1986Dialog, _mwvm.CanOpenDataDialogs));

        /// <summary>
        /// Anzeige der Modellregenparameter
        /// </summary>
        public DelegateCommand ShowModellregenCommand =>
            _showModellregen ??
            (_showModellregen = new DelegateCommand(_mwvm.OpenModelRegenDialog, _mwvm.CanOpenDataDialogs));

        /// <summary>
        /// Anzeige der SRI
        /// </summary>
        public DelegateCommand ShowSRICommand =>
            _showSRI ?? (_showSRI = new DelegateCommand(_mwvm.OpenSRIDialog, _mwvm.CanOpenDataDialogs));

        /// <summary>
        /// Anzeige des Mehrfachexports
        /// </summary>
        public DelegateCommand ShowMehrfachexportCommand =>
            _showMehrfachexportCommand ??
            (_showMehrfachexportCommand =
                new DelegateCommand(_mwvm.OpenMehrfachexportDialog, _mwvm.CanOpenBatchDialog));

        /// <summary>
        /// The navigation commands below pair each action with its Can… method on the main window,
        /// so their enabled state depends only on that view model.
        /// </summary>
        public ICommand BeendenCommand => _beenden ?? (_beenden = new DelegateCommand(_mwvm.Beenden));

        public ICommand ZoomToFitCommand =>
            _zoomToFit ?? (_zoomToFit = new DelegateCommand(_mwvm.ZoomToFit, _mwvm.CanZoomToFit));

        public ICommand ZoomInCommand => _zoomIn ?? (_zoomIn = new DelegateCommand(_mwvm.ZoomIn, _mwvm.CanZoomIn));

        public ICommand ZoomOutCommand => _zoomOut ?? (_zoomOut = new DelegateCommand(_mwvm.ZoomOut, _mwvm.CanZoomOut));

        public ICommand PanCommand => _pan ?? (_pan = new DelegateCommand(_mwvm.Pan, _mwvm.CanPan));

        public ICommand WindowSelectCommand => _windowSelectCommand ??
                                               (_windowSelectCommand =
                                                   new DelegateCommand(_mwvm.WindowSelect, _mwvm.CanWindowSelect));

        public ICommand FokusCommand => _fokus ?? (_fokus = new DelegateCommand(_mwvm.Fokus, _mwvm.CanFokus));

        /// <summary>
        /// The settings, help, homepage and report commands below have no CanExecute check and are
        /// always enabled.
        /// </summary>
        public ICommand ToggleOrtsstufeCommand => _toggleOrtsstufe ?? (_toggleOrtsstufe = new DelegateCommand(_mwvm.ToggleShowOrte));

        public ICommand ToggleOrtslagenCommand => _toggleOrtslage ?? (_toggleOrtslage = new DelegateCommand(_mwvm.ToggleShowOrtslagen));

        public ICommand ShowSettingsCommand => 
            _showSettings ?? (_showSettings = new DelegateCommand(_mwvm.mnuExtrasEinstellungen_Click));

        public ICommand ShowLizenzAssistentCommand =>
            _showLizenzassistent ?? (_showLizenzassistent = new DelegateCommand(_mwvm.mnuExtrasLizenzsassistent_Click));

        public ICommand ShowSolnerexHomepageCommand =>
            _showSolnerexHomepage ?? (_showSolnerexHomepage = new DelegateCommand(_mwvm.mnuSolnerexHomePage_Click));

        public ICommand ShowSOLNEREXAnwendungshilfenCommand =>
            _showSolnerexAbschlussbericht ??
            (_showSolnerexAbschlussbericht = new DelegateCommand(_mwvm.mnuSolnerexAnwendungshilfe_Click));

        public ICommand ShowSOLNEREXSyntheseberichtCommand =>
            _showSolnerexSynthesebericht ?? (_showSolnerexSynthesebericht = new DelegateCommand(_mwvm.mnuSolnerexSynthesebericht_Click));

        public ICommand ShowHomepageCommand => 
            _showHomepage ?? (_showHomepage = new DelegateCommand(_mwvm.mnuHomePage_Click));

        public ICommand ShowRegendatenCommand =>
            _showRegendaten ?? (_showRegendaten = new DelegateCommand(_mwvm.mnuRegendaten_Click));

        public ICommand CheckUpdateCommand => 
            _checkupdate ?? (_checkupdate = new DelegateCommand(_mwvm.mnuCheckUpdate_Click));

        public ICommand ShowErrReportCommand => 
            _showerrreport ?? (_showerrreport = new DelegateCommand(_mwvm.mnuShowErrReport_Click));

        public ICommand ShowAboutCommand => 
            _showAbout ?? (_showAbout = new DelegateCommand(_mwvm.mnuHilfoUeber_Click));

        public ICommand ExportRasternetzCommand =>
            _exportRasternetzCommand ??
            (_exportRasternetzCommand = new DelegateCommand(_mwvm.mnuExportRasternetz_Click));

        public ICommand ShowHelpCommand =>
            _showHelp ?? (_showHelp = new DelegateCommand(_mwvm.mnuHilfeIndex_Click));

        /// <summary>
        /// Bound to the same main window handler as ShowErrReportCommand.
        /// </summary>
        public ICommand ShowProblemberichtCommand =>
            _showProblembericht ?? (_showProblembericht = new DelegateCommand(_mwvm.mnuShowErrReport_Click));
        #endregion Commands

        /// <summary>
        /// Called when the selection changes. The five data dialog commands re-query their
        /// CanExecute, and the two tooltip texts are refreshed with them, so the message fits the
        /// new selection count.
        /// </summary>
        public void RaiseCanExecuteChangedForSingleMultiSelectionDependantCommands()
        {
            ShowModellregenCommand.RaiseCanExecuteChanged();
            ShowTableCommand.RaiseCanExecuteChanged();
            ShowSRICommand.RaiseCanExecuteChanged();
            ShowNiederschlagsSpendenCommand.RaiseCanExecuteChanged();
            ShowMehrfachexportCommand.RaiseCanExecuteChanged();
            NotifyPropertyChanged("TooltipSingleSelectionCommands");
            NotifyPropertyChanged("TooltipMultiSelectionCommands");
        }

        #region Properties

        /// <summary>
        /// Shared coordinate object; its PropertyChanged is what clears the edit buffers.
        /// </summary>
        public KostraKoordinate Koordinaten { get; private set; }

        /// <summary>
        /// Switching systems discards the numeric buffers, so the getters reload from Koordinaten
        /// in the new system, and then raises events for every value, label and visibility that
        /// depends on the system.
        /// </summary>
        public KoordinatenSystem KoordinatenSystemProperty
        {
            get => _koordinatenSystem;
            set
            {
                // The index text buffer is not cleared here; it is cleared by kk_PropertyChanged
                // and after a goto.
                _koordinateX = null;
                _koordinateY = null;
                _koordinatenSystem = value;
                NotifyPropertyChanged("KoordinateY");
                NotifyPropertyChanged("KoordinateX");
                NotifyPropertyChanged("KoordinateXY");
                NotifyPropertyChanged("LabelKoordinateX");
                NotifyPropertyChanged("LabelKoordinateY");
                NotifyPropertyChanged("VisibilityKoordinateX");
                NotifyPropertyChanged("VisibilityKoordinateY");
                NotifyPropertyChanged("VisibilityKoordinateXY");
            }
        }

        /// <summary>
        /// Builds a new array of all enum values on each read, for the selection list.
        /// </summary>
        public KoordinatenSystem[] KoordinatenSysteme => (KoordinatenSystem[])Enum.GetValues(typeof(KoordinatenSystem));

        /// <summary>
        /// Lazy read-through: returns the buffer if set, otherwise loads the X component for the
        /// current system and caches it. The setter only fills the buffer; nothing reaches
        /// Koordinaten until the goto command runs.
        /// </summary>
        public double KoordinateX
        {
            get
            {
                if (_koordinateX.HasValue)
                {
                    return _koordinateX.Value;
                }
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.UTM:
                        _koordinateX = Koordinaten.UTMRechtswert;
                        return Koordinaten.UTMRechtswert;
                    case KoordinatenSystem.GK:
                        _koordinateX = Koordinaten.GKRechtswert;
                        return Koordinaten.GKRechtswert;
                    case KoordinatenSystem.Geo:
                        _koordinateX = Koordinaten.GeoRechtswert;
                        // Only the displayed Geo value is rounded to five decimals; the buffer
                        // keeps full precision. For example, a longitude of 13.4049537 shows as
                        // 13.40495.
                        return Math.Round(Koordinaten.GeoRechtswert, 5);
                    case KoordinatenSystem.ZEILE_SPALTE:
                        _koordinateX = Koordinaten.Zeile;
                        return Koordinaten.Zeile;
                    default:
                        // Reached for INDEX_RC, where the numeric boxes are collapsed; -1 is not
                        // cached, so the switch runs again on each read.
                        return -1;
                }
            }
            set { _koordinateX = value; }
        }

        /// <summary>
        /// Label for the first input box; INDEX_RC uses the single index box, so it gets "Index".
        /// </summary>
        public string LabelKoordinateX
        {
            get
            {
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                    case KoordinatenSystem.UTM:
                        //Rechtswert = Ostwert
                        return "Rechtswert (m)";
                    case KoordinatenSystem.Geo:
                        return "Länge (lambda)";
                    case KoordinatenSystem.ZEILE_SPALTE:
                        return "Zeile";
                    case KoordinatenSystem.INDEX_RC:
                        return "Index";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// double.Parse uses the current culture and throws on text that is not a number, so a
        /// comma or point decimal separator works only if it matches that culture.
        /// </summary>
        public string KoordinateYStr
        {
            get => KoordinateY.ToString();
            set => KoordinateY = double.Parse(value);
        }

        /// <summary>
        /// Index text for INDEX_RC. For the other systems it returns an empty string without
        /// caching it, so nothing stale stays behind when the user switches to INDEX_RC.
        /// </summary>
        public string KoordinateXY
        {
            get
            {
                // An empty buffer is treated as unset, so clearing the box and reading again
                // brings back the stored index.
                if (!string.IsNullOrEmpty(_koordinateXY))
                {
                    return _koordinateXY;
                }
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                    case KoordinatenSystem.UTM:
                    case KoordinatenSystem.Geo:
                    case KoordinatenSystem.ZEILE_SPALTE:
                        return string.Empty;
                    case KoordinatenSystem.INDEX_RC:
                        _koordinateXY = Koordinaten.INDEX_RCKoordinate;
                        return _koordinateXY;
                    default:
                        // Unreachable for the enum members handled above; only an undefined enum
                        // value gets here.
                        throw new NotImplementedException("Unbekanntes Koordinatensystem");
                }
            }
            set { _koordinateXY = value; }
        }

        /// <summary>
        /// Mirror of KoordinateX for the second component: Hochwert, Breite, or Spalte for
        /// ZEILE_SPALTE.
        /// </summary>
        public double KoordinateY
        {
            get
            {
                if (_koordinateY.HasValue)
                {
                    return _koordinateY.Value;
                }
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.UTM:
                        _koordinateY = Koordinaten.UTMHochwert;
                        return Koordinaten.UTMHochwert;
                    case KoordinatenSystem.GK:
                        _koordinateY = Koordinaten.GKHochwert;
                        return Koordinaten.GKHochwert;
                    case KoordinatenSystem.Geo:
                        _koordinateY = Koordinaten.GeoHochwert;
                        // As for X, the Geo latitude is rounded only for display, while the buffer
                        // keeps the unrounded value.
                        return Math.Round(Koordinaten.GeoHochwert, 5);
                    case KoordinatenSystem.ZEILE_SPALTE:
                        _koordinateY = Koordinaten.Spalte;
                        return Koordinaten.Spalte;
                    default:
                        return -1;
                }
            }
            set { _koordinateY = value; }
        }

        public string LabelKoordinateY
        {
            get
            {
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                    case KoordinatenSystem.UTM:
                        //Hochwert = Nordwert
                        return "Hochwert (m)";
                    case KoordinatenSystem.Geo:
                        return "Breite (phi)";
                    case KoordinatenSystem.ZEILE_SPALTE:
                        return "Spalte";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// The two numeric boxes are always shown or hidden together.
        /// </summary>
        public Visibility VisibilityKoordinateX
            => VisibilityKoordinateY;

        public Visibility VisibilityKoordinateY
        {
            get
            {
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                    case KoordinatenSystem.UTM:
                    case KoordinatenSystem.Geo:
                    case KoordinatenSystem.ZEILE_SPALTE:
                        return Visibility.Visible;
                    case KoordinatenSystem.INDEX_RC:
                        return Visibility.Collapsed;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// The exact inverse of VisibilityKoordinateY, so exactly one input mode is visible for
        /// each known system.
        /// </summary>
        public Visibility VisibilityKoordinateXY
        {
            get
            {
                switch (KoordinatenSystemProperty)
                {
                    case KoordinatenSystem.GK:
                    case KoordinatenSystem.UTM:
                    case KoordinatenSystem.Geo:
                    case KoordinatenSystem.ZEILE_SPALTE:
                        return Visibility.Collapsed;
                    case KoordinatenSystem.INDEX_RC:
                        return Visibility.Visible;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// The layer setters below store the value and notify without comparing it to the old one;
        /// MapViewModelOnPropertyChanged uses them to mirror the map.
        /// </summary>
        public bool KartenthemaKOSTRARasterActive
        {
            get => _kartenthemaKOSTRARasterActive;
            set
            {
                _kartenthemaKOSTRARasterActive = value;
                NotifyPropertyChanged("KartenthemaKOSTRARasterActive");
            }
        }

        public bool KartenthemaKOSTRAFarbkarteActive
        {
            get => _kartenthemaKOSTRAFarbkarteActive;
            set
            {
                _kartenthemaKOSTRAFarbkarteActive = value;
                NotifyPropertyChanged("KartenthemaKOSTRAFarbkarteActive");
            }
        }

        public bool KartenthemaGemeindegrenzenActive
        {
            get => _kartenthemaGemeindegrenzenActive;
            set
            {
                _kartenthemaGemeindegrenzenActive = value;
                NotifyPropertyChanged("KartenthemaGemeindegrenzenActive");
            }
        }

        public bool KartenthemaKreisgrenzenActive
        {
            get => _kartenthemaKreisgrenzenActive;
            set
            {
                _kartenthemaKreisgrenzenActive = value;
                NotifyPropertyChanged("KartenthemaKreisgrenzenActive");
            }
        }

        public bool KartenthemaPLZBezirkeActive
        {
            get => _kartenthemaPLZBezirkeActive;
            set
            {
                _kartenthemaPLZBezirkeActive = value;
                NotifyPropertyChanged("KartenthemaPLZBezirkeActive");
            }
        }

        public bool KartenthemaSiedlungsflaechenActive
        {
            get => _kartenthemaSiedlungsflaechenActive;
            set
            {
                _kartenthemaSiedlungsflaechenActive = value;
                NotifyPropertyChanged("KartenthemaSiedlungsflaechenActive");
            }
        }

        public bool KartenthemaLandesgrenzenActive
        {
            get => _kartenthemaLandesgrenzenActive;
            set
            {
                _kartenthemaLandesgrenzenActive = value;
                NotifyPropertyChanged("KartenthemaLandesgrenzenActive");
            }
        }

        public bool KartenthemaStehendeGewaesserActive
        {
            get => _kartenthemaStehGewaesserActive;
            set
            {
                _kartenthemaStehGewaesserActive = value;
                NotifyPropertyChanged("KartenthemaStehendeGewaesserActive");
            }
        }

        public bool KartenthemaFliessgewaesserActive
        {
            get => _kartenthemaFliessgewaesserActive;
            set
            {
                _kartenthemaFliessgewaesserActive = value;
                NotifyPropertyChanged("KartenthemaFliessgewaesserActive");
            }
        }

        public bool KartenthemaMeereActive
        {
            get => _kartenthemaMeereActive;
            set
            {
                _kartenthemaMeereActive = value;
                NotifyPropertyChanged("KartenthemaMeereActive");
            }
        }

        public bool KartenthemaBABActive
        {
            get => _kartenthemaBABActive;
            set
            {
                _kartenthemaBABActive = value;
                NotifyPropertyChanged("KartenthemaBABActive");
            }
        }

        public bool KartenthemaOrteActive
        {
            get => _kartenthemaOrteActive;
            set
            {
                _kartenthemaOrteActive = value;
                NotifyPropertyChanged("KartenthemaOrteActive");
            }
        }

        public bool KartenthemaOrtslagenActive
        {
            get => _kartenthemaOrtslagenActive;
            set
            {
                _kartenthemaOrtslagenActive = value;
                NotifyPropertyChanged("KartenthemaOrtslagenActive");
            }
        }

        /// <summary>
        /// Selected duration level for the KOSTRA map; stored here and raised for bindings, with no
        /// further action in this class.
        /// </summary>
        public Dauer DauerstufeKOSTRAKarte
        {
            get => _dauerstufeKOSTRAKarte;
            set
            {
                _dauerstufeKOSTRAKarte = value;
                NotifyPropertyChanged("DauerstufeKOSTRAKarte");
            }
        }

        public Wiederkehrzeit WiederkehrzeitKOSTRAKarte
        {
            get => _wiederkehrzeitKOSTRAKarte;
            set
            {
                _wiederkehrzeitKOSTRAKarte = value;
                NotifyPropertyChanged("WiederkehrzeitKOSTRAKarte");
            }
        }

        /// <summary>
        /// Set from MapViewModel when its online service changes; null means none is selected.
        /// </summary>
        public EOnlinedienst? KartenthemaOnlinedienst
        {
            get => _kartenthemaOnlinedienst;
            set
            {
                _kartenthemaOnlinedienst = value;
                NotifyPropertyChanged("KartenthemaOnlinedienst");
            }
        }

        /// <summary>
        /// Turning pan on first turns window selection off. Example: window select is on and pan is
        /// set to true; IsWindowSelectActive becomes false, which calls WindowSelect once and does
        /// not recurse, because it was given false; then Pan is called.
        /// </summary>
        public bool IsPanActive 
        {
            get => _isPanActive;
            set
            {
                _isPanActive = value;
                if (value)
                {
                    IsWindowSelectActive = false;
                }
                // Called on every set, whether true or false, so turning pan off also reaches the
                // main window's Pan method.
                _mwvm.Pan();
                NotifyPropertyChanged("IsPanActive");
            }
        }

        /// <summary>
        /// Mirror of IsPanActive: true clears pan first, and WindowSelect is called on every
        /// assignment.
        /// </summary>
        public bool IsWindowSelectActive 
        {
            get => _isWindowSelectActive;
            set
            {
                _isWindowSelectActive = value;
                if (value)
                {
                    IsPanActive = false;
                }
                _mwvm.WindowSelect();
                NotifyPropertyChanged("IsWindowSelectActive");
            }
        }

        #endregion Properties
    }
}
