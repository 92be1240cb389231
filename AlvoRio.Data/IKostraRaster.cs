/*
 * Declares raster cell lookup by key, a location for a freely chosen LAEA point, and small enum
 * helpers for conversion and group labels.
 */
using Evdania.Kostra.Common;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    public interface IKostraRaster
    {
        RasterZelle GetRasterfeld(string key);

        bool IsValidRasterfeldCoord(string key);
    }

    /// <summary>
    /// Ein frei gewählter Punkt (LAEA-Koordinate) ohne Ortsnamen
    /// </summary>
    public class CoordinateLocation : Location
    {
        public CoordinateLocation(Coordinate laeaCoordinate)
        {
            LAEACoordinate = laeaCoordinate;
        }

        /// <summary>
        /// The "0" format rounds to whole metres, e.g. X 4321234.6 becomes "R 4321235".
        /// </summary>
        public override string Text1 => $"R {LAEACoordinate.X:0} H {LAEACoordinate.Y:0}";
        public override string Text2 => "--";
        public override string Text3 => string.Empty;
        public override string Text4 => string.Empty;
        public override string BerichtsName => string.Empty;
    }

    public static class EnumConversion
    {
        /// <summary>
        /// Enum.ToObject does not check that the value is declared, so an undeclared number, e.g.
        /// 99, comes back as an enum value outside the members.
        /// </summary>
        public static T GetEnumeration<T>(int value) => (T)System.Enum.ToObject(typeof(T), value);

        public static string GetGruppenBeschreibung(Gruppe gruppe, bool mitEinheit)
        {
            switch (gruppe)
            {
                case Gruppe.Hoehe:
                    return mitEinheit ? "hN [mm]" : "hN";
                case Gruppe.Spende:
                    return mitEinheit ? "rN [l/(s·ha)]" : "rN";
                // Any other group gets this placeholder, whatever mitEinheit says.
                default:
                    return "Beschreibung";
            }
        }
    }
}
