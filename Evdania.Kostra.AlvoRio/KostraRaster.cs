/*
 * Loads KOSTRA raster cells from a KOSTRA2020 source into a dictionary once, during construction.
 * Afterwards the cells are only read: by key, by row and column, by nearest LAEA point, or by
 * envelope overlap. AsFeatureSet exports every cell polygon as a DotSpatial feature set in
 * EPSG:3035 with row and column attributes and an empty hN column. RefillFeatureSet then fills
 * that column with precipitation heights for a chosen duration and return period, matching rows by
 * their Zeile and Spalte values.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Evdania.Kostra.AlvoRio
{
    public class KostraRaster : INotifyPropertyChanged, IKostraRaster
    {
        #region member
        /// <summary>
        /// Source of the raster cells during construction and of precipitation values in
        /// RefillFeatureSet.
        /// </summary>
        private KOSTRA2020 _kostra;
        #endregion member

        #region NotifyPropertyChanged
        /// <summary>
        /// The PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="info">The property name.</param>
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        #endregion NotifyPropertyChanged

        #region properties
        public Evdania.Kostra.Common.MapBounds MapBounds { get; private set; }

        public KostraRaster(KOSTRA2020 kostra, Evdania.Kostra.Common.MapBounds Bounds)
        {
            _kostra = kostra;
            // The dictionary must exist before InitKostraRaster adds cells to it.
            Rasterfelder = new System.Collections.Generic.Dictionary<string, RasterZelle>();
            MapBounds = Bounds;

            InitKostraRaster();
        }

        /// <summary>
        /// Raises PropertyChanged for "SelectedRasterFelder" on request, so listeners can refresh
        /// the selection.
        /// </summary>
        public void SomethingHasChanged()
        {
            NotifyPropertyChanged("SelectedRasterFelder");
        }

        #region Rasterfelder
        public System.Collections.Generic.Dictionary<string, RasterZelle> Rasterfelder { get; private set; }

        public RasterZelle GetRasterfeldVonLAEA(NetTopologySuite.Geometries.Coordinate pLAEA)
        {
            // vereinfachtes Verfahren zur effizienten Bestimmung des passenden Rasterfeldes
            double minDistance = double.MaxValue;
            RasterZelle res = null;

            // Keeps the closest cell found so far, but stops scanning at the first one closer than
            // 2500, which is not necessarily the nearest. Example: if cells at distances 3000,
            // 1800 and 900 come in that order, the loop stops at 1800. With no cells, the result
            // is null.
            for (int i = 0; i < Rasterfelder.Count; i++)
            {
                var rf = Rasterfelder.Values.ElementAt(i);
                double Distanz = rf.GetDistanceFromLAEAMittelpunkt(pLAEA);
                if (Distanz < minDistance)
                {
                    minDistance = Distanz;
                    res = rf;
                    if (Distanz < 2500d) 
                    {
                        // Setting i to Count ends the loop after this iteration.
                        i = Rasterfelder.Count;
                    }
                }
            }
            return res;
        }

        public bool DoesRasterZelleExist(int zeile, int spalte)
        {
            // Scans every cell and returns true if any cell matches both the row and the column.
            return Rasterfelder.Values.Where(val => (val.Zeile == zeile && val.Spalte == spalte)).Any();
        }

        private void InitKostraRaster()
        {
            //  Raster einlesen
            foreach (RasterPolygon rPoly in _kostra.Raster)
            {
                var rz = new RasterZelle(rPoly);
                // The cast throws InvalidCastException if a polygon's Location is not a
                // KOSTRALocationProvider.
                rz.Zeile = ((KOSTRALocationProvider)rPoly.Location).ZeilenIndex;
                rz.Spalte = ((KOSTRALocationProvider)rPoly.Location).SpaltenIndex;
                // Add throws ArgumentException if two cells produce the same Key.
                Rasterfelder.Add(rz.Key, rz);
            }
        }

        public RasterZelle GetRasterfeld(string key)
        {
            // Unknown keys return null rather than throwing.
            if (Rasterfelder.ContainsKey(key))
            {
                return Rasterfelder[key];
            }
            else
            {
                return null;
            }
        }

        public System.Collections.Generic.List<RasterZelle> GetRasterfelder()
        {
            return Rasterfelder.Values.ToList();
        }

        /// <summary>
        /// Die Rasterfelder, deren Fläche den Ausschnitt schneidet
        /// </summary>
        public System.Collections.Generic.List<RasterZelle> GetRasterfelder(NetTopologySuite.Geometries.Envelope envelope)
        {
            // Tests the cells' bounding envelopes, not the polygons. Cells whose envelopes only
            // touch along an edge or at a corner give zero area and are left out.
            return Rasterfelder.Values.Where(rz => rz.Polygon.EnvelopeInternal.Intersection(envelope).Area > 0).ToList();
        }

        public bool IsValidRasterfeldCoord(string key)
        {
            return Rasterfelder.ContainsKey(key);
        }
        #endregion Rasterfelder
        #endregion properties

        #region public method
        public IFeatureSet AsFeatureSet(Dauer dauer = null, Wiederkehrzeit wiederkehrzeit = null)
        {
            // Both parameters are ignored, so the hN column stays empty until RefillFeatureSet
            // fills it.
            return FeatureSetOhneRegenhoehe();
        }

        private IFeatureSet FeatureSetOhneRegenhoehe()
        {
            FeatureSet dataSet = new FeatureSet();
            dataSet.DataTable.Columns.Add(new DataColumn("ZeileStr", typeof(string)));
            dataSet.DataTable.Columns.Add(new DataColumn("SpalteStr", typeof(string)));
            dataSet.DataTable.Columns.Add(new DataColumn("Zeile", typeof(int)));
            dataSet.DataTable.Columns.Add(new DataColumn("Spalte", typeof(int)));
            dataSet.DataTable.Columns.Add(new DataColumn("hN", typeof(float)));
            // EPSG:3035 is the ETRS89 LAEA Europe projection, the same system as the LAEA
            // coordinates used for lookups.
            dataSet.Projection = ProjectionInfo.FromEpsgCode(3035);

            foreach (var rz in Rasterfelder.Values)
            {
                var myfeature = dataSet.AddFeature(rz.Polygon);
                // "D3" pads to three digits, so row 7 becomes "007".
                myfeature.DataRow["ZeileStr"] = rz.Zeile.ToString("D3");
                myfeature.DataRow["SpalteStr"] = rz.Spalte.ToString("D3");
                myfeature.DataRow["Zeile"] = rz.Zeile;
                myfeature.DataRow["Spalte"] = rz.Spalte;
            }
            return dataSet;
        }

        public void RefillFeatureSet(FeatureSet rasterLayerDataSet, Dauer farbkarteDauer, Wiederkehrzeit farbekarteWiederkehrzeit)
        {
            var niederschlaege = _kostra.GetAlleNiederschlaege(farbkarteDauer, farbekarteWiederkehrzeit);

            foreach (var feature in rasterLayerDataSet.Features)
            {
                // The feature set must carry integer Zeile and Spalte columns, as AsFeatureSet
                // creates them; the unboxing casts throw otherwise.
                int spalte = (int)feature.DataRow["Spalte"];
                int zeile = (int)feature.DataRow["Zeile"];
                // The key is the row followed by the column, each padded to three digits. For
                // example, row 12 and column 5 give "012005".
                Niederschlag nied = niederschlaege[string.Format("{0:000}{1:000}", zeile, spalte)];
                feature.DataRow["hN"] = nied.Hoehe;
            }
        }
        #endregion public method
    }
}
