/*
 * Checks model rains built from the shared cell's depths: where each type puts the peak, and that
 * the intervals always sum to the duration's depth. It also checks the DAT export of such a
 * series, the SRI classification of a measured depth with its arrow picture, and the names of
 * batch export files. Every depth comes from the KOSTRA instance and cell held by KOSTRA2020Tests,
 * with no surcharge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using AlvoRio.Calculation;
using AlvoRio.Data;
using Evdania.ImportExport.Adapters;
using Evdania.ImportExport.MD;
using Evdania.Kostra.AlvoRio;
using Evdania.Kostra.AlvoRio.ViewModels;
using Evdania.Libs.KOSTRA2020.Core;
using Xunit;

namespace AlvoRio.Tests
{
    public class ModelRainSriExportTests
    {
        /// <summary>
        /// This is the cell depth for a duration in minutes and a return period in years, with no
        /// surcharge.
        /// </summary>
        private static Niederschlag N(int dauer, double jahre) =>
            KOSTRA2020Tests.Kostra.GetNiederschlagEinzel(Dauer.Create(dauer), Wiederkehrzeit.Create(jahre), KOSTRA2020Tests.Zelle, null);

        /// <summary>
        /// The cumulative depths of every interval end, as the calculator asks for them.
        /// </summary>
        private static Regenstatistik Euler(int dauer, int breite) =>
            new Regenstatistik(Enumerable.Range(1, dauer / breite).Select(i => N(i * breite, 10)).ToList(), Dauer.Create(dauer), breite);

        [Fact]
        public void EveryModelRainTypeSplitsTheCellDepthOfTheDuration()
        {
            var h = N(120, 10).Hoehe;
            // For 120 minutes in 5-minute steps, the series is built from the 10-year depths at 5,
            // 10, … 120 minutes. The 24 intervals hold the increments, so they sum to the
            // 120-minute depth.
            var euler1 = Euler(120, 5);
            Assert.Equal(24, euler1.NiederschlagPerIntervall.Length);
            Assert.Equal(h, euler1.NiederschlagPerIntervall.Sum(), 6);
            // Without reversal the largest interval comes first.
            Assert.Equal(euler1.NiederschlagPerIntervall.Max(), euler1.NiederschlagPerIntervall[0]);

            var euler2 = Euler(120, 5);
            euler2.UmkehrungEuler2();
            Assert.Equal(h, euler2.NiederschlagPerIntervall.Sum(), 6);
            // UmkehrungEuler2 moves that largest value to index 7, the interval from 35 to 40
            // minutes, and keeps the sum.
            Assert.Equal(euler1.NiederschlagPerIntervall.Max(), euler2.NiederschlagPerIntervall[7]);

            var sonderform = Euler(120, 5);
            sonderform.UmkehrungSonderform(4);
            // UmkehrungSonderform(4) puts the peak at index 3, the fourth interval.
            Assert.Equal(euler1.NiederschlagPerIntervall.Max(), sonderform.NiederschlagPerIntervall[3]);

            // The DVWK type is built from the 120-minute depth alone.
            var dvwk = new RegenstatistikDVWK(N(120, 10), Dauer.Create(120), 5);
            Assert.Equal(h, dvwk.NiederschlagPerIntervall.Sum(), 4);
            // Index 8 holds half the depth spread over four intervals: a depth of 40 gives 40 ×
            // 0.5 / 4 = 5.
            Assert.Equal(h * 0.5 / 4, dvwk.NiederschlagPerIntervall[8], 4);
        }

        [Fact]
        public void DvwkKeepsTheWholeDepthForShortDurations()
        {
            foreach (var dauer in new[] { 5, 10, 15 })
            {
                // These durations give only one to three 5-minute intervals. The whole 2-year
                // depth must still be kept, with no infinite value.
                var dvwk = new RegenstatistikDVWK(N(dauer, 2), Dauer.Create(dauer), 5);
                Assert.Equal(N(dauer, 2).Hoehe, dvwk.NiederschlagPerIntervall.Sum(), 4);
                Assert.All(dvwk.NiederschlagPerIntervall, v => Assert.False(double.IsInfinity(v)));
            }
        }

        [Fact]
        public void DatFileHoldsTheSeriesFromTheStartTime()
        {
            var beginn = new DateTime(2024, 6, 1, 10, 0, 0);
            // The 60-minute series has twelve 5-minute values.
            var reihe = Euler(60, 5).NiederschlagPerIntervall;
            var datei = Path.GetTempFileName();
            new ExportRegenMdCore(
                new RegenschreiberAdapter { Kommentar = "ALVORIO 2020 Rasterfeld\r\nDauer: 1 h", Name = "ALVORIO 2020", Station = "KDWD", XKoordinate = 4432000.5, YKoordinate = 5650000 },
                new RegenreiheAdapter
                {
                    Kommentar = "ALVORIO 2020 Rasterfeld\r\nDauer: 1 h\r\n", Station = "KDWD", Intervallbreite = 5,
                    Niederschlag = reihe.Select((v, i) => new EvdaniaKeyValuePair<DateTime, double?>(beginn.AddMinutes(5 * i), v)).ToList()
                },
                beginn, beginn.AddMinutes(60), datei).WriteFile();

            var zeilen = File.ReadAllLines(datei);
            // Each line of the comment becomes a line starting with '# '.
            Assert.Equal(new[] { "# ALVORIO 2020 Rasterfeld", "# Dauer: 1 h" }, zeilen.Take(2));
            // The coordinate is written with two decimals and a point.
            Assert.Contains("Rechtswert: 4432000.50", zeilen);
            var werte = zeilen.Where(z => z.StartsWith("01.06.2024")).ToList();
            // Twelve value lines run from 10:00 to 10:55; the end time 11:00 gets no line of its
            // own.
            Assert.Equal(12, werte.Count);
            Assert.StartsWith("01.06.2024 10:55;", werte.Last());
            // The value follows the ';' and is read with a point as decimal separator. The values
            // sum to the 60-minute depth.
            Assert.Equal(N(60, 10).Hoehe, werte.Sum(z => double.Parse(z.Split(';')[1], CultureInfo.InvariantCulture)), 2);
        }

        [Fact]
        public void SriPlacesTheMeasuredDepthBelowBetweenOrAboveTheReturnPeriods()
        {
            var sri = new SRIVIewModel(KOSTRA2020Tests.Kostra, KOSTRA2020Tests.Zelle) { Dauerstufe = 60 };

            sri.Niederschlagshoehe = N(60, 1).Hoehe * 0.9;
            // Below the 1-year depth there is no numeric SRI, only the text '< 1 a'.
            Assert.Null(sri.SRINumeric);
            Assert.Equal("< 1 a", sri.WiederkehrzeitStr);

            sri.Niederschlagshoehe = N(60, 10).Hoehe;
            // Exactly the 10-year depth gives SRI 3.
            Assert.Equal(3.0, sri.SRINumeric.Value, 6);
            Assert.Equal("10 a", sri.WiederkehrzeitStr);

            sri.Niederschlagshoehe = (N(60, 20).Hoehe + N(60, 30).Hoehe) / 2;
            // A depth halfway between the 20- and 30-year depths gives the text 4.
            Assert.Equal("4", sri.SRI);

            sri.Niederschlagshoehe = N(60, 100).Hoehe * 1.5;
            // 1.5 times the 100-year depth gives 9 1/3.
            Assert.Equal(9 + 1.0 / 3, sri.SRINumeric.Value, 6);
            Assert.Throws<ArgumentOutOfRangeException>(() => sri.Niederschlagshoehe = -1);
            // A negative depth and a duration of 2 minutes are both refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => sri.Dauerstufe = 2);
        }

        [Fact]
        public void SriImageCarriesTheArrowWhereTheOffsetPutsIt()
        {
            foreach (var runden in new[] { true, false })
            {
                // For SRI 3.25 with these sizes, the offset is 439 with rounding and 425 without.
                var links = (int)SRIGraphicsHelper.CalculateArrowLeftOffset(3.25, 922, 20, runden);
                Assert.Equal(runden ? 439 : 425, links);
                var bild = (Bitmap)SRIGraphicsHelper.CreateSRIImage(3.25, runden);
                // Row 921, 10 pixels right of the offset, must be black (on the arrow). Five
                // pixels to its left, the red channel must be above 200.
                Assert.Equal(Color.Black.ToArgb(), bild.GetPixel(links + 10, 921).ToArgb());
                Assert.True(bild.GetPixel(links - 5, 921).R > 200);
            }

            // The open class 12 carries no fraction, so its arrow stays inside the picture.
            var sri = new SRIVIewModel(KOSTRA2020Tests.Kostra, KOSTRA2020Tests.Zelle) { Dauerstufe = 60, Niederschlagshoehe = N(60, 100).Hoehe * 3 };
            // Three times the 100-year depth gives exactly 12.
            Assert.Equal(12.0, sri.SRINumeric.Value);
            Assert.NotNull(SRIGraphicsHelper.CreateSRIImage(sri.SRINumeric.Value, false));
        }

        [Fact]
        public void BatchExportFileNamesNameTheCellAndTheExport()
        {
            // A PDF with DIN 1986 is named 'Tabellen' and ends in '-DIN1986'.
            Assert.Equal("ALVORIO-2020-Tabellen-Z109-S140-DIN1986.pdf", ReportFilenameGenerator.GetFileName("pdf", 109, 140, null, null, null, isDIN1986: true));
            // Without DIN it is 'Tabelle'. Row 98 is written unpadded here, unlike the raster key
            // 098137.
            Assert.Equal("ALVORIO-2020-Tabelle-Z98-S137.rrx", ReportFilenameGenerator.GetFileName("rrx", 98, 137, null, null, null, isDIN1986: false));
            // A model-rain file adds the duration in minutes (D) and the return period (T).
            Assert.Equal("ALVORIO-2020-Modellregen-Z109-S140-D60-T100.dat", ReportFilenameGenerator.GetFileName("dat", 109, 140, Dauer.Create(60), Wiederkehrzeit.Create(100), null, false));
        }
    }
}
