using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using AlvoRio.Data;
using Evdania.Gis.WebMaps;
using Evdania.Kostra.AlvoRio;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020.Core;
using NetTopologySuite.Geometries;
using WmsServer;
using Xunit;
using Point = System.Windows.Point;

namespace AlvoRio.Tests
{
    public class CoordinateAndMapTests
    {
        /// <summary>
        /// The raster as KostraKoordinate asks it: which cell keys exist.
        /// </summary>
        private class Raster : IKostraRaster
        {
            /// <summary>
            /// Only the keys listed here count as cells. GetRasterfeld throws, so any test that
            /// made KostraKoordinate read cell data would fail with NotSupportedException.
            /// </summary>
            public HashSet<string> Keys = new HashSet<string>();
            public RasterZelle GetRasterfeld(string key) => throw new NotSupportedException();
            public bool IsValidRasterfeldCoord(string key) => Keys.Contains(key);
        }

        [Fact]
        public void CoordinatesConvertToLaeaAndTheCellAndBack()
        {
            // 165147 is the cell the first assertions expect for the geographic point; 109140 is
            // row 109, column 140, the constructor's cell.
            var raster = new Raster { Keys = { "165147", "109140" } };
            // With rethrow on, a refused conversion throws; the next test shows that without it
            // the setter keeps the old value silently, which would hide a failed step here.
            var k = new KostraKoordinate(109, 140, raster) { EnableExceptionRethrow = true };

            // X is the east value: the last assertion reads 11.5 back from GeoRechtswert. The LAEA
            // values are compared after rounding to whole units.
            k.GeoKoordinate = new Point(11.5, 48.1);
            Assert.Equal(4432769.2, k.LAEARechtswert, 0);
            Assert.Equal(2777405.5, k.LAEAHochwert, 0);
            // The key is three digits of row then three of column, so 165147 is row 165, column
            // 147.
            Assert.Equal("165147", k.INDEX_RCKoordinate);
            // Only the leading digits are checked, taken as whole millions of each east value: 4
            // for GK and 32 for UTM.
            Assert.Equal(4, (int)(k.GKRechtswert / 1000000));
            Assert.Equal(32, (int)(k.UTMRechtswert / 1000000));

            // Both points are saved before moving to another cell, so setting each one later must
            // bring back the first LAEA position.
            var gk = new Point(k.GKRechtswert, k.GKHochwert);
            var utm = new Point(k.UTMRechtswert, k.UTMHochwert);
            k.INDEX_RCKoordinate = "109140";
            Assert.Equal(109, k.Zeile);
            Assert.Equal(140, k.Spalte);
            // Each system is set after the cell has been moved away, so every conversion starts
            // from a different position than the one it must reach.
            k.GKKKoordinate = gk;
            Assert.Equal(4432769.2, k.LAEARechtswert, 0);
            k.ZeileSpalteKoordinate = new Point(109, 140);
            k.UTMKoordinate = utm;
            Assert.Equal(2777405.5, k.LAEAHochwert, 0);
            Assert.Equal(11.5, k.GeoRechtswert, 6);
        }

        /// <summary>
        /// The raster holds only 109140, so every other cell is outside it.
        /// </summary>
        [Fact]
        public void CoordinateOutsideTheRasterIsRefusedAndTheOldOneKept()
        {
            var k = new KostraKoordinate(109, 140, new Raster { Keys = { "109140" } });
            // Cell 10/10 is not in the raster; with rethrow off the setter refuses quietly and the
            // key stays 109140.
            k.ZeileSpalteKoordinate = new Point(10, 10);
            Assert.Equal("109140", k.INDEX_RCKoordinate);
            k.EnableExceptionRethrow = true;
            // This point lies in cell 165147, which this raster lacks.
            Assert.Throws<ArgumentOutOfRangeException>(() => k.GeoKoordinate = new Point(11.5, 48.1));
            // A four-character key is malformed rather than merely absent, and it gives a
            // different exception type.
            Assert.Throws<FormatException>(() => k.INDEX_RCKoordinate = "1091");
            // Neither failed setter changed the row.
            Assert.Equal(109, k.Zeile);
        }

        [Fact]
        public void PlaceSearchTakesTypedTextLiterally()
        {
            // Orte is one shared instance, filled only if empty, so it is loaded once whichever
            // test runs first.
            var orte = Orte.Instance();
            if (orte.Count == 0)
                orte.InitOrte();
            // Read as a regular expression, the open parenthesis would be a broken pattern; the
            // test expects no hit and no exception.
            Assert.Empty(orte.GetOrte("Erfurt (", true));
            Assert.Single(orte.GetOrte("bei Coburg", false));
        }

        [Fact]
        public void ColourClassesOfTheShippedStyleCoverEveryCellValue()
        {
            // The styles are found in the program folder from any working directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            var dauer = Dauer.Create(60);
            var wkz = Wiederkehrzeit.Create(100);
            var klassen = KOSTRAFarben.GetIntervalle(dauer, wkz);

            Assert.Equal(5, klassen.Count);
            Assert.Equal(Color.FromArgb(255, 37, 52, 148), klassen.Last().Farbe);
            // Every cell's value must fall into exactly one class. Classes are open below and
            // closed above, so a value equal to a boundary belongs to the lower class: with
            // classes 20–30 and 30–40, the value 30 counts as 20–30.
            foreach (var n in KOSTRA2020Tests.Kostra.GetAlleNiederschlaege(dauer, wkz).Values)
                Assert.Single(klassen, k => n.Hoehe > k.UntereIntervallgrenze && n.Hoehe <= k.ObereIntervallgrenze);
        }

        [Fact]
        public void BaseMapIsFetchedFromTheWmsServiceInTheRequestedSize()
        {
            using (var wms = new WmsStandIn())
            {
                // Start picks a free port on each run, so the shared setting is written anew
                // before fetching.
                Settings.Default.WmsAdresse = wms.Start();
                BaseMapPlugin.ResetProxy();
                var bild = GdalHelper.FetchWMS(EOnlinedienst.TopPlusOpen, new Envelope(4380000, 4415000, 3040000, 3115000), new Size(350, 750));
                Assert.Equal(new Size(350, 750), bild.Size);
            }
        }
    }
}
