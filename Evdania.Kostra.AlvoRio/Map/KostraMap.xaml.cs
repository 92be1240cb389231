/*
 * Hosts a DotSpatial map that shows the KOSTRA raster grid over one of two backgrounds: local
 * shapefile themes with a fixed raster image, or a tiled online base map. It turns requests from
 * the view model into changes on the map. Once a MapViewModel arrives as DataContext, the control
 * subscribes to it, loads all layers in a fixed order and zooms to the grid. After that, each
 * change of ActionsProperty pulls one queued action from the view model and dispatches it to zoom,
 * toggle, online-mode or location handlers. Raster cells are selected through attribute queries on
 * the grid layer, and clicks or window drags go back to the view model through the select
 * function's callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.ViewModels;
using AlvoRio.Data;
using Evdania.Gis.WebMaps;
using Evdania.Libs.KOSTRA2020.Core;
using NetTopologySuite.Geometries;
using Location = AlvoRio.Data.Location;
using Application = System.Windows.Application;
using Coordinate = NetTopologySuite.Geometries.Coordinate;
using GeoMouseArgs = DotSpatial.Controls.GeoMouseArgs;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Evdania.Kostra.AlvoRio.Map
{
    /// <summary>
    /// Interaction logic for KostraMap.xaml
    /// </summary>
    public partial class KostraMap : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Polygon layer built from the view model's KOSTRA grid; cell selections and colour-map
        /// symbology act on it, and its extent becomes the map's maximum extent.
        /// </summary>
        private IFeatureLayer RasterLayer;
        /// <summary>
        /// Point features behind RasterMarkerLayer: DrawMapMarker adds a point and
        /// ClearSelectionsAndMarkings removes the one at index 0.
        /// </summary>
        private FeatureSet MarkerFeatures;
        private IMapFeatureLayer RasterMarkerLayer;
        private IFeatureLayer staatsgrenzenLayer;
        private IFeatureLayer gemeindeLayer;
        private IFeatureLayer kreiseLayer;
        /// <summary>
        /// Besides the theme toggle, GoToLocation shows this layer and selects a district in it for
        /// postcode locations.
        /// </summary>
        private IFeatureLayer PLZLayer;
        private IFeatureLayer bundeslaenderLayer;
        private IFeatureLayer siedlungLayer;
        private IFeatureLayer fliessGewaesserLayer;
        private IFeatureLayer stehendesGewaesserLayer;
        private IFeatureLayer meerLayer;
        private IFeatureLayer babLayer;
        /// <summary>
        /// Offline background image; set to null whenever InitBasemap removes it.
        /// </summary>
        private MapImageLayer brdRasterLayer;
        /// <summary>
        /// Tile plugin for the chosen online service; InitBasemap deactivates it and creates a new
        /// one on each call in online mode.
        /// </summary>
        private BaseMapPlugin baseMapPlugin;
        private IFeatureLayer ortslagenLayer;
        /// <summary>
        /// Place layers ordered from the highest stage down, so index 0 holds the highest stage,
        /// which InitOrte keeps visible at every zoom.
        /// </summary>
        private readonly List<IFeatureLayer> orteLayer = new List<IFeatureLayer>();
        /// <summary>
        /// Visibility widths in map units, read by the loop counter in InitOrte: entry 0 goes to
        /// the highest stage, entry 1 to the next lower one, and so on. A larger width keeps a
        /// layer visible while zoomed further out.
        /// </summary>
        private double[] _dynamicVisibilityWidth = new double[]
        {
            10_000_000,
            500_000,
            450_000,
            375_000,
            300_000,
            200_000,
            150_000,
            100_000,
            50_000,
            50_000,
            50_000,
            50_000,
            50_000,
            50_000,
            50_000
        };

        /// <summary>
        /// Bindable text that raises PropertyChanged only when the value actually changes; only
        /// this class can set it.
        /// </summary>
        public string Koordinaten
        {
            get => m_strKoordinaten;
            private set
            {
                if (m_strKoordinaten != value)
                {
                    m_strKoordinaten = value;
                    NotifyPropertyChanged(nameof(Koordinaten));
                }
            }
        }

        private string m_strKoordinaten = string.Empty;
        /// <summary>
        /// Chosen online base-map service, or null for offline mode with local themes and the
        /// raster image; it drives both InitBasemap and SetDefaultLayerStates.
        /// </summary>
        private EOnlinedienst? m_onlinedienst;

        /// <summary>
        /// EPSG 3035 (ETRS89 LAEA), also given to the in-memory place, raster label and marker
        /// layers so that all of them share one coordinate system.
        /// </summary>
        private ProjectionInfo _projection;
        private MapViewModel m_ViewModel;
        private EvdaniaSelectFunction _evdaniaSelectFunction;
        /// <summary>
        /// Static, so shared by every instance; both are reset to 1 whenever a view model is
        /// attached.
        /// </summary>
        private static double CurrentZoom;
        private static double MaxZoom = 1;
        /// <summary>
        /// Zoom factors in descending order; MapCurrentZoomValueToZoomIdx maps a zoom value to the
        /// index of the nearest entry.
        /// </summary>
        private static double[] ZoomStufen = { 1, .5, .45, .4, .35, .3, .2, .1, .075, .05, .025, .01 };
        private int? ZoomIdx = 0;
        private Coordinate m_LastClickPointModell;
        private bool m_bOnShowingTT;

        #region Datei-Import
        private OrtLocation _mCurrShownOrtLocation;
        #endregion

        /// <summary>
        /// Duration and return period of the colour map now shown; both are null while the grid has
        /// plain symbology, and InitBasemap reuses them when it rebuilds the grid symbology.
        /// </summary>
        private Evdania.Libs.KOSTRA2020.Core.Dauer FarbkarteDauer { get; set; }

        private Evdania.Libs.KOSTRA2020.Core.Wiederkehrzeit FarbekarteWiederkehrzeit { get; set; }

        bool _showFarbkarten = false;

        /// <summary>
        /// Default constructor
        /// </summary>
        public KostraMap()
        {
            // InitializeComponent must run first because Map comes from the XAML; layers whose
            // projection differs are then always reprojected to EPSG 3035.
            InitializeComponent();
            _projection = ProjectionInfo.FromEpsgCode(3035);
            Map.Projection = _projection;
            Map.ProjectionModeReproject = ActionMode.Always;
            SetSelectMapFunction();
            Map.GeoMouseMove += Map_GeoMouseMove;
        }

        private void Map_GeoMouseMove(object sender, GeoMouseArgs e)
        {
            // Forwards the geographic position under the cursor to the view model on every mouse
            // move.
            m_ViewModel.MouseCoordinate = e.GeographicLocation;
        }

        /// <summary>
        /// Activates the select function of the map
        /// </summary>
        private void SetSelectMapFunction()
        {
            // One select function is kept and reconfigured, so repeated calls from the Pan and
            // WindowSelect actions don't create further instances.
            if (_evdaniaSelectFunction == null)
            {
                _evdaniaSelectFunction = new EvdaniaSelectFunction(Map);
            }

            // The callbacks read m_ViewModel when they fire, so they follow a view model that was
            // replaced later.
            _evdaniaSelectFunction.LeftMouseButtonAction = (additive) =>
            {
                m_ViewModel.RaiseRasterfeldSelectedWithMouse(additive);
            };

            _evdaniaSelectFunction.MultiSelectAction = (envelopeMin, additive) =>
            {
                m_ViewModel.RaiseRasterfelderSelectedWithWindow(envelopeMin, additive);
            };

            // Every activation starts in click-select mode; the WindowSelect action turns window
            // selection on afterwards.
            _evdaniaSelectFunction.WindowSelect = false;
            Map.FunctionMode = FunctionMode.Select;

            Map.ActivateMapFunction(_evdaniaSelectFunction);
            Map.Cursor = System.Windows.Forms.Cursors.Arrow;

        }

        private void InitLayer()
        {
            // Events stay suspended through all layer additions. The matching ResumeEvents call
            // sits at the end of InitWeitereLayer, so the two must stay paired.
            Map.MapFrame.SuspendEvents();

            m_onlinedienst = Evdania.Kostra.AlvoRio.Properties.Settings.Default.Onlinedienst;
            m_ViewModel.KartenthemaOnlinedienst = m_onlinedienst;

            string resourceDir = Path.Combine(HelperClassGeneral.StartupPath, "Resources");
            string meerShpFile = Path.Combine(resourceDir, "Meer_20221206.shp");
            // Layers draw in the order they are added, so seas lie beneath borders, waters and
            // everything added later.
            meerLayer = Map.Layers.Add(meerShpFile) as IFeatureLayer;
            // Seas and the national border ignore the zoom width and can show at any scale.
            meerLayer.UseDynamicVisibility = false;
            meerLayer.Symbology = SymbolHelper.GetGewaesserSymbology();
            meerLayer.IsVisible = false;

            string staatsgrenzenShpFile = Path.Combine(resourceDir, "VG250_STA.shp");
            staatsgrenzenLayer = Map.Layers.Add(staatsgrenzenShpFile) as IFeatureLayer;
            staatsgrenzenLayer.UseDynamicVisibility = false;
            staatsgrenzenLayer.Symbology = SymbolHelper.GetStaatsgrenzenSymbology();
            staatsgrenzenLayer.IsVisible = false;

            string stehGewaessShpFile = Path.Combine(resourceDir, "Stehende_Gewaesser_20221206.shp");
            stehendesGewaesserLayer = Map.Layers.Add(stehGewaessShpFile) as IFeatureLayer;
            stehendesGewaesserLayer.Symbology = SymbolHelper.GetGewaesserSymbology();
            stehendesGewaesserLayer.IsVisible = false;

            string flussShpFile = Path.Combine(resourceDir, "Fliessgewaesser_20221206.shp");
            fliessGewaesserLayer = Map.Layers.Add(flussShpFile) as IFeatureLayer;
            fliessGewaesserLayer.Symbology = SymbolHelper.GetGewaesserSymbology();
            fliessGewaesserLayer.IsVisible = false;

            string laenderShpFile = Path.Combine(resourceDir, "Bundeslaender_LAEA.shp");
            bundeslaenderLayer = Map.Layers.Add(laenderShpFile) as IFeatureLayer;
            bundeslaenderLayer.Symbology = SymbolHelper.GetGrenzenSymbology(true);
            bundeslaenderLayer.IsVisible = false;

            // Adds the remaining themes, the raster grid (which sets Map.MaxExtent), the place
            // layers and the marker layer.
            InitWeitereLayer();

            // Must follow InitWeitereLayer, because the user-defined maximum extent is the grid
            // extent set there.
            Map.ZoomToUserDefinedMaxExtent();

            // The background comes last; an offline image is inserted at index 0 so it draws
            // beneath every other layer.
            InitBasemap();
        }

        /// <summary>
        /// Alle Orte und deren Ortslagen im KOSTRA Gitter als Datenquelle für einen neuen MapPointLayer setzen
        /// Die Orte werden je nach Stufe mit verschiedenen Symbologien in mehreren Layern dargestellt.
        /// </summary>
        private void InitOrte()
        {
            // All Ortsteil places share one layer, which starts hidden and is shown, with labels,
            // only while the view is narrower than 50,000 units.
            var fsOrtslagen = Orte.Instance().AsFeatureSet(ort => ort.Ortsteil);
            ortslagenLayer = Map.Layers.Add(fsOrtslagen);
            ortslagenLayer.IsVisible = false;
            ortslagenLayer.ShowLabels = true;
            ortslagenLayer.Projection = _projection;
            ortslagenLayer.Symbology = SymbolHelper.GetOrteLayerSymbology(ortsstufe: 0, ortslage:true);

            SetDynamicVisibility(ortslagenLayer, 50000);

            ortslagenLayer.LabelLayer = new MapLabelLayer(fsOrtslagen);
            ortslagenLayer.LabelLayer.IsVisible = true;
            ortslagenLayer.LabelLayer.Symbology = SymbolHelper.GetOrteLabelSymbology();
            ortslagenLayer.LabelLayer.Projection = _projection;
            SetDynamicVisibility(ortslagenLayer.LabelLayer, 50000);

            // i counts up while the stage counts down, which pairs the highest stage with
            // _dynamicVisibilityWidth[0] = 10,000,000 and the next lower stage with 500,000.
            var i = 0;
            for (int ortsSetStufe = OrtsStufe.NUM_STUFEN - 1; ortsSetStufe >= 0; ortsSetStufe--)
            {
                // Each stage of non-Ortsteil places gets its own layer and label layer, so that
                // each stage can hide at its own zoom width.
                var fs = Orte.Instance().AsFeatureSet(ort => !ort.Ortsteil && ort.Stufe == ortsSetStufe);
                var layer = Map.Layers.Add(fs);
                layer.Symbology = SymbolHelper.GetOrteLayerSymbology(ortsSetStufe, false);
                layer.IsVisible = true;
                layer.Projection = _projection;
                layer.ShowLabels = true;

                SetDynamicVisibility(layer, _dynamicVisibilityWidth[i]);
                layer.LabelLayer = new MapLabelLayer(fs);
                layer.LabelLayer.IsVisible = true;
                layer.LabelLayer.Symbology = SymbolHelper.GetOrteLabelSymbology();
                layer.LabelLayer.Projection = _projection;
                SetDynamicVisibility(layer.LabelLayer, _dynamicVisibilityWidth[i]);
                i++;

                orteLayer.Add(layer);
            }

            //Die Orte Stufe 5 sind niemals ausgeblendet
            orteLayer[0].UseDynamicVisibility = false;
            // The labels of the highest stage also stay visible at any zoom, matching their layer.
            orteLayer[0].LabelLayer.UseDynamicVisibility = false;
        }

        private void InitBasemap()
        {
            // store map view extents in order to restore them later
            var viewExtents = Map.ViewExtents;

            // The offline image is removed before a new background is chosen, so switching never
            // leaves two backgrounds in place.
            if (brdRasterLayer != null && Map.Layers.Contains(brdRasterLayer))
            {
                Map.Layers.Remove(brdRasterLayer);
                brdRasterLayer = null;
            }

            if (baseMapPlugin != null)
            {
                // Handlers are detached before Deactivate, so the old plugin no longer reports
                // fetches to the view model.
                baseMapPlugin.FetchStarted -= m_ViewModel.BaseMapPlugin_FetchStarted;
                baseMapPlugin.FetchFinished -= m_ViewModel.BaseMapPlugin_FetchFinished;
                baseMapPlugin.Deactivate();
            }

            // A service selects tiled online maps; null falls back to the local raster image in
            // the program's Images folder.
            if (m_onlinedienst != null)
            {
                baseMapPlugin = new BaseMapPlugin(Map, m_onlinedienst.Value);
                baseMapPlugin.FetchStarted += m_ViewModel.BaseMapPlugin_FetchStarted;
                baseMapPlugin.FetchFinished += m_ViewModel.BaseMapPlugin_FetchFinished;
                baseMapPlugin.Activate(true);
            }
            else
            {
                // The image lies in the program folder, whatever the working directory.
                string brdImage = Path.Combine(HelperClassGeneral.StartupPath, "Images", "Deutschland_LAEA_warped.tif");
                var provider = new DotNetImageProvider();
                var retImage = provider.Open(brdImage);

                // The projection is set explicitly so that the image is placed in EPSG 3035.
                brdRasterLayer = new MapImageLayer(retImage) { Projection = _projection };
                Map.Layers.Insert(0, brdRasterLayer);
            }

            if (RasterLayer != null)
            {
                // Grid symbology depends on online mode, so it is rebuilt with the current
                // colour-map pair whenever the background changes.
                RasterLayer.Symbology = SymbolHelper.GetKOSTRARasterSymbology(m_onlinedienst != null, FarbkarteDauer, FarbekarteWiederkehrzeit);
            }

            // restore map view extents
            Map.ViewExtents = viewExtents;
        }

        private void SetDefaultLayerStates()
        {
            // Online, every thematic layer and all place layers are turned off. Offline, seas, the
            // national and state borders, waters and places are on, and the finer themes stay off.
            // Each view-model flag is read back from its layer so the two agree; the national
            // border has no flag.
            if (m_onlinedienst != null)
            {
                meerLayer.IsVisible = false;
                m_ViewModel.KartenthemaMeereActive = meerLayer.IsVisible;
                staatsgrenzenLayer.IsVisible = false;
                stehendesGewaesserLayer.IsVisible = false;
                m_ViewModel.KartenthemaStehendeGewaesserActive = stehendesGewaesserLayer.IsVisible;
                fliessGewaesserLayer.IsVisible = false;
                m_ViewModel.KartenthemaFliessgewaesserActive = fliessGewaesserLayer.IsVisible;
                bundeslaenderLayer.IsVisible = false;
                m_ViewModel.KartenthemaLandesgrenzenActive = bundeslaenderLayer.IsVisible;
                PLZLayer.IsVisible = false;
                m_ViewModel.KartenthemaPLZBezirkeActive = PLZLayer.IsVisible;
                siedlungLayer.IsVisible = false;
                m_ViewModel.KartenthemaSiedlungsflaechenActive = siedlungLayer.IsVisible;
                babLayer.IsVisible = false;
                m_ViewModel.KartenthemaBABActive = babLayer.IsVisible;
                kreiseLayer.IsVisible = false;
                m_ViewModel.KartenthemaKreisgrenzenActive = kreiseLayer.IsVisible;
                gemeindeLayer.IsVisible = false;
                m_ViewModel.KartenthemaGemeindegrenzenActive = gemeindeLayer.IsVisible;

                gemeindeLayer.IsVisible = false;
                m_ViewModel.KartenthemaGemeindegrenzenActive = gemeindeLayer.IsVisible;
                ortslagenLayer.IsVisible = false;
                m_ViewModel.KartenthemaOrtslagenActive = false;
                orteLayer.ForEach(o => o.IsVisible = false);
                m_ViewModel.KartenthemaOrteActive = false;
            }
            else
            {
                meerLayer.IsVisible = true;
                m_ViewModel.KartenthemaMeereActive = meerLayer.IsVisible;
                staatsgrenzenLayer.IsVisible = true;
                stehendesGewaesserLayer.IsVisible = true;
                m_ViewModel.KartenthemaStehendeGewaesserActive = stehendesGewaesserLayer.IsVisible;
                fliessGewaesserLayer.IsVisible = true;
                m_ViewModel.KartenthemaFliessgewaesserActive = fliessGewaesserLayer.IsVisible;
                bundeslaenderLayer.IsVisible = true;
                m_ViewModel.KartenthemaLandesgrenzenActive = bundeslaenderLayer.IsVisible;
                PLZLayer.IsVisible = false;
                m_ViewModel.KartenthemaPLZBezirkeActive = PLZLayer.IsVisible;
                siedlungLayer.IsVisible = false;
                m_ViewModel.KartenthemaSiedlungsflaechenActive = siedlungLayer.IsVisible;
                babLayer.IsVisible = false;
                m_ViewModel.KartenthemaBABActive = babLayer.IsVisible;
                kreiseLayer.IsVisible = false;
                m_ViewModel.KartenthemaKreisgrenzenActive = kreiseLayer.IsVisible;
                gemeindeLayer.IsVisible = false;
                m_ViewModel.KartenthemaGemeindegrenzenActive = gemeindeLayer.IsVisible;
                gemeindeLayer.IsVisible = false;
                m_ViewModel.KartenthemaGemeindegrenzenActive = gemeindeLayer.IsVisible;
                ortslagenLayer.IsVisible = false;
                m_ViewModel.KartenthemaOrtslagenActive = false;
                orteLayer.ForEach(o => o.IsVisible = true);
                m_ViewModel.KartenthemaOrteActive = true;
            }
        }

         private void InitWeitereLayer()
        {
            // Times the loading of the remaining layers and logs the seconds at debug level.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            string resourceDir = Path.Combine(HelperClassGeneral.StartupPath, "Resources");
            string plzShpFile = Path.Combine(resourceDir, "PLZGebiete_011222.shp");
            PLZLayer = Map.Layers.Add(plzShpFile) as IFeatureLayer;
            PLZLayer.Symbology = SymbolHelper.GetPLZGebieteSymbology();

            // PLZ areas and municipal borders appear only when the view is narrower than 70,000
            // units; district borders appear below 180,000.
            SetDynamicVisibility(PLZLayer, 70000);

            PLZLayer.IsVisible = false;

            string siedlungShpFile = Path.Combine(resourceDir, "Siedlung_20221206.shp");
            siedlungLayer = Map.Layers.Add(siedlungShpFile) as IFeatureLayer;
            siedlungLayer.Symbology = SymbolHelper.GetSiedlungsflächenSymbology();
            siedlungLayer.IsVisible = false;

            string babShpFile = Path.Combine(resourceDir, "Autobahn_20221206.shp");
            babLayer = Map.Layers.Add(babShpFile) as IFeatureLayer;
            babLayer.Symbology = SymbolHelper.GetBABSymbology();
            babLayer.IsVisible = false;

            string kreiseShpFile = Path.Combine(resourceDir, "Kreisgrenzen_20220101.shp");
            kreiseLayer = Map.Layers.Add(kreiseShpFile) as IFeatureLayer;
            kreiseLayer.Symbology = SymbolHelper.GetKreisgrenzenSymbology();

            SetDynamicVisibility(kreiseLayer, 180000);

            kreiseLayer.IsVisible = false;

            string gemeindeShpFile = Path.Combine(resourceDir, "Gemeindegrenzen_20220101.shp");
            gemeindeLayer = Map.Layers.Add(gemeindeShpFile) as IFeatureLayer;
            gemeindeLayer.Symbology = SymbolHelper.GetGemeindegrenzenSymbology();

            SetDynamicVisibility(gemeindeLayer, 70000);

            gemeindeLayer.IsVisible = false;

            // Order matters here. The grid layer needs m_ViewModel, places are added above the
            // grid, and the marker layer comes last so it draws on top. Default states need every
            // layer to exist.
            CreateKOSTRARasterLayer();

            InitOrte();

            CreateRasterMarkerLayer();

            SetDefaultLayerStates();

            Map.MapFrame.ResumeEvents();

            sw.Stop();
            Logger.Log.Debug($"Initializing additional layers took {sw.Elapsed.TotalSeconds} s.");
        }

        /// <summary>
        /// sets the minimum visibility width of the layer
        /// </summary>
        /// <param name="layer">the layer</param>
        /// <param name="width">width in projected unit.</param>
        private void SetDynamicVisibility(IDynamicVisibility layer, double width)
        {
            // ZoomedIn mode shows the layer only while the view width is below the given width:
            // with 70,000, a view 100,000 units wide hides the layer and one 50,000 wide shows it.
            layer.UseDynamicVisibility = true;
            layer.DynamicVisibilityMode = DynamicVisibilityMode.ZoomedIn;
            layer.DynamicVisibilityWidth = width;
        }

        void CreateKOSTRARasterLayer()
        {
            // ToggleKOSTRAFarbkarten later refills this same feature set in place through
            // RasterLayer.DataSet.
            var features = m_ViewModel.KostraRaster.AsFeatureSet(null, null);

            RasterLayer = Map.Layers.Add(features);

            RasterLayer.ShowLabels = true;
            RasterLayer.Symbology = SymbolHelper.GetKOSTRARasterSymbology(m_onlinedienst != null, null, null);
            RasterLayer.IsVisible = false;

            // Fixes the map's maximum extent to the grid, which ZoomToFit and InitLayer zoom to.
            Map.MaxExtent = RasterLayer.Extent;
            var labelLayer = new MapLabelLayer(features);
            labelLayer.DynamicVisibilityMode = DynamicVisibilityMode.ZoomedIn;
            labelLayer.DynamicVisibilityWidth = 65_000;
            labelLayer.UseDynamicVisibility = true;
            // Bracketed names are attribute fields filled per cell, giving a two-line label with
            // the row after Z and the column after S. Labels appear only below a view width of
            // 65,000.
            labelLayer.Symbology = SymbolHelper.GeKOSTRARasterLabelSymbology("Z[ZeileStr]\nS[SpalteStr]");
            labelLayer.IsVisible = false;
            RasterLayer.LabelLayer = labelLayer;

            // Restores the row and column saved in settings, so that this cell is selected and the
            // grid shown when the map starts.
            if (Properties.Settings.Default != null)
            {
                int zeile = Properties.Settings.Default.Zeile;
                int spalte = Properties.Settings.Default.Spalte;

                MarkiereRasterfeld(zeile, spalte, ModifySelectionMode.Replace);
            }
        }

        void CreateRasterMarkerLayer()
        {
            // The point set uses the map projection, so LAEA marker coordinates need no
            // conversion.
            MarkerFeatures = new FeatureSet(FeatureType.Point) { Projection = _projection };
            RasterMarkerLayer = Map.Layers.Add(MarkerFeatures);
            RasterMarkerLayer.Symbology = SymbolHelper.GetMarkerLayerSymbology();
        }

        private void DrawMapMarker(Coordinate markerCoord)
        {
            // After the point is added, the extent, the vertex cache and the fast-draw states are
            // rebuilt so that the new marker appears on the next repaint.
            RasterMarkerLayer.IsVisible = true;
            MarkerFeatures.AddFeature(new NetTopologySuite.Geometries.Point(markerCoord));
            MarkerFeatures.UpdateExtent();
            MarkerFeatures.InvalidateVertices();
            MarkerFeatures.InitializeVertices();
            RasterMarkerLayer.AssignFastDrawnStates();
            Map.Invalidate();
        }

        private void GoToLocation(Location searchableEnt)
        {
            // Earlier selections, the PLZ highlight and the marker are cleared first, so a null
            // location only clears the map.
            ClearSelectionsAndMarkings();
            if (searchableEnt == null)
            {
                return;
            }

            SelectRasterfeld(searchableEnt);

            // Only exact locations get a marker; the others just get their cell or cells selected.
            if (searchableEnt.IsExact)
            {
                DrawMapMarker(searchableEnt.LAEACoordinate);
            }

            switch (searchableEnt)
            {
                case OrtLocation ort:
                    {
                        // Only in offline mode is the matching place layer forced on, choosing
                        // between Ortslagen and Orte by the Ortsteil flag.
                        if (m_onlinedienst == null)
                        {
                            if (ort.Ortsteil)
                            {
                                ToggleOrtslagen(true);
                            }
                            else
                            {
                                ToggleOrte(true);
                            }
                        }
                        break;
                    }
                case PLZLocation plz:
                    {
                        // Postcode locations zoom to the envelope of their related raster cells
                        // rather than to the district polygon, and the district is then
                        // highlighted.
                        Envelope env = plz.EnvelopeRelatedRasterfelder;
                        PLZLayer.IsVisible = true;
                        m_ViewModel.KartenthemaPLZBezirkeActive = true;

                        ZoomEnvelope(env, true);
                        SelectPLZBezirk(plz);
                        break;
                    }
            }

            Map.Refresh();
        }

        private void GrowEnvelope(Envelope env)
        {
            // Widens a narrow envelope to LengthWithRand. With cell width w and Rand 2, an
            // envelope w wide gives LengthWithRand 5w and dist 4w, and ExpandBy(2w) adds 2w on
            // each side for 5w in all. The height grows by the same 4w.
            if (env.Width < LengthWithRand)
            {
                var dist = LengthWithRand - env.Width;
                env.ExpandBy(dist / 2);
            }
        }

        /// <summary>
        /// One cell plus Rand cells on each side, in map units; for example, Rand 1 gives three
        /// cell widths.
        /// </summary>
        private double LengthWithRand => 2 * Properties.Settings.Default.Rand * RasterZelle.CellWidth + RasterZelle.CellWidth;

        private void ClearSelectionsAndMarkings()
        {
            // Hides the PLZ layer and clears its highlight, so that a postcode search does not
            // leave the theme switched on.
            if (PLZLayer != null)
            {
                PLZLayer.ClearSelection();
                PLZLayer.IsVisible = false;
                m_ViewModel.KartenthemaPLZBezirkeActive = false;
            }

            if (RasterLayer != null)
            {
                RasterLayer.ClearSelection();
            }

            if (RasterMarkerLayer != null)
            {
                RasterMarkerLayer.IsVisible = false;
                MarkerFeatures.RemoveShapeAt(0);
            }
        }

        private void SelectPLZBezirk(PLZLocation plzLocation)
        {
            long objectId = plzLocation.ObjectId;
            // Selects the district by its OBJECTID_1 attribute, after GoToLocation has already
            // cleared the previous selection.
            PLZLayer.SelectByAttribute($"OBJECTID_1 = {objectId}");
        }

        private void SelectRasterfeld(Location loc, bool forceFokus = false)
        {
            // A multi-cell location zooms to the union of all its cells' envelopes; a single one
            // zooms to the cell that contains its LAEA coordinate.
            if (loc is MultirasterLocation mfs && loc.IsMulti)
            {
                Envelope env = null;
                foreach (RasterZelle rf in mfs.RasterZellen)
                {
                    if (env == null)
                    {
                        env = rf.GetEnvelope();
                    }
                    else
                    {
                        env.ExpandToInclude(rf.GetEnvelope());
                    }
                }

                MarkiereRasterfelder(mfs.RasterZellen);
                ZoomEnvelope(env, true, forceFokus);
            }
            else
            {
                RasterZelle rf = m_ViewModel.KostraRaster.GetRasterfeldVonLAEA(loc.LAEACoordinate);

                Envelope env = rf.GetEnvelope();
                ZoomEnvelope(env, true, forceFokus);

                MarkiereRasterfeld(rf);
            }
        }

        /// <summary>
        /// Unlike GoToLocation, this keeps the marker and the PLZ highlight, and it passes
        /// forceFokus so the fixed near-zoom setting cannot keep the view in place.
        /// </summary>
        private void Fokus(Location location)
        {
            if (location == null)
            {
                return;
            }

            SelectRasterfeld(location, true);
            Map.Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        private void ToggleOrte(bool? forceOnOff = null)
        {
            // Without forceOnOff each layer flips on its own; the view model takes the state of
            // layer 0.
            foreach (var layer in orteLayer)
            {
                var onOff = !layer.IsVisible;
                if (forceOnOff != null)
                {
                    onOff = forceOnOff.Value;
                }
                layer.IsVisible = onOff;
            }
            m_ViewModel.KartenthemaOrteActive = orteLayer[0].IsVisible;
            Map.Refresh();
        }

        private void ToggleOrtslagen(bool? forceOnOff = null)
        {
            // Flips the layer unless forceOnOff gives the new state, then mirrors that state into
            // the view model.
            var onOff = !ortslagenLayer.IsVisible;
            if (forceOnOff != null)
            {
                onOff = forceOnOff.Value;
            }

            ortslagenLayer.IsVisible = onOff;
            m_ViewModel.KartenthemaOrtslagenActive = ortslagenLayer.IsVisible;
            Map.Refresh();
        }

        private void m_ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ActionsProperty is handled: each change takes one action from the view model
            // through GetRemoveAction and dispatches it by type.
            var p = e.PropertyName;

            if (p == nameof(MapViewModel.ActionsProperty))
            {
                MapViewModel.MapControlAction mca = (sender as MapViewModel).GetRemoveAction();

                switch (mca.MapControlActionType)
                {
                    case MapViewModel.MapControlActionType.ZoomFit:
                        ZoomToFit();
                        break;

                    case MapViewModel.MapControlActionType.ZoomFitBULA:
                        ZoomFitBULA(mca.ActionData);
                        break;

                    case MapViewModel.MapControlActionType.ZoomIn:
                        ZoomIn();
                        break;

                    case MapViewModel.MapControlActionType.ZoomOut:
                        ZoomOut();
                        break;

                    case MapViewModel.MapControlActionType.NewLocation:
                        GoToLocation(mca.ActionData as Location);
                        break;

                    case MapViewModel.MapControlActionType.ToggleKOSTRAFarbkarten:
                        ToggleKOSTRAFarbkarten((MapViewModel.MapControlActionFarbkartenThema)mca.ActionData);
                        break;

                    case MapViewModel.MapControlActionType.ToggleKartenthema:
                        ToggleKostraKartenthema(mca.ActionData);
                        break;

                    case MapViewModel.MapControlActionType.ToggleShowOrte:
                        ToggleOrte();
                        break;

                    case MapViewModel.MapControlActionType.ToggleShowOrtslagen:
                        ToggleOrtslagen();
                        break;

                    case MapViewModel.MapControlActionType.ToggleKOSTRARaster:
                    // Both action types toggle the same raster layer and its labels.
                    case MapViewModel.MapControlActionType.ToggleLaengenbreitenGrad:
                        ToggleKostraRaster();
                        break;

                    case MapViewModel.MapControlActionType.Pan:
                        {
                            // Pan works as a toggle: a second Pan action reactivates the select
                            // function and the arrow cursor.
                            if (Map.FunctionMode != FunctionMode.Pan)
                            {
                                Map.FunctionMode = FunctionMode.Pan;
                                Map.Cursor = System.Windows.Forms.Cursors.Hand;
                            }
                            else
                            {
                                SetSelectMapFunction();
                            }

                            break;
                        }

                    case MapViewModel.MapControlActionType.Fokus:
                        {
                            Fokus((Location)mca.ActionData);
                            break;
                        }

                    case MapViewModel.MapControlActionType.ToggleOnlinemode:
                        {
                            ToggleOnlineMode((EOnlinedienst?)mca.ActionData);
                            break;
                        }

                    case MapViewModel.MapControlActionType.DisableOnlinemode:
                        {
                            ToggleOnlineMode(null);
                            break;
                        }

                    case MapViewModel.MapControlActionType.WindowSelect:
                        {
                            // SetSelectMapFunction resets WindowSelect to false, so window
                            // selection ends up on only if it was off before, which turns the
                            // action into a toggle.
                            var oldSelect = _evdaniaSelectFunction.WindowSelect;
                            SetSelectMapFunction();
                            if (!oldSelect)
                            {
                                SetWindowSelect();
                            }

                            break;
                        }
                }
            }
        }

        private void ToggleOnlineMode(EOnlinedienst? onlinedienst)
        {
            // Requesting the active service again turns online mode off, and any other value
            // switches to it: with A active, A gives null and B gives B. The background is rebuilt
            // before the layer defaults are reset for the new mode.
            m_onlinedienst = (m_onlinedienst == onlinedienst) ? null : onlinedienst;
            m_ViewModel.KartenthemaOnlinedienst = m_onlinedienst;
            InitBasemap();
            SetDefaultLayerStates();
        }

        private void SetWindowSelect()
        {
            _evdaniaSelectFunction.WindowSelect = true;
        }

        private void ZoomFitBULA(dynamic actionData)
        {
            // actionData must expose a Bundesland property that converts to string; it is resolved
            // at runtime through dynamic binding.
            dynamic bundesland = actionData.Bundesland;
            string bula = (string)bundesland;

            ZoomFitBULA(bula);
        }

        private void ToggleKostraKartenthema(dynamic actionData)
        {
            // Kartenthema must match one of the labels exactly, umlauts included. Other values do
            // nothing.
            var kartenthema = (string)actionData.Kartenthema;

            switch (kartenthema)
            {
                case "Gemeindegrenzen":
                    {
                        ToggleGemeindenLayer();
                        break;
                    }

                case "Kreisgrenzen":
                    {
                        ToggleKreisLayer();
                        break;
                    }

                case "PLZ":
                    {
                        TogglePLZLayer();
                        break;
                    }

                case "Siedlungsflächen":
                    {
                        ToggleSiedlungenLayer();
                        break;
                    }

                case "Landesgrenzen":
                    {
                        ToggleLaenderLayer();
                        break;
                    }

                case "Stehende Gewässer":
                    {
                        ToggleStehGewaesserLayer();
                        break;
                    }

                case "Meere":
                    {
                        ToggleMeerLayer();
                        break;
                    }

                case "Fließgewässer":
                    {
                        ToggleFliessgewasserLayer();
                        break;
                    }

                case "Bundesautobahnen":
                    {
                        ToggleBABLayer();
                        break;
                    }
            }
        }

        #region ZoomFit
        private int MapCurrentZoomValueToZoomIdx()
        {
            var curZ = GetCurrentZoomValue();

            // Picks the ZoomStufen entry nearest the zoom value, and on a tie the first and larger
            // entry. For 0.12, .1 is 0.02 away and .2 is 0.08 away, so the result is index 7.
            var minHDelta = ZoomStufen.Min(n => Math.Abs(curZ - n));
            var closest = ZoomStufen.First(n => Math.Abs(curZ - n) == minHDelta);

            return Array.IndexOf(ZoomStufen, closest);
        }

        public void SetZoomToMin()
        {
            // Sets the index to the last, smallest factor before zooming in.
            ZoomIdx = ZoomStufen.Length - 1;
            ZoomIn(true);
        }

        public void ZoomIn(bool return2MinMax = false)
        {
            Map.ZoomIn();
        }

        public void ZoomOut()
        {
            Map.ZoomOut();
        }

        public void ZoomEnvelope(Envelope env, bool growToMinimalExtent = false, bool forceFokus = false)
        {
            // Works on a copy, so growing the extent never alters the caller's envelope.
            var extent = env.Copy();

            if (growToMinimalExtent)
            {
                GrowEnvelope(extent);
            }

            if (!forceFokus)
            {
                // With the fixed near-zoom setting, a view already zoomed to about one cell plus
                // margin stays put if it still shows the whole target envelope; forceFokus skips
                // this check.
                if (Properties.Settings.Default.ZoomNahbereichKarteFixieren)
                {
                    if (Map.ViewExtents.Width < LengthWithRand + 1 || Map.ViewExtents.Height < LengthWithRand + 1)
                    {
                        if (Map.ViewExtents.Contains(env))
                        {
                            return;
                        }
                    }
                }
            }

            // Envelopes 2 units or less in either direction are ignored, so a degenerate envelope
            // does not zoom to a point.
            if (extent.Width > 2 && extent.Height > 2)
            {
                Map.ViewExtents = new Extent(extent);
            }
        }

        public void ZoomToFit()
        {
            Map.ZoomToUserDefinedMaxExtent();
        }

        private double GetCurrentZoomValue()
        {
            return 1.0;
        }
        #endregion

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips the window wiring inside the designer.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            if (this == null)
            {
                return;
            }

            try
            {
                // Hooks the host window's KeyDown; any exception here is ignored so that loading
                // continues.
                var wnd = Window.GetWindow(this);
                if (wnd != null)
                {
                    wnd.KeyDown += UserControl_KeyDown;
                }
            }
            catch
            {
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every DataContext change; a context that is not a MapViewModel leaves the
            // map untouched.
            m_ViewModel = DataContext as MapViewModel;
            if (m_ViewModel == null)
            {
                return;
            }

            // The subscriptions come before InitLayer, which reads and sets view-model properties.
            Map.ViewExtentsChanged += m_ViewModel.ViewExtentsChanged;
            m_ViewModel.PropertyChanged += m_ViewModel_PropertyChanged;

            m_ViewModel.IsMapReady = true;

            CurrentZoom = MaxZoom = 1;

            // Loads all layers; this needs m_ViewModel to be set above.
            InitLayer();

            ZoomToFit();

            Map.Refresh();
        }

        private void ToggleFliessgewasserLayer()
        {
            // Each theme toggle flips its layer, mirrors the new state into its view-model flag
            // and repaints.
            fliessGewaesserLayer.IsVisible = !fliessGewaesserLayer.IsVisible;
            m_ViewModel.KartenthemaFliessgewaesserActive = fliessGewaesserLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleStehGewaesserLayer()
        {
            stehendesGewaesserLayer.IsVisible = !stehendesGewaesserLayer.IsVisible;
            m_ViewModel.KartenthemaStehendeGewaesserActive = stehendesGewaesserLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleBABLayer()
        {
            babLayer.IsVisible = !babLayer.IsVisible;
            m_ViewModel.KartenthemaBABActive = babLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleMeerLayer()
        {
            meerLayer.IsVisible = !meerLayer.IsVisible;
            m_ViewModel.KartenthemaMeereActive = meerLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleLaenderLayer()
        {
            bundeslaenderLayer.IsVisible = !bundeslaenderLayer.IsVisible;
            m_ViewModel.KartenthemaLandesgrenzenActive = bundeslaenderLayer.IsVisible;
            Map.Refresh();
        }

        /// <summary>
        /// Show oder inaktiv  
        /// </summary>
        /// <param name="data"></param>
        private void ToggleKOSTRAFarbkarten(MapViewModel.MapControlActionFarbkartenThema data)
        {
            // Turning on refills the grid features for the chosen duration and return period,
            // shows the grid with colours and records both pairs of flags in the view model.
            // Turning off drops the stored pair and restores plain symbology but leaves the grid
            // visible.
            _showFarbkarten = data.Active;
            if (_showFarbkarten)
            {
                if (RasterLayer != null)
                {
                    FarbkarteDauer = data.Dauer;
                    FarbekarteWiederkehrzeit = data.Wiederkehrzeit;
                    m_ViewModel.KostraRaster.RefillFeatureSet(RasterLayer.DataSet as FeatureSet, FarbkarteDauer, FarbekarteWiederkehrzeit);

                    RasterLayer.IsVisible = true;
                    m_ViewModel.KartenthemaKOSTRAFarbkarteActive = true;
                    m_ViewModel.KartenthemaKOSTRARasterActive = true;
                    RasterLayer.Symbology = SymbolHelper.GetKOSTRARasterSymbology(m_onlinedienst != null, data.Dauer, data.Wiederkehrzeit);
                }
            }
            else
            {
                FarbkarteDauer = null;
                FarbekarteWiederkehrzeit = null;
                RasterLayer.Symbology = SymbolHelper.GetKOSTRARasterSymbology(m_onlinedienst != null, null, null);
                m_ViewModel.KartenthemaKOSTRAFarbkarteActive = false;
            }
        }

        private void ToggleKostraRaster()
        {
            // Grid labels follow the grid's visibility, although their own 65,000 zoom width still
            // applies.
            RasterLayer.IsVisible = !RasterLayer.IsVisible;
            RasterLayer.LabelLayer.IsVisible = RasterLayer.IsVisible;
            m_ViewModel.KartenthemaKOSTRARasterActive = RasterLayer.IsVisible;

            Map.Refresh();
        }

        private void MarkiereRasterfeld(RasterZelle rfs, ModifySelectionMode modifySelectionMode = ModifySelectionMode.Replace)
        {
            // Delegates with the cell's row and column.
            MarkiereRasterfeld(rfs.Zeile, rfs.Spalte, modifySelectionMode);
        }

        private void MarkiereRasterfeld(int zeile, int spalte, ModifySelectionMode modifySelectionMode = ModifySelectionMode.Replace)
        {
            // Marking always shows the grid and its labels, even if the user had hidden them.
            m_ViewModel.KartenthemaKOSTRARasterActive = true;
            RasterLayer.IsVisible = true;
            RasterLayer.LabelLayer.IsVisible = true;

            // Selects by row and column attributes; Replace drops the earlier selection, while
            // Append would add to it.
            RasterLayer.SelectByAttribute($"Zeile = {zeile} and Spalte = {spalte}", modifySelectionMode);
            Logger.Log.Debug($"Selektiere Zeile {zeile}, Spalte {spalte}");
        }

        private void MarkiereRasterfelder(IEnumerable<RasterZelle> rfs)
        {
            m_ViewModel.KartenthemaKOSTRARasterActive = true;
            RasterLayer.IsVisible = true;
            RasterLayer.LabelLayer.IsVisible = true;
            // Large sets are selected in batches of 250 so that each filter expression stays
            // short. The first batch replaces the selection and later ones append, so 600 cells
            // give batches of 250, 250 and 100.
            int maxFeaturesSelectedAtOnce = 250;
            if (rfs.Count() > maxFeaturesSelectedAtOnce)
            {
                var features = rfs.ToArray();

                bool first = true;
                for (int i = 0; i < features.Length; i += maxFeaturesSelectedAtOnce)
                {
                    var part = new ArraySegment<RasterZelle>(features, i, Math.Min(maxFeaturesSelectedAtOnce, features.Length - i));

                    if (first)
                    {
                        RasterLayer.SelectByAttribute(CreateFilterExpression(part), ModifySelectionMode.Replace);

                    }
                    else
                    {
                        RasterLayer.SelectByAttribute(CreateFilterExpression(part), ModifySelectionMode.Append);

                    }
                    first = false;
                }
            }
            else
            {
                RasterLayer.SelectByAttribute(CreateFilterExpression(rfs), ModifySelectionMode.Replace);
            }
        }

        private string CreateFilterExpression(IEnumerable<RasterZelle> rfs)
        {
            // Joins one clause per cell with OR and relies on AND binding tighter than OR, as in
            // Zeile = 3 AND Spalte = 4 OR Zeile = 3 AND Spalte = 5. No cells give an empty string.
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (var rf in rfs)
            {
                if (!first)
                {
                    sb.Append(" OR ");
                }
                sb.Append($"Zeile = {rf.Zeile} AND Spalte = {rf.Spalte}");
                first = false;
            }

            return sb.ToString();
        }

        private void ToggleGemeindenLayer()
        {
            gemeindeLayer.IsVisible = !gemeindeLayer.IsVisible;
            m_ViewModel.KartenthemaGemeindegrenzenActive = gemeindeLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleKreisLayer()
        {
            kreiseLayer.IsVisible = !kreiseLayer.IsVisible;
            m_ViewModel.KartenthemaKreisgrenzenActive = kreiseLayer.IsVisible;
            Map.Refresh();
        }

        private void TogglePLZLayer()
        {
            PLZLayer.IsVisible = !PLZLayer.IsVisible;
            m_ViewModel.KartenthemaPLZBezirkeActive = PLZLayer.IsVisible;
            Map.Refresh();
        }

        private void ToggleSiedlungenLayer()
        {
            siedlungLayer.IsVisible = !siedlungLayer.IsVisible;
            m_ViewModel.KartenthemaSiedlungsflaechenActive = siedlungLayer.IsVisible;
            Map.Refresh();
        }

        private void ZoomFitBULA(string bula)
        {
            // Parses the name as a Bundesland enum member, matching case by default; unknown names
            // do nothing. Without growth or forceFokus, the fixed near-zoom check can still keep
            // the view in place.
            if (Enum.TryParse(bula, out Bundesland b))
            {
                var env = Positions.GetBundeslandEnv(b);
                ZoomEnvelope(env);
            }
        }
    }
}
