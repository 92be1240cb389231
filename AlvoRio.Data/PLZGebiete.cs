/*
 * Builds the shared list of postal code areas from two files in the Resources folder under
 * startupPath. Init first reads a tab-separated description table into a dictionary keyed by
 * object id. It links each area to cells of the supplied raster and places the area's LAEA
 * coordinate at the centroid of the cell with the largest listed area. It then opens the
 * shapefile, attaches each feature's polygon geometry to the matching entry and adds that entry to
 * the list, so only areas present in the shapefile end up listed, in shapefile order.
 * GetPLZGebiete searches by postal code and AsFeatureSet exports the areas as polygons.
 */
using System;
using System.Collections.Generic; 
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DotSpatial.Data;
using Evdania.IO;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    ///<summary>
    /// Singleton
    /// </summary>
    public class PLZGebiete: List<PLZLocation>
    {
        private static readonly object lockObject = new object();
        private static PLZGebiete plzGebiete = null;
        IKostraRaster _krs;

        public static PLZGebiete Instance()
        {
            lock (lockObject)
            {
                if (plzGebiete == null)
                    plzGebiete = new PLZGebiete();
            }
            return plzGebiete;
        }

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private PLZGebiete(): base(8272) { } // Constructor initial capacity for performance improvement

        public void Init(string startupPath, IKostraRaster krs)
        {
            _krs = krs;
            var resourcesPath = Path.Combine(startupPath, "Resources");
            var textReader = new CSVReader(Path.Combine(resourcesPath, "PLZGebiete_Beschreibungen_011222.csv"), Encoding.UTF8);
            textReader.Separator = CSVReader.SeparatorType.TAB;
            // The do-while reads the first data row without checking, so the table needs at least
            // one row after the header.
            textReader.NextLine(); // Überschriften Ignorieren
            Dictionary<long, PLZLocation> dictObjectIdPLZLocation = new Dictionary<long, PLZLocation>();
            do
            {
                var objectId = textReader.ReadInt64();
                var plz = textReader.ReadString();
                // Example: "1067" becomes "01067".
                if (plz.Length < 5)
                    plz = plz.PadLeft(5, '0'); // Führende Nullen Auffüllen
                var beschreibung = textReader.ReadString();
                var indexCols = textReader.ReadString();
                var lstIndexCols = indexCols.Split(';');
                // Each semicolon-separated index is resolved through krs.GetRasterfeld; the area
                // list in the next column is read as aligned with these cells, index for index.
                var lstRasterzellen = lstIndexCols.Select(krs.GetRasterfeld).ToList();
                var strFlaeche = textReader.ReadString();
                // Example: the areas "3;9;9;2" pick index 1, so the coordinate comes from the
                // second cell.
                var idxRasterMitGroessterFlaeche = GetRasterzelleIdxMitGroessterFlaeche(strFlaeche.Split(';'));
                var plzLocation = new PLZLocation(objectId, plz, beschreibung);
                // The envelope grows to enclose all linked cells.
                foreach (var rz in lstRasterzellen)
                    plzLocation.SetRasterRelation(rz.GetEnvelope());
                plzLocation.LAEACoordinate = lstRasterzellen[idxRasterMitGroessterFlaeche].BerechneterMittelpunktLAEA;
                // A repeated object id throws from Dictionary.Add.
                dictObjectIdPLZLocation.Add(objectId,plzLocation);

            }
            while (textReader.NextLine());
            var plzGebieteFilename = Path.Combine(resourcesPath, "PLZGebiete_011222.shp");
            var plzDataSet = DataManager.DefaultDataManager.OpenFile(plzGebieteFilename) as IFeatureSet;
            foreach (var feature in plzDataSet.Features)
            {
                var objectId = (long)feature.DataRow["OBJECTID_1"];
                // A shapefile feature whose OBJECTID_1 is not in the table throws
                // KeyNotFoundException and ends Init.
                var plzLocation = dictObjectIdPLZLocation[objectId];
                
                // Single polygons are wrapped in a MultiPolygon so that BezirkGeometry has one
                // type; any other geometry type leaves it unset.
                if (feature.Geometry is NetTopologySuite.Geometries.Polygon)
                {
                    plzLocation.BezirkGeometry = new MultiPolygon(
                        new NetTopologySuite.Geometries.Polygon[]
                        {feature.Geometry as NetTopologySuite.Geometries.Polygon}
                    );
                }
                else if (feature.Geometry is NetTopologySuite.Geometries.MultiPolygon)
                {
                    plzLocation.BezirkGeometry = (NetTopologySuite.Geometries.MultiPolygon)feature.Geometry;
                }
                // Added once per feature, so calling Init twice adds the entries again.
                this.Add(plzLocation);
            }
        }

        private int GetRasterzelleIdxMitGroessterFlaeche(string[] strFlaeche)
        {
            // int.Parse throws on empty or non-integer parts.
            var arrFlaeche = Array.ConvertAll(strFlaeche, int.Parse);
            return GetIdxMaxFlaeche(arrFlaeche);
        }

        /// <summary>
        /// The strict greater-than keeps the first of equal maxima; an empty array returns 0.
        /// </summary>
        public int GetIdxMaxFlaeche(int[] flaechenGroessen)
        {
            var maxFlaeche = Int32.MinValue;
            var idxMaxFlaeche = 0;
            for (var i = 0; i< flaechenGroessen.Length; i++)
            {
                var flaeche = flaechenGroessen[i];
                if (flaeche > maxFlaeche)
                {
                    maxFlaeche = flaeche;
                    idxMaxFlaeche = i;
                }
            }
            return idxMaxFlaeche;
        }

        public List<PLZLocation> GetPLZGebiete(string pattern)
        {
            var selection = this.Where(plzGebiet => plzGebiet.PLZGebietMatchExpression(pattern)).ToList();

            var exactMatches  = new List<PLZLocation>();
            var restMatches = new List<PLZLocation>();

            foreach (PLZLocation plzGebiet in selection)
            {
                // With a five-digit pattern every hit is exact. A shorter prefix such as "010"
                // lists every code starting with it, all in restMatches, since padded codes have
                // at least five characters.
                if (plzGebiet.PLZ.ToLower() == pattern.ToLower())
                {
                    exactMatches.Add(plzGebiet);
                }
                else
                {
                    restMatches.Add(plzGebiet);
                }
            }
            restMatches.Sort(CompareByName);
            exactMatches.Sort(CompareByName);

            exactMatches.AddRange(restMatches);
            return exactMatches;
        }

        public int CompareByName(PLZLocation plzGebiet1, PLZLocation plzGebiet2)
        {
            return plzGebiet1.PLZ.CompareTo(plzGebiet2.PLZ);
        }


        /// <summary>
        /// Exports the areas in list order, using the same object id column name as the shapefile
        /// read by Init, in EPSG 3035.
        /// </summary>
        public IFeatureSet AsFeatureSet()
        {
            var fs = new FeatureSet(FeatureType.Polygon);
            fs.DataTable.Columns.Add(new DataColumn("OBJECTID_1", typeof(long)));
            fs.DataTable.Columns.Add(new DataColumn("PLZ", typeof(string)));
            fs.Projection = DotSpatial.Projections.ProjectionInfo.FromEpsgCode(3035);

            foreach (var bezirk in this)
            {
                var newFeature = fs.AddFeature(bezirk.BezirkGeometry);
                newFeature.DataRow["OBJECTID_1"] = bezirk.ObjectId;
                newFeature.DataRow["PLZ"] = bezirk.PLZ;
            }

            return fs;
        }

    }
}
