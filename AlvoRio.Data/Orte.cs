/*
 * Keeps every place from the embedded resource "orte.dat" in one shared list. InitOrte fills it
 * through OrtLocation.Create and skips lines that yield null. GetOrte filters by name and place
 * type and returns case-insensitive exact name matches before the remaining hits, each group
 * sorted by name. AsFeatureSet exports a filtered subset as point features. Instance only creates
 * the empty list, so InitOrte has to run before searches return anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DotSpatial.Data;
using Evdania.IO;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    ///<summary>
    /// Singleton
    /// </summary>
    public class Orte: List<OrtLocation>
    {
        private static readonly object lockObject = new object();
        private static Orte orte = null;

        public static Orte Instance()
        {
            // The lock only makes concurrent first calls share one instance.
            lock (lockObject)
            {
                if (orte == null)
                    orte = new Orte();
            }
            return orte;
        }

        /// <summary>
        /// Appends without clearing, so a second call adds every place again.
        /// </summary>
        public void InitOrte()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string resname = "AlvoRio.Data.Resources.orte.dat";
            using (var stream = thisExe.GetManifestResourceStream(resname))
            {
                var textReader = new CSVReader(stream);
                textReader.Separator = CSVReader.SeparatorType.SEMICOLON;
                string ortLine = null;
                while ((ortLine = textReader.ReadLine()) != null)
                {
                    var ort = OrtLocation.Create(ortLine);
                    if (ort != null)
                        this.Add(ort);
                }
            }
        }

        public int CompareByName(OrtLocation ort1, OrtLocation ort2)
        {
            // Uses culture-sensitive string comparison of Name.
            return ort1.Name.CompareTo(ort2.Name);
        }

        public List<OrtLocation> GetOrte(string pattern, bool suchenInOrtslagen)
        {
            // pattern is matched case-insensitively as literal text anywhere in the name.
            var selection = this.Where(ort => ort.OrtsnameMatchExpression(pattern) && ort.OrtMatchesTypeExpression(suchenInOrtslagen)).ToList();

            var exactMatches  = new List<OrtLocation>(50);
            var restMatches = new List<OrtLocation>(500);

            foreach (OrtLocation ort in selection)
            {
                // Example: the pattern "berg" puts a place named "Berg" into exactMatches and
                // "Bergheim" into restMatches.
                if (ort.Name.ToLower() == pattern.ToLower())
                {
                    exactMatches.Add(ort);
                }
                else
                {
                    restMatches.Add(ort);
                }
            }
            restMatches.Sort(CompareByName);
            exactMatches.Sort(CompareByName);

            exactMatches.AddRange(restMatches);
            return exactMatches;

        }

        public FeatureSet AsFeatureSet(Func<OrtLocation, bool> pred)
        {
            var fs = new FeatureSet();
            fs.DataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            fs.DataTable.Columns.Add(new DataColumn("Einwohner", typeof(int)));
            // EPSG 3035 is ETRS89 LAEA Europe, matching the LAEA coordinates the points are built
            // from.
            fs.Projection = DotSpatial.Projections.ProjectionInfo.FromEpsgCode(3035);

            var selection = this.Where(pred);
            foreach (OrtLocation ort in selection)
            {
                var newFeature = fs.AddFeature(ort.Geometry);
                newFeature.DataRow["Name"] = ort.Name;
                newFeature.DataRow["Einwohner"] = ort.Einwohner;
            }
            return fs;
        }

    }
}
