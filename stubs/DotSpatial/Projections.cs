// Stand-in for DotSpatial.Projections (not served here): projections by EPSG code and point reprojection,
// handed on to ProjNET. It knows the systems the program uses: WGS84 (4326), ETRS89 / LAEA Europe (3035),
// ETRS89 / UTM zones 32N and 33N (25832, 25833) and DHDN / Gauss-Krüger zones 2 to 5 (31466 to 31469).
using System;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    /// <summary>
    /// Builds ProjNET coordinate systems from WKT for a fixed set of EPSG codes and throws
    /// ArgumentException for any other code, whereas DotSpatial knows far more codes.
    /// </summary>
    public class ProjectionInfo
    {
        private const string Wgs84 = "GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        private const string Etrs89 = "GEOGCS[\"ETRS89\",DATUM[\"European_Terrestrial_Reference_System_1989\",SPHEROID[\"GRS 1980\",6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
        private const string Dhdn = "GEOGCS[\"DHDN\",DATUM[\"Deutsches_Hauptdreiecksnetz\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128],TOWGS84[598.1,73.7,418.2,0.202,0.045,-2.455,6.7]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";

        private ProjectionInfo(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem = coordinateSystem;
        }

        internal CoordinateSystem CoordinateSystem { get; }

        public static ProjectionInfo FromEpsgCode(int epsgCode)
        {
            string wkt;
            if (epsgCode == 4326)
                wkt = Wgs84;
            else if (epsgCode == 3035)
                wkt = Projected("ETRS89 / LAEA Europe", Etrs89, "Lambert_Azimuthal_Equal_Area", 52, 10, 1, 4321000, 3210000);
            else if (epsgCode == 25832 || epsgCode == 25833)
                wkt = Projected($"ETRS89 / UTM zone {epsgCode - 25800}N", Etrs89, "Transverse_Mercator", 0, (epsgCode - 25800) * 6 - 183, 0.9996, 500000, 0);
            else if (epsgCode >= 31466 && epsgCode <= 31469)
                wkt = Projected($"DHDN / 3-degree Gauss-Kruger zone {epsgCode - 31464}", Dhdn, "Transverse_Mercator", 0, (epsgCode - 31464) * 3, 1, (epsgCode - 31464) * 1000000 + 500000, 0);
            else
                throw new ArgumentException($"EPSG:{epsgCode} wird nicht unterstützt.", nameof(epsgCode));
            return new ProjectionInfo((CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(wkt));
        }

        private static string Projected(string name, string geogcs, string projection, double lat0, double lon0, double k, double falseEasting, double falseNorthing)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"{0}\",{1},PROJECTION[\"{2}\"],PARAMETER[\"latitude_of_origin\",{3}],PARAMETER[\"central_meridian\",{4}],PARAMETER[\"scale_factor\",{5}],PARAMETER[\"false_easting\",{6}],PARAMETER[\"false_northing\",{7}],UNIT[\"metre\",1]]",
                name, geogcs, projection, lat0, lon0, k, falseEasting, falseNorthing);
        }
    }

    public static class Reproject
    {
        /// <summary>
        /// Reprojects count points of the interleaved x/y array in place, starting at point startIndex.
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            // The z array is ignored here, whereas DotSpatial also transforms z values when they
            // are given.
            var transformation = new CoordinateTransformationFactory().CreateFromCoordinateSystems(source.CoordinateSystem, dest.CoordinateSystem).MathTransform;
            for (var i = startIndex; i < startIndex + numPoints; i++)
            {
                var (x, y) = transformation.Transform(xy[2 * i], xy[2 * i + 1]);
                xy[2 * i] = x;
                xy[2 * i + 1] = y;
            }
        }
    }
}
