/*
 * Checks the KOSTRA2020 depth lookups for one raster cell: the table matrix, single values,
 * surcharges, intermediate durations, refused inputs and the all-cell lookup behind the colour
 * map. The instance and the cell are held in static fields, and the other test classes use them
 * too. The assembly attribute makes all test classes run one after another.
 */
using System;
using System.Linq;
using Evdania.Libs.KOSTRA2020;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;
using Xunit;

// The program's singletons (places, settings, working directory) are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlvoRio.Tests
{
    public class KOSTRA2020Tests
    {
        /// <summary>
        /// This one instance is also used by the coordinate and model-rain tests, so none of them
        /// builds its own.
        /// </summary>
        internal static readonly KOSTRA2020 Kostra = new KOSTRA2020();
        /// <summary>
        /// The arguments are column 140, then row 109: the colour-map test expects this cell's
        /// depth to equal the entry keyed 109140. KostraKoordinate takes the row first.
        /// </summary>
        internal static readonly RasterIndexLocation Zelle = new RasterIndexLocation(140, 109);

        [Fact]
        public void MatrixGivesTheCellValuesRisingWithDurationAndReturnPeriod()
        {
            var dauern = new[] { Dauer.Create(5), Dauer.Create(60), Dauer.Create(1440) };
            // Only three durations are requested. The last argument null means no surcharge
            // parameters, which the surcharge test shows equals no surcharge.
            var tabelle = Kostra.GetNiederschlagsMatrixCustom(dauern, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, Zelle, null);

            var h5_1 = tabelle.GetNiederschlag(Dauer.Create(5), Wiederkehrzeit.Create(1));
            var h60_100 = tabelle.GetNiederschlag(Dauer.Create(60), Wiederkehrzeit.Create(100));
            Assert.True(h5_1.Hoehe > 0);
            Assert.True(tabelle.GetNiederschlag(Dauer.Create(60), Wiederkehrzeit.Create(1)).Hoehe > h5_1.Hoehe);
            Assert.True(h60_100.Hoehe > tabelle.GetNiederschlag(Dauer.Create(60), Wiederkehrzeit.Create(1)).Hoehe);
            // Spende is the depth times 166.67 divided by the duration in minutes: a 60-minute
            // depth of 30 gives 30 × 166.67 / 60 ≈ 83.3.
            Assert.Equal(h60_100.Hoehe * 166.67 / 60, h60_100.Spende, 6);
            // Ten minutes was not requested, so the table gives null for it.
            Assert.Null(tabelle.GetNiederschlag(Dauer.Create(10), Wiederkehrzeit.Create(1)));
        }

        [Fact]
        public void SurchargesRaiseTheDepthByFactorOrTolerance()
        {
            var d = Dauer.Create(15);
            var t = Wiederkehrzeit.Create(30);
            var ohne = Kostra.GetNiederschlagEinzel(d, t, Zelle, null);
            // An explicit KeinZuschlag must match passing null.
            var kein = Kostra.GetNiederschlagEinzel(d, t, Zelle, new DIN1986Params { Zuschlag = EDIN1986Zuschlag.KeinZuschlag });
            var faktor = Kostra.GetNiederschlagEinzelDIN(d, t, Zelle, new DIN1986Params { Zuschlag = EDIN1986Zuschlag.Zuschlag, Faktor = 1.2 });
            var uc = Kostra.GetNiederschlagEinzelDIN(d, t, Zelle, new DIN1986Params { Zuschlag = EDIN1986Zuschlag.ToleranzwertUC });

            Assert.Equal(ohne.Hoehe, kein.Hoehe);
            // A factor of 1.2 raises a depth of 20.0 to 24.0.
            Assert.Equal(ohne.Hoehe * 1.2, faktor.Hoehe, 2);
            // ToleranzwertUC is a percentage: a value of 15 raises 20.0 to 23.0.
            Assert.Equal(ohne.Hoehe * (1 + ohne.ToleranzwertUC / 100.0), uc.Hoehe, 2);

            // Between table durations (60 and 90 min) the surcharged depth keeps rising.
            var ucParams = new DIN1986Params { Zuschlag = EDIN1986Zuschlag.ToleranzwertUC };
            var zehn = Wiederkehrzeit.Create(10);
            var hoehen = new[] { 60, 70, 75, 90 }.Select(m => Kostra.GetNiederschlagEinzelDIN(Dauer.Create(m), zehn, Zelle, ucParams).Hoehe).ToList();
            // Each depth is paired with the next one, and every pair must rise strictly. The
            // failure message lists all four depths.
            Assert.True(hoehen.Zip(hoehen.Skip(1), (a, b) => b > a).All(x => x), string.Join(" ", hoehen));
        }

        [Fact]
        public void IntermediateDurationsLieBetweenTheTableValues()
        {
            var t = Wiederkehrzeit.Create(5);
            var h20 = Kostra.GetNiederschlagEinzel(Dauer.Create(20), t, Zelle, null).Hoehe;
            var h25 = Kostra.GetNiederschlagEinzel(Dauer.Create(25), t, Zelle, null).Hoehe;
            var h30 = Kostra.GetNiederschlagEinzel(Dauer.Create(30), t, Zelle, null).Hoehe;
            // The 25-minute depth must equal the mean of the 20- and 30-minute depths after
            // rounding to one decimal: 12.0 and 14.0 give 13.0.
            Assert.Equal((h20 + h30) / 2, h25, 1);
        }

        [Fact]
        public void CellWithoutDataOrDurationOutsideTheTablesIsRefused()
        {
            // Cell 10/10 has no data.
            Assert.Throws<ArgumentOutOfRangeException>(() => Kostra.GetNiederschlagEinzel(Dauer.Create(60), Wiederkehrzeit.Create(10), new RasterIndexLocation(10, 10), null));
            // 20,000 minutes lies beyond the durations of the tables, and this throws the same
            // exception type as the empty cell.
            Assert.Throws<ArgumentOutOfRangeException>(() => Kostra.GetNiederschlagEinzel(Dauer.Create(20000), Wiederkehrzeit.Create(10), Zelle, null));
        }

        [Fact]
        public void ColourMapLookupCoversEveryRasterCellWithThreeDigitKeys()
        {
            var alle = Kostra.GetAlleNiederschlaege(Dauer.Create(60), Wiederkehrzeit.Create(100));
            // There is one entry per raster polygon.
            Assert.Equal(Kostra.Raster.Count(), alle.Count);
            Assert.Equal(Kostra.GetNiederschlagEinzel(Dauer.Create(60), Wiederkehrzeit.Create(100), Zelle, null).Hoehe, alle["109140"].Hoehe);
            // Keys are zero-padded to three digits, so row 98, column 137 is 098137.
            Assert.Contains("098137", alle.Keys);
            var polygon = Kostra.Raster.Single(p => p.Location.ZeilenIndex == 109 && p.Location.SpaltenIndex == 140);
            // The cell's area is 25,000,000, a square of 5,000 by 5,000 units.
            Assert.Equal(25000000, polygon.Area, 0);
            Assert.Equal("109140", polygon.Location.IndexRC);
        }
    }
}
