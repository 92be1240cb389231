using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Point = System.Windows.Point;
using AlvoRio.Data;
using DotSpatial.Projections;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020;
using NetTopologySuite.Geometries;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Umrechnung von Koordinaten zwischen zwei Projektionen
    /// </summary>
    public static class KoordinatenConverter
    {
        public static void ConvertWithDotSpatial(ProjectionInfo von, ProjectionInfo nach, double x, double y, out double xNeu, out double yNeu)
        {
            var xy = new[] { x, y };
            Reproject.ReprojectPoints(xy, new[] { 0.0 }, von, nach, 0, 1);
            xNeu = xy[0];
            yNeu = xy[1];
        }
    }

    /// <summary>
    /// Die aktuelle Position: ein Punkt in ETRS89 / LAEA (EPSG:3035) und das Rasterfeld, in dem er liegt,
    /// umgerechnet nach Gauß-Krüger (Zone nach der Länge), geographisch (WGS84), UTM (ETRS89, Rechtswert mit
    /// vorangestellter Zone) sowie Zeile/Spalte und INDEX_RC. Ein Punkt außerhalb des Rasters wird abgelehnt.
    /// </summary>
    public class KostraKoordinate : INotifyPropertyChanged
    {
        public static readonly ProjectionInfo ProjectionLAEA = ProjectionInfo.FromEpsgCode(3035);
        public static readonly ProjectionInfo _projectionLatLon = ProjectionInfo.FromEpsgCode(4326);

        private readonly IKostraRaster _raster;
        private Coordinate _laea;

        public KostraKoordinate(int zeile, int spalte, IKostraRaster raster)
        {
            _raster = raster;
            _laea = Mittelpunkt(zeile, spalte);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ist es gesetzt, lösen ungültige Koordinaten eine Ausnahme aus; sonst werden sie nur protokolliert.
        /// </summary>
        public bool EnableExceptionRethrow { get; set; }

        public int Zeile => (int)Math.Floor((KOSTRA2020.RasterUrsprungHochwert - _laea.Y) / KOSTRA2020.Zellgroesse) + 1;

        public int Spalte => (int)Math.Floor((_laea.X - KOSTRA2020.RasterUrsprungRechtswert) / KOSTRA2020.Zellgroesse) + 1;

        public Coordinate LAEAKoordinate
        {
            get => _laea.Copy();
            set => Setze(() => value);
        }

        public double LAEARechtswert => _laea.X;

        public double LAEAHochwert => _laea.Y;

        public double GKRechtswert => Nach(GetGKKProjection(GetGKKZone(GeoRechtswert))).X;

        public double GKHochwert => Nach(GetGKKProjection(GetGKKZone(GeoRechtswert))).Y;

        /// <summary>
        /// Geographische Länge
        /// </summary>
        public double GeoRechtswert => Nach(_projectionLatLon).X;

        /// <summary>
        /// Geographische Breite
        /// </summary>
        public double GeoHochwert => Nach(_projectionLatLon).Y;

        public double UTMRechtswert => GetUTMZone(GeoRechtswert) * 1000000 + Nach(ProjectionInfo.FromEpsgCode(25800 + GetUTMZone(GeoRechtswert))).X;

        public double UTMHochwert => Nach(ProjectionInfo.FromEpsgCode(25800 + GetUTMZone(GeoRechtswert))).Y;

        /// <summary>
        /// Gauß-Krüger: der Rechtswert beginnt mit der Kennziffer der Zone.
        /// </summary>
        public Point GKKKoordinate
        {
            set => Setze(() => Von(GetGKKProjection((int)(value.X / 1000000)), value.X, value.Y));
        }

        /// <summary>
        /// X ist die Länge, Y die Breite.
        /// </summary>
        public Point GeoKoordinate
        {
            set => Setze(() => Von(_projectionLatLon, value.X, value.Y));
        }

        /// <summary>
        /// Der Rechtswert beginnt mit der Zone, z. B. 32 für 32 U.
        /// </summary>
        public Point UTMKoordinate
        {
            set
            {
                var zone = (int)(value.X / 1000000);
                Setze(() => Von(ProjectionInfo.FromEpsgCode(25800 + zone), value.X - zone * 1000000, value.Y));
            }
        }

        /// <summary>
        /// X ist die Zeile, Y die Spalte.
        /// </summary>
        public Point ZeileSpalteKoordinate
        {
            set => Setze(() => Mittelpunkt((int)value.X, (int)value.Y));
        }

        /// <summary>
        /// Zeile und Spalte je dreistellig, z. B. "109140"
        /// </summary>
        public string INDEX_RCKoordinate
        {
            get => $"{Zeile:000}{Spalte:000}";
            set => Setze(() =>
            {
                var index = value.Trim();
                if (index.Length != 6)
                    throw new FormatException($"INDEX_RC {value} muss sechs Ziffern haben.");
                return Mittelpunkt(int.Parse(index.Substring(0, 3), CultureInfo.InvariantCulture), int.Parse(index.Substring(3), CultureInfo.InvariantCulture));
            });
        }

        public static int GetGKKZone(double laenge) => Math.Max(2, Math.Min(5, (int)Math.Round(laenge / 3.0)));

        public static ProjectionInfo GetGKKProjection(int zone) => ProjectionInfo.FromEpsgCode(31464 + zone);

        private static int GetUTMZone(double laenge) => (int)Math.Floor((laenge + 180) / 6) + 1;

        private static Coordinate Mittelpunkt(int zeile, int spalte) => new Coordinate(
            KOSTRA2020.RasterUrsprungRechtswert + (spalte - 0.5) * KOSTRA2020.Zellgroesse,
            KOSTRA2020.RasterUrsprungHochwert - (zeile - 0.5) * KOSTRA2020.Zellgroesse);

        private Coordinate Nach(ProjectionInfo projection)
        {
            KoordinatenConverter.ConvertWithDotSpatial(ProjectionLAEA, projection, _laea.X, _laea.Y, out var x, out var y);
            return new Coordinate(x, y);
        }

        private static Coordinate Von(ProjectionInfo projection, double x, double y)
        {
            KoordinatenConverter.ConvertWithDotSpatial(projection, ProjectionLAEA, x, y, out var xLaea, out var yLaea);
            return new Coordinate(xLaea, yLaea);
        }

        /// <summary>
        /// Übernimmt den neuen Punkt, wenn er in einem Rasterfeld liegt.
        /// </summary>
        private void Setze(Func<Coordinate> neu)
        {
            try
            {
                var laea = neu();
                var alt = _laea;
                _laea = laea;
                if (!_raster.IsValidRasterfeldCoord(INDEX_RCKoordinate))
                {
                    _laea = alt;
                    throw new ArgumentOutOfRangeException(nameof(LAEAKoordinate), $"Die Koordinate {laea.X:0}, {laea.Y:0} liegt außerhalb des KOSTRA-Rasters.");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(ex.Message);
                if (EnableExceptionRethrow)
                    throw;
                return;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
