/*
 * Acts as the main window's view model: it keeps the current selection as a Location, mirrors it
 * into the current grid coordinate and the map, and opens the detail dialogs for it. Selection
 * changes come from the map's mouse and window-selection callbacks, from the place and postal-area
 * search, and from coordinate input. Each accepted selection runs through the Location setter.
 * That setter refreshes bindings, records found and recent places, updates AktuelleKoordinate and
 * queues a map action. Map commands are not executed here; they are queued as MapControlAction
 * objects on MapViewModel. Proxy, quality and recent-place state live in Settings.Default, which
 * is saved as it changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

using Evdania.Gis.WebMaps;
using Evdania.Kostra.Common;
using static Evdania.Kostra.Common.Logger;
using Evdania.Kostra.AlvoRio.Annotations;
using Evdania.Kostra.AlvoRio.Common;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Kostra.AlvoRio.Windows;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using NetTopologySuite.Geometries;
using Location = AlvoRio.Data.Location;
using MessageBox = System.Windows.MessageBox;

namespace Evdania.Kostra.AlvoRio.ViewModels
{
    /// <summary>
    /// Wrapper für den <see cref="MainWindow"/>. Sie enthält den übergeordneten <see cref="RibbonViewModel"/>, informiert über die aktuelle Selektion und öffnet die Dialoge mit den tieferen Navigationsebenen.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Exemplar des KOSTRA-Rasters.
        /// </summary>
        private KostraRaster m_KostraRaster;

        /// <summary>
        /// Die aktuell ausgewählte Koordinate.
        /// </summary>
        public KostraKoordinate AktuelleKoordinate { get; private set; }

        /// <summary>
        /// Liefert die KOSTRA-Rasterzelle der aktuellen Koordinate zurück.
        /// </summary>
        public RasterIndexLocation RasterIndexLocation
        {
            get
            {
                // Builds a new instance on every read from the current coordinate, passing the
                // column before the row.
                return new RasterIndexLocation(AktuelleKoordinate.Spalte, AktuelleKoordinate.Zeile);
            }
        }

        /// <summary>
        /// Status text for the selection. The "000" format pads the numbers, so row 7 and column 42
        /// read as "Rasterzeile: 007 - Rasterspalte: 042".
        /// </summary>
        public string KoordinateAusgewaehltesRasterfeld
        {
            get
            {
                if (!this.IsSingleRasterfeldSelection)
                {
                    return "Rasterfeld: Mehrfachauswahl";
                }
                else
                {
                    return $"Rasterzeile: {this.AktuelleKoordinate?.Zeile:000} - Rasterspalte: {this.AktuelleKoordinate?.Spalte:000}";
                }
            }
        }

        /// <summary>
        /// Empty for a multi-cell selection; otherwise the INDEX_RC value of the current
        /// coordinate.
        /// </summary>
        public string IndexRCAusgewaehltesRasterfeld
        {
            get
            {
                if (!this.IsSingleRasterfeldSelection)
                {
                    return string.Empty;
                }
                else
                {
                    return "INDEX_RC: " + this.AktuelleKoordinate.INDEX_RCKoordinate;
                }
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn eine Prüfung auf Aktualisierungen angefordert wird.
        /// </summary>
        public event EventHandler RequestUpdateCheck;

        /// <summary>
        /// Only exposed here; this class never assigns it.
        /// </summary>
        public OrtsStufe Ortsstufen { get; private set; }

        /// <summary>
        /// Backing field of Location. The constructor writes it directly so that the setter's side
        /// effects do not run before the map and ribbon view models exist.
        /// </summary>
        private Location _location;

        /// <summary>
        /// Created in the constructor and never replaced; it receives this instance, the current
        /// coordinate and the map view model.
        /// </summary>
        private readonly RibbonViewModel _ribbonViewModel;

        /// <summary>
        /// The map action queued for the current Location, or null when none was queued. Fokus uses
        /// it to choose between re-sending the focus and rebuilding a location from the ribbon
        /// coordinates.
        /// </summary>
        private MapViewModel.MapControlAction _lastMapControlAction = null;

        public Location Location
        {
            get
            {
                return this._location;
            }

            set
            {
                try
                {
                    // The value is cleared and announced before the new one is stored. Bindings
                    // therefore see a change even when the same instance is assigned again, as
                    // happens when an additive mouse click extends an existing MultirasterLocation
                    // in place.
                    this._location = null;
                    this.NotifyPropertyChanged("Location");
                    // Announcing the found-objects list here refreshes any view bound to it while
                    // the location is empty.
                    this.NotifyPropertyChanged("GefundeneObjekteProperty");

                    // Reset before the new value is processed, so a failure further down leaves no
                    // stale action for Fokus to reuse.
                    this._lastMapControlAction = null;
                    this._location = value;

                    this.NotifyPropertyChanged("Location");
                    this.NotifyPropertyChanged("IsSingleRasterfeldSelection");

                    // A null location ends here, after the bindings were refreshed, and queues
                    // nothing for the map.
                    if (this._location == null)
                    {
                        return;
                    }

                    // Ribbon commands that depend on single versus multi selection must
                    // re-evaluate their CanExecute state.
                    this._ribbonViewModel.RaiseCanExecuteChangedForSingleMultiSelectionDependantCommands();

                    // Both helpers skip coordinate and multi-cell locations, so only found places
                    // or postal areas are recorded.
                    this.AddToGefundene(this._location);
                    this.AddEntityToLetzte(this._location);

                    // Exceptions are switched on only around this assignment. If the conversion of
                    // the LAEA coordinate throws, control jumps to the catch, and the map action
                    // below is never queued.
                    this.AktuelleKoordinate.EnableExceptionRethrow = true;
                    this.AktuelleKoordinate.LAEAKoordinate = this._location.LAEACoordinate;
                    this.AktuelleKoordinate.EnableExceptionRethrow = false;

                    // The action is kept as well as queued, so Fokus can tell that a valid
                    // location reached the map.
                    this._lastMapControlAction = new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.NewLocation, this._location);
                    this.MapViewModel.AddAction(this._lastMapControlAction);
                }
                catch (Exception)
                {
                    // Switches rethrowing off again after a failed assignment. Any exception is
                    // swallowed, so the new location stays stored while _lastMapControlAction
                    // remains null.
                    this.AktuelleKoordinate.EnableExceptionRethrow = false;
                }
            }
        }

        public bool IsSingleRasterfeldSelection
        {
            get
            {
                // A selection counts as single when the location is not a multi-cell location.
                return !this.Location.IsMulti;
            }
        }

        /// <summary>
        /// Adds a searched place to the list of found objects. Coordinate and multi-cell selections
        /// are skipped, and an entry already in the list is not added twice.
        /// </summary>
        private void AddToGefundene(Location location)
        {
            if (location == null || location is CoordinateLocation || location is MultirasterLocation)
            {
                return;
            }

            if (!this.GefundeneObjekteProperty.Contains(location))
            {
                this.GefundeneObjekteProperty.Add(location);
            }
        }

        public KostraRaster KostraRaster
        {
            get
            {
                return this.m_KostraRaster;
            }

            set
            {
                this.m_KostraRaster = value;
            }
        }

        public MapViewModel MapViewModel { get; private set; }

        public KOSTRA2020 KOSTRA { get; private set; }

        private object _lockObject = new object();

        /// <summary>
        /// The list behind GefundeneObjekteProperty. Search and the settings handler clear it in
        /// place, and AddToGefundene appends to it.
        /// </summary>
        private ObservableCollection<Location> _gefundeneObjekteProperty = new ObservableCollection<Location>();

        public ObservableCollection<string> GefundeneOrteItemsProperty { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="MainWindowViewModel"/> Klasse.
        /// </summary>
        public MainWindowViewModel()
        {
            // The registry instance is taken first because the raster and every dialog depend on
            // it.
            this.KOSTRA = KOSTRARegistry.Instance;
            this.KostraRaster = new KostraRaster(this.KOSTRA, new MapBounds());

            // Applies the proxy and map-quality settings before anything can fetch map data.
            this.SetGdalOptions();

            // Must run before AktuelleKoordinate is built, because it may replace the saved row
            // and column that the next line reads.
            this.CheckRestoreStartKoordinate();

            this.AktuelleKoordinate = new KostraKoordinate(Settings.Default.Zeile, Settings.Default.Spalte, this.KostraRaster);
            // Forwards every change of the coordinate to the two text properties derived from it.
            this.AktuelleKoordinate.PropertyChanged += (sender, args) =>
            {
                this.NotifyPropertyChanged("KoordinateAusgewaehltesRasterfeld");
                this.NotifyPropertyChanged("IndexRCAusgewaehltesRasterfeld");
            };

            this._location = new CoordinateLocation(this.AktuelleKoordinate.LAEAKoordinate);

            // The raster is handed over in the initializer and assigned again after the
            // PropertyChanged subscription.
            this.MapViewModel = new MapViewModel() { KostraRaster = this.m_KostraRaster };
            this.MapViewModel.PropertyChanged += this._mapViewModel_PropertyChanged;
            this.MapViewModel.KostraRaster = this.KostraRaster;
            this.MapViewModel.RasterfeldSelectedWithMouse += this._mapViewModel_RasterfeldSelectedWithMouse;
            // This is assigned as a delegate rather than added as an event handler, so it replaces
            // any earlier callback.
            this.MapViewModel.RasterfelderSelectedWithWindow = this.mapViewModel_RasterfelderSelectedWithWindow;

            Orte.Instance().InitOrte();
            // Postal areas are initialised with the startup path and the raster.
            PLZGebiete.Instance().Init(HelperClassGeneral.StartupPath, this.m_KostraRaster);

            // The ribbon is created last among the view models because it needs the current
            // coordinate and the map view model.
            this._ribbonViewModel = new RibbonViewModel(this, this.AktuelleKoordinate, this.MapViewModel);
            this._ribbonViewModel.PropertyChanged += this._ribbonViewModel_PropertyChanged;
            Settings.Default.PropertyChanged += this.Default_PropertyChanged;

            // Setting the coordinate system goes through the ribbon's property, after all handlers
            // above are in place.
            this._ribbonViewModel.KoordinatenSystemProperty = KoordinatenSystem.Geo;
        }

        /// <summary>
        /// Rebuilds the colour map whenever the ribbon's duration, return period or colour-map
        /// switch changes. Other ribbon properties are ignored.
        /// </summary>
        private void _ribbonViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this._ribbonViewModel.DauerstufeKOSTRAKarte):
                case nameof(this._ribbonViewModel.WiederkehrzeitKOSTRAKarte):
                case nameof(this._ribbonViewModel.KartenthemaKOSTRAFarbkarteActive):
                    {
                        this.ToggleKOSTRAFarbkarten();
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Asks the system proxy settings which proxy serves an HTTP request to a fixed map server.
        /// Both outputs stay empty (empty host, null port) unless a usable proxy is found.
        /// </summary>
        private void GetSystemProxy(out string host, out int? port)
        {
            host = string.Empty;
            port = null;

            const string solnerexServer = "sgx.geodatenzentrum.de";

            try
            {
                Uri systemProxy = WebRequest.GetSystemWebProxy().GetProxy(new Uri("http://" + solnerexServer));
                // For a destination that bypasses the proxy, GetProxy returns the destination
                // itself. A host containing the server name, an empty host or port 0 therefore all
                // count as no proxy.
                if (systemProxy != null
                    && !string.IsNullOrEmpty(systemProxy.Host)
                    && !systemProxy.Host.Contains(solnerexServer)
                    && systemProxy.Port != 0)
                {
                    host = systemProxy.Host;
                    port = systemProxy.Port;
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged, and the outputs keep their empty defaults.
                Log.Error("Fehler bei der Ermittlung des Systemproxies:\n" + exc.ToString());
            }
        }

        /// <summary>
        /// Applies the map settings to BaseMapPlugin. The proxy is reset first, so switching to
        /// NoProxy really removes an earlier proxy. Called from the constructor and again after the
        /// settings dialog closes.
        /// </summary>
        private void SetGdalOptions()
        {
            BaseMapPlugin.ResetProxy();
            BaseMapPlugin.MapFetchQuality = Settings.Default.QualitaetKarte;

            if (Settings.Default.Proxy == EProxy.NoProxy)
            {
                return;
            }

            if (Settings.Default.Proxy == EProxy.System)
            {
                this.GetSystemProxy(out string host, out int? port);

                // The system proxy is used only when both host and port were found; otherwise the
                // failure is logged and no proxy stays set.
                if (!string.IsNullOrEmpty(host) && port != null)
                {
                    BaseMapPlugin.SetProxy(host, (int)port);
                    Log.Info($"Verwende Proxy {host}:{port}.");
                }
                else
                {
                    Log.Error($"Der Systemproxy {host}:{port} kann nicht verwendet werden.");
                }
            }
            else if (Settings.Default.Proxy == EProxy.UserDefined)
            {
                // The user-defined address and port from the settings are used as given, without a
                // check.
                BaseMapPlugin.SetProxy(Settings.Default.ProxyAdresse, Settings.Default.ProxyPort);
                Log.Info($"Verwende Proxy {Settings.Default.ProxyAdresse}:{Settings.Default.ProxyPort}.");
            }
        }

        /// <summary>
        /// Bearbeitet die Selektion im Kartensteuerelement.
        /// </summary>
        private void _mapViewModel_RasterfeldSelectedWithMouse(object sender, bool additive)
        {
            // A plain click replaces the selection with an exact coordinate location at the mouse
            // position.
            if (additive == false)
            {
                this.Location = new CoordinateLocation(this.MapViewModel.MouseCoordinate) { IsExact = true };
                return;
            }

            // Additive click: a single selection is first turned into a multi-cell location that
            // starts at the current location's coordinate, or at the mouse position if there is no
            // location, and the clicked cell is added to it. An existing multi-cell location is
            // extended in place.
            MultirasterLocation multiLocation = this.Location as MultirasterLocation;
            if (multiLocation == null)
            {
                multiLocation = new MultirasterLocation(this.KostraRaster, this.Location != null ? this.Location.LAEACoordinate : this.MapViewModel.MouseCoordinate);
                multiLocation.AddCoord(this.MapViewModel.MouseCoordinate);
            }
            else
            {
                multiLocation.AddCoord(this.MapViewModel.MouseCoordinate);
            }

            // Assigning the same instance still refreshes bindings, because the setter nulls the
            // value first.
            this.Location = multiLocation;
        }

        /// <summary>
        /// Selektiert alle Rasterfelder im ausgewählten Bereich.
        /// </summary>
        private void mapViewModel_RasterfelderSelectedWithWindow(Envelope e, bool additive)
        {
            // Stays null if the window covers no cells in the non-additive branch; then nothing
            // changes and no message appears.
            MultirasterLocation multiLocation = null;
            if (!additive)
            {
                foreach (RasterZelle item in this.KostraRaster.GetRasterfelder(e))
                {
                    if (multiLocation == null)
                    {
                        // The first cell's centre seeds the location; every further cell centre is
                        // added to it.
                        multiLocation = new MultirasterLocation(this.KostraRaster, item.BerechneterMittelpunktLAEA);
                    }
                    else
                    {
                        multiLocation.AddCoord(item.BerechneterMittelpunktLAEA);
                    }
                }
            }
            else
            {
                // Vorhandene Selektion auf Multiselektion setzen
                MultirasterLocation currentMultiLocation = this.Location as MultirasterLocation;
                if (currentMultiLocation != null)
                {
                    // A new location is built from the current multi-cell one and the window's
                    // cells are added to it. The current selection is therefore not reassigned if
                    // the limit below is exceeded.
                    multiLocation = new MultirasterLocation(currentMultiLocation);
                }
                else
                {
                    // A single selection becomes the starting cell of the new multi-cell location.
                    multiLocation = new MultirasterLocation(this.KostraRaster, this.Location.LAEACoordinate);
                }

                // Rasterzellen hinzufügen
                foreach (RasterZelle item in this.KostraRaster.GetRasterfelder(e))
                {
                    multiLocation.AddCoord(item.BerechneterMittelpunktLAEA);
                }
            }

            // Mehrfachselektion ist ist maximal 50 Rasterfelder zulässig. Danach Abbruch
            if (multiLocation != null && multiLocation.NumCells <= 50)
            {
                // The limit counts the resulting cells. A 7 by 8 window gives 56 cells, so the
                // message appears and the previous selection stays.
                this.Location = multiLocation;
            }
            else if (multiLocation != null)
            {
                MessageBox.Show(@"Die Anzahl von maximal 50 ausgewählten Rasterfeldern wurde überschritten. Bitte verkleinern Sie den Auswahlbereich.");
            }
        }

        /// <summary>
        /// Prüft die letzten Werte und setzt neue Standardwerte.
        /// </summary>
        private void CheckRestoreStartKoordinate()
        {
            // Checks the saved start row and column against the raster. An invalid pair is
            // replaced by the fixed row 109 and column 140 and saved at once.
            if (!this.m_KostraRaster.IsValidRasterfeldCoord(RasterZelle.GetKey(Settings.Default.Zeile, Settings.Default.Spalte)))
            {
                Settings.Default.Zeile = 109;
                Settings.Default.Spalte = 140;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Queues a theme toggle for the map. The theme name travels as the Kartenthema member of
        /// an anonymous object.
        /// </summary>
        internal void ToggleKOSTRAKartenthema(string obj)
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleKartenthema, new { Kartenthema = obj }));
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes raised while the settings are being reloaded are ignored.
            if (Settings.Default.ReloadingSettings)
            {
                return;
            }

            // A changed recent-places list clears the found objects and prompts bindings to
            // rebuild the recent list.
            if (e.PropertyName == "LetzteEntityIds")
            {
                this._gefundeneObjekteProperty.Clear();
                this.NotifyPropertyChanged("LetzteOrteItemsObjectProperty");
            }
        }

        private void _mapViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "KartenthemaKOSTRARasterActive":
                    // The raster legend is shown only when both the raster and the colour map are
                    // active.
                    this.KostraRasterLegendVisibility = this.MapViewModel.KartenthemaKOSTRARasterActive && this.MapViewModel.KartenthemaKOSTRAFarbkarteActive ? Visibility.Visible : Visibility.Collapsed;
                    break;

                case "KartenthemaKOSTRAFarbkarteActive":
                    // Switching the colour map alone decides visibility here; the raster state is
                    // not checked.
                    this.KostraRasterLegendVisibility = this.MapViewModel.KartenthemaKOSTRAFarbkarteActive ? Visibility.Visible : Visibility.Collapsed;
                    break;

                // A new map extent refreshes the Ausdehnung text.
                case nameof(this.MapViewModel.Extent):
                    this.NotifyPropertyChanged(nameof(this.Ausdehnung));
                    break;
            }
        }

        /// <summary>
        /// Records a searched place's EntityId in the saved recent-places list. Coordinate and
        /// multi-cell selections and ids already in the list are skipped.
        /// </summary>
        private void AddEntityToLetzte(Location location)
        {
            if (location == null || location is CoordinateLocation || location is MultirasterLocation)
            {
                return;
            }

            if (Settings.Default.LetzteEntityIds.Contains(location.EntityId))
            {
                return;
            }

            // The list holds at most 10 ids. With 10 already stored, the oldest at index 0 is
            // dropped before the new id is appended at the end.
            if (Settings.Default.LetzteEntityIds.Count >= 10)
            {
                Settings.Default.LetzteEntityIds.RemoveAt(0);
            }

            Settings.Default.LetzteEntityIds.Add(location.EntityId);
            // Saved immediately, so the list survives a crash or an exit without a regular
            // shutdown.
            Settings.Default.Save();

            this.NotifyPropertyChanged("LetzteOrteItemsObjectProperty");
        }

        internal void KOSTRABULAZoom(string obj)
        {
            // Queues a zoom to a federal state for the map; the name travels as the Bundesland
            // member of an anonymous object.
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ZoomFitBULA, new { Bundesland = obj }));
        }

        /// <summary>
        /// Raises RequestClose before the online-service choice is saved and the process exits with
        /// code 0.
        /// </summary>
        public void Beenden()
        {
            this.OnRequestClose();
            Log.Info("Programmende");

            Settings.Default.Onlinedienst = this.RibbonViewModel.KartenthemaOnlinedienst;
            Settings.Default.Save();
            WindowHelper.ExitApplication(0);
        }

        private void OnRequestClose()
        {
            // RequestClose is a public delegate field, not an event, so any holder can also
            // replace or invoke it.
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public RibbonViewModel RibbonViewModel
        {
            get
            {
                return this._ribbonViewModel;
            }
        }

        public MapViewModel MapViewModelProperty
        {
            get
            {
                // Creates an empty map view model on first access if none exists yet. The
                // constructor normally sets one already.
                if (this.MapViewModel == null)
                {
                    this.MapViewModel = new MapViewModel();
                }

                return this.MapViewModel;
            }
        }

        public bool NotDemo
        {
            get
            {
                return !LizenzManager.Instance.IsDemo;
            }
        }

        private bool _suchenInOrtslagen;

        /// <summary>
        /// Every assignment reruns the search, even with the same value, and then announces the
        /// found-objects list.
        /// </summary>
        public bool SuchenInOrtslagen
        {
            get
            {
                return this._suchenInOrtslagen;
            }

            set
            {
                this._suchenInOrtslagen = value;
                this.Search();
                this.NotifyPropertyChanged("GefundeneObjekteProperty");
            }
        }

        private string _ortsTextEingabe;

        public string OrtsTextEingabeProperty
        {
            get
            {
                return this._ortsTextEingabe;
            }

            set
            {
                // An unchanged text does not search again.
                if (value == this._ortsTextEingabe)
                {
                    return;
                }

                this._ortsTextEingabe = value;
                this.Search();
            }
        }

        /// <summary>
        /// Rebuilds the found objects from the search text. An empty or null text only clears the
        /// list.
        /// </summary>
        private void Search()
        {
            GefundeneObjekteProperty.Clear();
            if (string.IsNullOrEmpty(this._ortsTextEingabe))
            {
                return;
            }

            List<Location> result = new List<Location>();

            // The first character picks the source. Input beginning with a digit, such as "12",
            // searches postal areas; other input searches places, with SuchenInOrtslagen passed
            // along.
            if (char.IsDigit(this._ortsTextEingabe[0]))
            {
                result.AddRange(PLZGebiete.Instance().GetPLZGebiete(this._ortsTextEingabe));
            }
            else
            {
                result.AddRange(Orte.Instance().GetOrte(this._ortsTextEingabe, this.SuchenInOrtslagen));
            }

            // Items are added one by one into the existing collection, so bound views keep the
            // same instance and receive add notifications.
            foreach (Location ort in result)
            {
                this.GefundeneObjekteProperty.Add(ort);
            }
        }

        public ObservableCollection<Location> GefundeneObjekteProperty
        {
            get
            {
                return this._gefundeneObjekteProperty;
            }

            set
            {
                this._gefundeneObjekteProperty = value;
            }
        }

        /// <summary>
        /// Builds a new collection on every read from the saved ids, in stored order. Each id is
        /// looked up among the places first and then among the postal areas. Ids found in neither
        /// are skipped.
        /// </summary>
        public ObservableCollection<Location> LetzteOrteItemsObjectProperty
        {
            get
            {
                ObservableCollection<Location> result = new ObservableCollection<Location>();

                // Noch keine erstellt
                if (Settings.Default.LetzteEntityIds == null)
                {
                    // Creates the list the first time it is read, so later code can assume a
                    // non-null list.
                    Settings.Default.LetzteEntityIds = new List<int>();
                }

                // Iterates over a snapshot of the ids.
                foreach (int item in Settings.Default.LetzteEntityIds.ToArray())
                {
                    if (Orte.Instance().Any(o => o.EntityId == item))
                    {
                        result.Add(Orte.Instance().Find(o => o.EntityId == item));
                    }
                    else if (PLZGebiete.Instance().Any(plz => plz.EntityId == item))
                    {
                        result.Add(PLZGebiete.Instance().Find(o => o.EntityId == item));
                    }
                }

                return result;
            }
        }

        public void OpenTabellenDialog()
        {
            // The dialog is constructed while a wait cursor is shown. It is shown modally after
            // the cursor is restored.
            RegenwerteDialog regenwerteDialog;
            using (new WaitCursorHelper())
            {
                regenwerteDialog = new RegenwerteDialog(this.KOSTRA, this.RasterIndexLocation, this.Location, this)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            regenwerteDialog.ShowDialog();
        }

        /// <summary>
        /// True only when the registry instance is available, exactly one cell is selected and that
        /// cell exists in the raster. Any exception counts as false.
        /// </summary>
        public bool CanOpenDataDialogs()
        {
            try
            {
                lock (this._lockObject)
                {
                    // Reads the registry again under the lock and stores the result in KOSTRA, so
                    // the dialogs opened later use the current instance.
                    this.KOSTRA = KOSTRARegistry.Instance;

                    if (this.KOSTRA == null)
                    {
                        return false;
                    }
                }

                return this.IsSingleRasterfeldSelection && this.KostraRaster.DoesRasterZelleExist(this.AktuelleKoordinate.Zeile, this.AktuelleKoordinate.Spalte);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors CanOpenDataDialogs, but requires a multi-cell selection, which is the case for
        /// the batch export.
        /// </summary>
        public bool CanOpenBatchDialog()
        {
            try
            {
                lock (this._lockObject)
                {
                    this.KOSTRA = KOSTRARegistry.Instance;

                    if (this.KOSTRA == null)
                    {
                        return false;
                    }
                }

                return !this.IsSingleRasterfeldSelection;
            }
            catch
            {
                return false;
            }
        }

        public void OpenModelRegenDialog()
        {
            ModelRegenDialog modellRegenDialog;
            using (new WaitCursorHelper())
            {
                modellRegenDialog = new ModelRegenDialog(this.KOSTRA, this.RasterIndexLocation, this.AktuelleKoordinate, this.Location, this)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            modellRegenDialog.ShowDialog();
        }

        public void OpenSRIDialog()
        {
            WndSRI wndSRI;
            using (new WaitCursorHelper())
            {
                wndSRI = new WndSRI(this.KOSTRA, this.RasterIndexLocation, this.Location, this)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            wndSRI.ShowDialog();
        }

        public void OpenMehrfachexportDialog()
        {
            WndMehrfachexport wndMehrfachexport;
            using (new WaitCursorHelper())
            {
                // Unlike the other dialogs, this one gets the whole location and no raster index,
                // because it works on a multi-cell selection.
                wndMehrfachexport = new WndMehrfachexport(this.KOSTRA, this.Location, this)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            wndMehrfachexport.ShowDialog();
        }

        public bool CanShowKostraRasterKarten()
        {
            return true;
        }

        public void OpenNiederschlagsspendenDin1986Dialog()
        {
            NiederschlagsspendenDin1986Dialog niederschlagsspendenDin1986Dialog;
            using (new WaitCursorHelper())
            {
                niederschlagsspendenDin1986Dialog = new NiederschlagsspendenDin1986Dialog(this.KOSTRA, this.RasterIndexLocation, this.Location, this)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            niederschlagsspendenDin1986Dialog.ShowDialog();
        }

        public void ToggleShowOrte()
        {
            // The place collection is handed to the map before the display toggle is queued.
            this.MapViewModel.FinishAdd(Orte.Instance());
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleShowOrte, null));
        }

        public void DisableOnlinemode()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.DisableOnlinemode, null));
        }

        public void ToggleOnlinemode(string onlinedienst)
        {
            // The service name must match an EOnlinedienst member; Enum.Parse throws on any other
            // text.
            EOnlinedienst eOnlinedienst = (EOnlinedienst)Enum.Parse(typeof(EOnlinedienst), onlinedienst);

            if (DSGVOUserConsent.OnlinemodusHasUserConsent())
            {
                this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleOnlinemode, eOnlinedienst));
            }
            else
            {
                // Without user consent nothing is queued for the map and the ribbon's service
                // choice is cleared.
                this.RibbonViewModel.KartenthemaOnlinedienst = null;
            }
        }

        public void ToggleShowOrtslagen()
        {
            this.MapViewModel.FinishAdd(Orte.Instance());
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleShowOrtslagen, null));
        }

        public void mnuExtrasLizenzsassistent_Click()
        {
            bool result = false;
            // The licence assistant runs on a pool thread. ConfigureAwait(true) makes the
            // continuation run in the captured context, normally the UI thread. If the assistant
            // reports a change, the user is told to restart and the application exits with code 0.
            Task.Factory.StartNew(() => result = LizenzManager.Instance.StartAssistent(args: null)).ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
            {
                if (!result)
                {
                    return;
                }

                MessageBox.Show(
                    "Ihr Lizenzumfang hat sich geändert. Bitte starten Sie das Programm neu.");
                WindowHelper.ExitApplication(0);
            });
        }

        public void mnuSolnerexHomePage_Click()
        {
            Process.Start("http://www.solnerex.de/kostra");
        }

        public void mnuSolnerexAnwendungshilfe_Click()
        {
            Help.Instance.ShowAnwendungshilfe();
        }

        public void mnuSolnerexSynthesebericht_Click()
        {
            Help.Instance.ShowSynthesebericht();
        }

        public void mnuHomePage_Click()
        {
            Process.Start("http://www.vendor.example");
        }

        public void mnuRegendaten_Click()
        {
            Process.Start("http://rain.vendor.example");
        }

        public void mnuCheckUpdate_Click()
        {
            this.RequestUpdateCheck?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Öffnet das Fenster <see cref="WndProblembericht"/>.
        /// </summary>
        public void mnuShowErrReport_Click()
        {
            // A non-modal window for the current log file.
            WndProblembericht wnd = new WndProblembericht(Logger.LogFile)
            {
                Owner = Application.Current.MainWindow
            };
            wnd.Show();
        }

        public void mnuHilfoUeber_Click()
        {
            WndAbout info = new WndAbout()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            info.ShowDialog();
        }

        public void mnuExportRasternetz_Click()
        {
            // The chosen file name serves only as the base name for the exported shapefile set.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
            {
                InitialDirectory = Settings.Default.ExportPathWithDefault,
                Filter = @"ESRI-Shapedateien (*.shp)|*.shp",
                FilterIndex = 0,
                FileName = "KOSTRA-SOLNEREX-2020-Raster.shp"
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            string directory = dialog.FileName;

            // The path is relative, so it resolves against the process working directory. Every
            // resource file with this base name is copied with its own extension, for example
            // Raster.shp to Raster.dbf, and existing files are overwritten.
            foreach (string fileName in Directory.EnumerateFiles(".\\Resources", "KOSTRA2020V_Raster_reduziert_auf_BRD.*"))
            {
                string extension = Path.GetExtension(fileName);
                try
                {
                    File.Copy(fileName, Path.ChangeExtension(directory, extension), true);
                }
                catch (Exception exc)
                {
                    // A failed copy is logged and the loop goes on with the remaining files.
                    Log.Error(exc);
                }
            }
        }

        public void mnuHilfeIndex_Click()
        {
            Help.Instance.ShowHelp(HelpIds.Hauptdialog);
        }

        public void mnuExtrasEinstellungen_Click()
        {
            WndSettings wnd = new WndSettings()
            {
                Owner = Application.Current.MainWindow
            };
            // Runs after the modal settings window closes: the raster is told of the change, the
            // proxy options are applied again, and a withdrawn data-protection consent switches
            // off an active online service.
            wnd.ShowDialog();
            this.KostraRaster.SomethingHasChanged();
            this.SetGdalOptions();
            if (!Settings.Default.DSGVOEingewilligt && this.RibbonViewModel.KartenthemaOnlinedienst != null)
            {
                this.RibbonViewModel.KartenthemaOnlinedienst = null;
                this.DisableOnlinemode();
            }
        }

        public void ZoomIn()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ZoomIn, null));
        }

        public bool CanZoomIn()
        {
            return true;
        }

        public void ZoomOut()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ZoomOut, null));
        }

        public bool CanZoomOut()
        {
            return true;
        }

        public void Pan()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.Pan, null));
        }

        public bool CanPan()
        {
            return true;
        }

        public void WindowSelect()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.WindowSelect, null));
        }

        public bool CanWindowSelect()
        {
            return true;
        }

        public void Fokus()
        {
            // When no map action belongs to the current location (none was set, or its coordinate
            // could not be applied), a new location is built from the ribbon coordinates.
            // Otherwise the map is refocused on the current location.
            if (this._lastMapControlAction == null)
            {
                this.Location = new CoordinateLocation(new Coordinate(this._ribbonViewModel.Koordinaten.LAEARechtswert, this._ribbonViewModel.Koordinaten.LAEAHochwert));
            }
            else
            {
                this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.Fokus, this.Location));
            }
        }

        public bool CanFokus()
        {
            return true;
        }

        public void ZoomToFit()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ZoomFit, null));
        }

        public bool CanZoomToFit()
        {
            return true;
        }

        /// <summary>
        /// Blendet das KOSTRA-Raster ein bzw. aus.
        /// </summary>
        public void ToggleKOSTRARaster()
        {
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleKOSTRARaster, null));
            // The raster toggle also affects FarbkarteAktiv, which checks the ribbon's raster
            // state.
            this.NotifyPropertyChanged(nameof(this.FarbkarteAktiv));
        }

        public bool FarbkarteAktiv
        {
            get
            {
                // True only when a duration and a return period are set and the ribbon shows the
                // raster as active.
                return this.FarbkarteDauer != null && this.FarbkarteWiederkehrzeit != null && this.RibbonViewModel.KartenthemaKOSTRARasterActive;
            }
        }

        public bool OnlinedienstAktiv
        {
            get
            {
                return this.RibbonViewModel.KartenthemaOnlinedienst.HasValue;
            }
        }

        public string Ausdehnung
        {
            get
            {
                // Width and height of the map extent in metres, with the N0 format, so 12345.6
                // reads "12,346" in an English culture.
                return $"Ausdehnung X [m]: {this.MapViewModel?.Extent.Width:N0} Y [m]: {this.MapViewModel?.Extent.Height:N0}";
            }
        }

        public string AktiveFarbkarteBeschreibung
        {
            get
            {
                if (!this.FarbkarteAktiv)
                {
                    return string.Empty;
                }

                // Reached only when FarbkarteAktiv is true, so both values are non-null here.
                return "KOSTRA-Karte D = " + this.FarbkarteDauer.ToString() + ", T = " + this.FarbkarteWiederkehrzeit.ToString();
            }
        }

        private Dauer _farbkarteDauer;

        public Dauer FarbkarteDauer
        {
            get
            {
                return this._farbkarteDauer;
            }

            // Each assignment also announces FarbkarteAktiv and the description, which are derived
            // from this value.
            private set
            {
                this._farbkarteDauer = value;
                this.NotifyPropertyChanged(nameof(this.FarbkarteDauer));
                this.NotifyPropertyChanged(nameof(this.FarbkarteAktiv));
                this.NotifyPropertyChanged(nameof(this.AktiveFarbkarteBeschreibung));
            }
        }

        private Wiederkehrzeit _farbkarteWiederkehrzeit;

        public Wiederkehrzeit FarbkarteWiederkehrzeit
        {
            get
            {
                return this._farbkarteWiederkehrzeit;
            }

            private set
            {
                this._farbkarteWiederkehrzeit = value;
                this.NotifyPropertyChanged(nameof(this.FarbkarteWiederkehrzeit));
                this.NotifyPropertyChanged(nameof(this.FarbkarteAktiv));
                this.NotifyPropertyChanged(nameof(this.AktiveFarbkarteBeschreibung));
            }
        }

        private bool KOSTRAFarbekarteActive
        {
            get
            {
                // The colour map counts as active while colour intervals are loaded.
                return this.KOSTRAKartenIntervals != null;
            }
        }

        private List<KOSTRAFarbIntervall> _KOSTRAKartenIntervals;

        public List<KOSTRAFarbIntervall> KOSTRAKartenIntervals
        {
            get
            {
                return this._KOSTRAKartenIntervals;
            }

            private set
            {
                this._KOSTRAKartenIntervals = value;
                this.NotifyPropertyChanged("KOSTRAKartenIntervals");
            }
        }

        /// <summary>
        /// Schaltet die Farbkarte des aktuell angezeigten Intervalls ein.
        /// </summary>
        public void ToggleKOSTRAFarbkarten()
        {
            MapViewModel.MapControlActionFarbkartenThema parameter = null;

            // Switching off the colour map, or lacking a duration or a return period, clears all
            // colour-map state and sends an inactive theme to the map.
            if (!this.RibbonViewModel.KartenthemaKOSTRAFarbkarteActive || this.RibbonViewModel.DauerstufeKOSTRAKarte == null || this.RibbonViewModel.WiederkehrzeitKOSTRAKarte == null)
            {
                this.FarbkarteDauer = null;
                this.FarbkarteWiederkehrzeit = null;
                this.KOSTRAKartenIntervals = null;

                parameter = new MapViewModel.MapControlActionFarbkartenThema { Active = false };
            }
            else
            {
                this.FarbkarteDauer = this.RibbonViewModel.DauerstufeKOSTRAKarte;
                this.FarbkarteWiederkehrzeit = this.RibbonViewModel.WiederkehrzeitKOSTRAKarte;
                // The colour intervals depend on both the duration and the return period.
                this.KOSTRAKartenIntervals = KOSTRAFarben.GetIntervalle(this.FarbkarteDauer, this.FarbkarteWiederkehrzeit);

                parameter = new MapViewModel.MapControlActionFarbkartenThema() { Active = true, Dauer = this.FarbkarteDauer, Wiederkehrzeit = this.FarbkarteWiederkehrzeit };
            }

            // Event an die Kartensteuerlung senden, um die Karte zu reinitialisieren.
            this.MapViewModel.AddAction(new MapViewModel.MapControlAction(MapViewModel.MapControlActionType.ToggleKOSTRAFarbkarten, parameter));

            // Announced again after the map action, because the raster state in the ribbon also
            // affects this value.
            this.NotifyPropertyChanged(nameof(this.FarbkarteAktiv));
        }

        private Visibility _kostraRasterLegendVisibility = Visibility.Collapsed;

        public Visibility KostraRasterLegendVisibility
        {
            get
            {
                return this._kostraRasterLegendVisibility;
            }

            set
            {
                this._kostraRasterLegendVisibility = value;
                this.NotifyPropertyChanged(nameof(KostraRasterLegendVisibility));
            }
        }

        /// <summary>
        /// Schaltet die Selektion auf die angegebene Koordinaten um.
        /// </summary>
        public void GotoCoordinate(bool exact)
        {
            // Replaces the selection with the ribbon's LAEA easting and northing; exact decides
            // the new location's IsExact flag.
            this.Location = new CoordinateLocation(new Coordinate(this._ribbonViewModel.Koordinaten.LAEARechtswert, this._ribbonViewModel.Koordinaten.LAEAHochwert)) { IsExact = exact };
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used throughout this class; OnPropertyChanged raises the same event for derived classes.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged

        public EventHandler RequestClose;
    }
}
