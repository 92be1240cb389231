/*
 * Wraps one raster cell polygon with its row, column and colour. From that polygon it derives
 * keys, a centroid, an optionally enlarged envelope and distances.
 */
using System.Windows;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    public class RasterZelle
    {
        public static int CellHeight = 5000;
        public static int CellWidth = 5000;

        public Polygon Polygon { get; private set; }

        public RasterZelle(Polygon polygon)
        {
            Polygon = polygon;
        }

        public int Zeile { get; set; }
        public int Spalte { get; set; }
        public System.Windows.Media.Color Farbe { get; set; }

        /// <summary>
        /// Pads row and column to three digits like INDEX_RC, e.g. row 12, column 7 gives "012007".
        /// </summary>
        public static string GetKey(int Zeile, int Spalte) => $"{Zeile:D3}{Spalte:D3}";
        /// <summary>
        /// Same format as the INDEX_RC part of DisplayText.
        /// </summary>
        public string Key => GetKey(Zeile, Spalte);

        public string DisplayText => $"Zeile {Zeile:000}, Spalte {Spalte:000} (INDEX_RC {Zeile:000}{Spalte:000})";

        /// <summary>
        /// Recomputed from the polygon's centroid on every access.
        /// </summary>
        public Coordinate BerechneterMittelpunktLAEA => new Coordinate(Polygon.Centroid.X, Polygon.Centroid.Y);

        /// <summary>
        /// border scales by the cell's own size: for a 5000 by 5000 envelope, border 1 widens each
        /// side by 5000, giving 15000 by 15000.
        /// </summary>
        public Envelope GetEnvelope(int border = 0)
        {
            var env = Polygon.EnvelopeInternal;
            var width = env.Width;
            var height = env.Height;
            var min = new Coordinate(env.MinX - border * width, env.MinY - border * height);
            var max = new Coordinate(env.MaxX + border * width, env.MaxY + border * height);
            return new Envelope(min, max);
        }

        public double GetDistanceFromLAEAMittelpunkt(Coordinate p)
        {
            // Plain Euclidean distance in the coordinate units of the polygon.
            var diffVec = new Vector(BerechneterMittelpunktLAEA.X - p.X, BerechneterMittelpunktLAEA.Y - p.Y);
            return diffVec.Length;
        }

        public Coordinate GetLAEAVonKartenPunkt(Coordinate p)
        {
            throw new System.Exception();
        }
    }
}
