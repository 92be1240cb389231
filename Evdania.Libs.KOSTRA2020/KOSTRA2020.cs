/*
 * Loads the gridded KOSTRA rainfall table once, in the constructor, from an embedded CSV resource
 * and answers rainfall queries for grid cells from it. Each cell maps its row and column to a list
 * of table durations sorted by minutes, each holding one height per return period plus a UC value;
 * Raster turns the same cell keys into 5-km square polygons. Every query method goes through
 * Berechne, which locates the neighbouring table durations and return periods with Stuetzstellen,
 * interpolates between them and, when parameters are given, applies the DIN 1986-100 surcharge.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using NetTopologySuite.Geometries;

namespace Evdania.Libs.KOSTRA2020
{
    /// <summary>
    /// Ein 5-km-Rasterfeld als Polygon in ETRS89 / LAEA Europe (EPSG:3035).
    /// </summary>
    public class RasterPolygon : Polygon
    {
        /// <summary>
        /// The shell becomes the square's outline; Location keeps the row and column the square was
        /// built from, so a geometry found on the map leads back to its table cell.
        /// </summary>
        public RasterPolygon(LinearRing shell, KOSTRALocationProvider location) : base(shell)
        {
            Location = location;
        }

        public KOSTRALocationProvider Location { get; }
    }

    /// <summary>
    /// Die KOSTRA-DWD-2020-Werte des Rasters. Die Werte liegen als Tabelle
    /// (Zeile;Spalte;Dauer [min];hN für die Wiederkehrzeiten in Jahren;UC [%]) in der Bibliothek.
    /// </summary>
    public class KOSTRA2020
    {
        /// <summary>
        /// LAEA-Rechtswert des linken Randes der Spalte 1 und Hochwert des oberen Randes der Zeile 1;
        /// die Zeilen zählen von Norden nach Süden.
        /// </summary>
        public const double RasterUrsprungRechtswert = 3700000;
        public const double RasterUrsprungHochwert = 3600000;
        public const double Zellgroesse = 5000;

        private const string DatenResource = "Evdania.Libs.KOSTRA2020.Data.kostra2020_raster.csv";

        public static bool IsDemo { get; set; }

        private readonly Wiederkehrzeit[] _wiederkehrzeiten;
        /// <summary>
        /// The SortedList is keyed by duration in minutes, so its Keys and Values share ascending
        /// duration order and Berechne can reach neighbouring durations by index. Each hN array
        /// holds one height per entry of _wiederkehrzeiten, in header order.
        /// </summary>
        private readonly Dictionary<(int zeile, int spalte), SortedList<int, (double[] hN, int uc)>> _werte =
            new Dictionary<(int, int), SortedList<int, (double[], int)>>();

        public KOSTRA2020()
        {
            using (var reader = new StreamReader(typeof(KOSTRA2020).Assembly.GetManifestResourceStream(DatenResource)))
            {
                // Kopfzeile: Zeile;Spalte;Dauer;T1;T2;...;UC
                var kopf = reader.ReadLine().Split(';');
                // Skipping the three key columns and dropping the last one keeps only the
                // return-period columns between Dauer and UC; a header name such as T100 becomes
                // 100 years once the leading T is trimmed.
                _wiederkehrzeiten = kopf.Skip(3).Take(kopf.Length - 4)
                    .Select(t => Wiederkehrzeit.Create(double.Parse(t.TrimStart('T'), CultureInfo.InvariantCulture))).ToArray();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var f = line.Split(';');
                    var key = (int.Parse(f[0]), int.Parse(f[1]));
                    // A cell has one CSV line per duration, so its list is created at the cell's
                    // first line and filled by the following ones.
                    if (!_werte.TryGetValue(key, out var zelle))
                        _werte[key] = zelle = new SortedList<int, (double[], int)>();
                    var hN = f.Skip(3).Take(_wiederkehrzeiten.Length).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    // Keyed by the Dauer column, so a repeated duration for the same cell replaces
                    // the earlier line; UC is read from the last field of the line.
                    zelle[int.Parse(f[2])] = (hN, int.Parse(f[f.Length - 1]));
                }
            }

            // Built only after the whole file is read, giving one polygon per distinct cell rather
            // than one per line.
            Raster = _werte.Keys.Select(k => CreateRasterPolygon(k.zeile, k.spalte)).ToList();
        }

        /// <summary>
        /// Alle Rasterfelder, für die Werte vorliegen
        /// </summary>
        public IEnumerable<RasterPolygon> Raster { get; }

        private static RasterPolygon CreateRasterPolygon(int zeile, int spalte)
        {
            // Row 1, column 1 starts at the origin; row 109, column 140 gives minX = 3700000 + 139
            // × 5000 = 4395000 and maxY = 3600000 − 108 × 5000 = 3060000, so the square spans x
            // 4395000 to 4400000 and y 3055000 to 3060000.
            var minX = RasterUrsprungRechtswert + (spalte - 1) * Zellgroesse;
            var maxY = RasterUrsprungHochwert - (zeile - 1) * Zellgroesse;
            var shell = new LinearRing(new[]
            {
                new Coordinate(minX, maxY), new Coordinate(minX + Zellgroesse, maxY), new Coordinate(minX + Zellgroesse, maxY - Zellgroesse),
                new Coordinate(minX, maxY - Zellgroesse), new Coordinate(minX, maxY)
            });
            return new RasterPolygon(shell, new RasterIndexLocation(spalte, zeile));
        }

        /// <summary>
        /// Die Niederschläge aller Rasterfelder, Schlüssel Zeile und Spalte je dreistellig (z. B. "109140").
        /// </summary>
        public Dictionary<string, Niederschlag> GetAlleNiederschlaege(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            // Keys use the same three-digit row and column format as
            // KOSTRALocationProvider.IndexRC; null DIN parameters give heights without surcharge.
            // One duration or return period outside the table makes the whole call throw.
            return _werte.Keys.ToDictionary(k => $"{k.zeile:000}{k.spalte:000}", k => Berechne(k, dauer, wiederkehrzeit, null));
        }

        public Niederschlag GetNiederschlagEinzel(Dauer dauer, Wiederkehrzeit wiederkehrzeit, KOSTRALocationProvider location, DIN1986Params din1986Params)
        {
            return Berechne((location.ZeilenIndex, location.SpaltenIndex), dauer, wiederkehrzeit, din1986Params);
        }

        /// <summary>
        /// Der Niederschlag für die Bemessung nach DIN 1986-100, mit dem Zuschlag der Parameter.
        /// </summary>
        public Niederschlag GetNiederschlagEinzelDIN(Dauer dauer, Wiederkehrzeit wiederkehrzeit, KOSTRALocationProvider location, DIN1986Params din1986Params)
        {
            // Delegates unchanged, so the result equals GetNiederschlagEinzel's; any surcharge
            // comes from din1986Params alone.
            return GetNiederschlagEinzel(dauer, wiederkehrzeit, location, din1986Params);
        }

        public KOSTRATabelle GetNiederschlagsMatrixCustom(IEnumerable<Dauer> dauerstufen, IEnumerable<Wiederkehrzeit> wiederkehrzeiten, KOSTRALocationProvider location, DIN1986Params din1986Params)
        {
            var tabelle = new KOSTRATabelle(dauerstufen);
            // Loops over the durations as the new table exposes them rather than over the
            // argument, querying each against every requested return period.
            foreach (var dauer in tabelle.Dauerstufen)
                foreach (var wiederkehrzeit in wiederkehrzeiten)
                    tabelle.Add(dauer, wiederkehrzeit, GetNiederschlagEinzel(dauer, wiederkehrzeit, location, din1986Params));
            return tabelle;
        }

        /// <summary>
        /// Zwischen den Dauerstufen wird linear in D, zwischen den Wiederkehrzeiten linear in ln(T) interpoliert.
        /// </summary>
        private Niederschlag Berechne((int zeile, int spalte) key, Dauer dauer, Wiederkehrzeit wiederkehrzeit, DIN1986Params din1986Params)
        {
            // Unknown cells throw here; out-of-range durations or return periods throw the same
            // exception type from Stuetzstellen below.
            if (!_werte.TryGetValue(key, out var zelle))
                throw new ArgumentOutOfRangeException(nameof(key), $"Für das Rasterfeld Zeile {key.zeile}, Spalte {key.spalte} liegen keine KOSTRA-Werte vor.");

            var dauern = zelle.Keys;
            var (d0, d1, anteilD) = Stuetzstellen(dauern.Select(d => (double)d).ToList(), dauer.DauerMinuten, "Dauerstufe " + dauer);
            var jahre = _wiederkehrzeiten.Select(w => Math.Log(w.Jahre)).ToList();
            // Interpolating in ln(T) means T = 4 between 3 and 5 gets the share (ln 4 − ln 3) /
            // (ln 5 − ln 3) ≈ 0.563, not 0.5.
            var (t0, t1, anteilT) = Stuetzstellen(jahre, Math.Log(wiederkehrzeit.Jahre), "Wiederkehrzeit " + wiederkehrzeit);

            // Der Zuschlag gilt an den Dauerstufen der Tabelle; dazwischen wird der bezuschlagte Wert interpoliert.
            double HoeheBei(int d)
            {
                // d is an index into the sorted durations, not minutes; the height at that table
                // duration is first interpolated between return-period columns t0 and t1.
                var h = zelle.Values[d].hN[t0] + (zelle.Values[d].hN[t1] - zelle.Values[d].hN[t0]) * anteilT;
                // Applying the surcharge per table row lets UC mode use that row's own UC before
                // the duration interpolation.
                return din1986Params == null ? h : din1986Params.Anwenden(h, zelle.Values[d].uc);
            }
            // Example: 25 min between 20 min (11 mm) and 30 min (13 mm) gives anteilD 0.5 and a
            // height of 12 mm.
            var hoehe = HoeheBei(d0) + (HoeheBei(d1) - HoeheBei(d0)) * anteilD;
            // UC is not interpolated: the nearer table duration supplies it, and at exactly
            // halfway the longer one does, so 25 min takes the 30-min row's UC.
            var uc = anteilD < 0.5 ? zelle.Values[d0].uc : zelle.Values[d1].uc;
            // Rounding happens before Niederschlag derives the rain rate, so the rate comes from
            // the rounded height.
            return new Niederschlag(dauer, Math.Round(hoehe, 2), uc);
        }

        private static (int, int, double) Stuetzstellen(IList<double> werte, double wert, string name)
        {
            // The 1e-9 slack absorbs rounding in the logarithms, so a value equal to a table end
            // is accepted; anything further outside throws.
            if (wert < werte[0] - 1e-9 || wert > werte[werte.Count - 1] + 1e-9)
                throw new ArgumentOutOfRangeException(nameof(wert), $"{name} liegt außerhalb der KOSTRA-Tabellen.");
            var i = 0;
            // Stops at the first segment whose upper end is at or above the value; capping i at
            // Count − 2 keeps i + 1 a valid index. For durations [5, 10, 15] and 10, i stays 0 and
            // the share is 1.
            while (i < werte.Count - 2 && wert > werte[i + 1])
                i++;
            // A one-entry table gives share 0 and the same index twice below; clamping to [0, 1]
            // keeps values inside the slack from extrapolating.
            var anteil = werte.Count == 1 ? 0 : Math.Max(0, Math.Min(1, (wert - werte[i]) / (werte[i + 1] - werte[i])));
            return (i, Math.Min(i + 1, werte.Count - 1), anteil);
        }
    }
}
