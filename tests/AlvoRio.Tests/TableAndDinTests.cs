/*
 * Checks the tables and exports built from KOSTRA2020Tests.Kostra for KOSTRA2020Tests.Zelle. The
 * checks cover filling a RegenwerteTabelle through the columns of the 4x schema, writing the 2020
 * and 2010 style XML files with and without a DIN 1986 surcharge, cutting values in
 * KostraXmlWriter to a digit count, and the roof and property yields of DIN1986ViewModel. Schreibe
 * writes a file and loads it back, HN reads one height from it, and Faktor is the 1.2 surcharge
 * that the checks compare against unsurcharged values.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AlvoRio.Data.AlvoRio.Data;
using Evdania.Kostra.AlvoRio;
using Evdania.Kostra.AlvoRio.Enums;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Xunit;

namespace AlvoRio.Tests
{
    public class TableAndDinTests
    {
        /// <summary>
        /// A surcharge with factor 1.2; the checks expect each surcharged height or yield to be 1.2
        /// times the plain value.
        /// </summary>
        private static readonly DIN1986Params Faktor = new DIN1986Params { Zuschlag = EDIN1986Zuschlag.Zuschlag, Faktor = 1.2 };

        [Fact]
        public void SchemaColumnsCarryTheCellValuesIntoTheTable()
        {
            var schemata = new Tabellenschemata();
            schemata.CreateDefaults();
            var schema = schemata.GetSchema(Tabellenschemata.SCHEMA4x_NAME);
            var dauern = schema.Dauerstufen.Select(d => Dauer.Create(d.Wert)).ToArray();
            var jahre = schema.Wiederkehrzeiten.Select(Wiederkehrzeit.Create).ToArray();

            var tabelle = new RegenwerteTabelle();
            // The columns must come from the schema before rows are added and values set, since
            // SetRegenwerte writes into those named columns.
            schema.CreateHeaderDescription().FillTableColumns(tabelle);
            tabelle.AddRows(dauern);
            var werte = KOSTRA2020Tests.Kostra.GetNiederschlagsMatrixCustom(dauern, jahre, KOSTRA2020Tests.Zelle, null);
            foreach (var d in dauern)
                foreach (var t in jahre)
                    tabelle.SetRegenwerte(d, t, werte.GetNiederschlag(d, t).Spende, werte.GetNiederschlag(d, t).Hoehe);

            // The 60-minute row is labelled "1 h" in the Dauerstufe column.
            var stunde = tabelle.Rows.Cast<System.Data.DataRow>().Single(r => (string)r["Dauerstufe"] == "1 h");
            var n = werte.GetNiederschlag(Dauer.Create(60), Wiederkehrzeit.Create(100));
            Assert.Equal(n.Hoehe, (double)stunde[RegenwerteTabelle.GetColumnName(Evdania.Kostra.Common.Gruppe.Hoehe, Wiederkehrzeit.Create(100))]);
            Assert.Equal(n.Spende, tabelle.GetSpende(Dauer.Create(60), Wiederkehrzeit.Create(100)));
            // 9 * 2 + 1 = 19 columns: the Dauerstufe column plus a pair of columns for each of
            // nine return periods.
            Assert.Equal(9 * 2 + 1, tabelle.Columns.Count);
        }

        /// <summary>
        /// Picks the 2020 or the 2010 style writer, writes the matrix for the default durations and
        /// return periods to a temp file, asserts that the write succeeded and loads the file back.
        /// </summary>
        private static XDocument Schreibe(bool format2020, DIN1986Params din, bool ausDinDialog)
        {
            var tabelle = KOSTRA2020Tests.Kostra.GetNiederschlagsMatrixCustom(Dauer.DEFAULT_DAUERSTUFEN_41, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, KOSTRA2020Tests.Zelle, din);
            var datei = Path.GetTempFileName();
            var ok = format2020
                ? new AlvoRio2020StyleXMLWriter(tabelle, KOSTRA2020Tests.Zelle, Dauer.DEFAULT_DAUERSTUFEN_41, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, "Erfurt (TH)", din, "Test", ausDinDialog).WriteXmlFile(datei)
                : new AlvoRio2010StyleXMLWriter(tabelle, KOSTRA2020Tests.Zelle, Dauer.DEFAULT_DAUERSTUFEN_41, Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41, "Erfurt (TH)", din, "Test", ausDinDialog).WriteXmlFile(datei);
            Assert.True(ok);
            return XDocument.Load(datei);
        }

        /// <summary>
        /// Takes the single D element whose dauer attribute equals the duration, then its single T
        /// child whose attribute a equals the period text, and parses hN with invariant culture;
        /// HN(rrx, 60, "100.0") reads the 60-minute, 100-year height. Single throws if either
        /// element is missing or repeated.
        /// </summary>
        private static double HN(XDocument xml, int dauer, string jahre) => double.Parse(xml.Descendants("D").Single(d => (string)d.Attribute("dauer") == dauer.ToString())
            .Elements("T").Single(t => (string)t.Attribute("a") == jahre).Element("hN").Value, CultureInfo.InvariantCulture);

        [Fact]
        public void XmlAndRrxHoldTheCellAndItsValuesWithAndWithoutSurcharge()
        {
            // The reference height without any surcharge.
            var h = KOSTRA2020Tests.Kostra.GetNiederschlagEinzel(Dauer.Create(60), Wiederkehrzeit.Create(100), KOSTRA2020Tests.Zelle, null).Hoehe;

            var rrx = Schreibe(true, null, false);
            Assert.Equal("140", rrx.Descendants("Rasterfeldspalte").Single().Value);
            Assert.Equal("109", rrx.Descendants("Rasterfeldzeile").Single().Value);
            // 22 durations times 9 periods give 198 T elements.
            Assert.Equal(22, rrx.Descendants("D").Count());
            Assert.Equal(22 * 9, rrx.Descendants("T").Count());
            Assert.Equal(h, HN(rrx, 60, "100.0"), 1);
            // The trailing Z marks the creation time as UTC.
            Assert.EndsWith("Z", rrx.Descendants("Erstellungsdatum").Single().Value);
            // Without DIN parameters no Zuschlag element is written.
            Assert.Empty(rrx.Descendants("Zuschlag"));

            var rrxZuschlag = Schreibe(true, Faktor, false);
            Assert.Equal(h * 1.2, HN(rrxZuschlag, 60, "100.0"), 1);
            Assert.Equal(Faktor.ToString(), rrxZuschlag.Descendants("Zuschlag").Single().Value);

            // The 2010 style file written from the DIN dialog holds only 18 D elements, although
            // the matrix has 22 durations, and it carries a Klassenfaktor element.
            var xml = Schreibe(false, Faktor, true);
            Assert.Equal(h * 1.2, HN(xml, 60, "100.0"), 1);
            Assert.Equal(18, xml.Descendants("D").Count());
            Assert.Single(xml.Descendants("Klassenfaktor"));

            // Values cut to their digits: the sign is no digit, and no point is left last.
            var werte = Path.GetTempFileName();
            using (var writer = new KostraXmlWriter(werte, Encoding.UTF8))
            {
                writer.WriteStartElement("Werte");
                writer.WriteValueWithTag("v", -12.346, 4, 2);
                writer.WriteValueWithTag("v", 1234.5, 4, 2);
                writer.WriteEndElement();
            }
            // In -12.346 the four digits are 12 and 35, rounded at the second decimal; in 1234.5
            // the integer part uses all four digits, so nothing after the point is left.
            Assert.Equal(new[] { "-12.35", "1234" }, XDocument.Load(werte).Root.Elements("v").Select(v => v.Value));
        }

        [Fact]
        public void DinYieldsForRoofAndPropertyFollowTheSurcharge()
        {
            // Fills a table with the DIN values of every default duration and return period for
            // the given surcharge.
            KOSTRATabelle DinTabelle(DIN1986Params din)
            {
                var tabelle = new KOSTRATabelle(Dauer.DEFAULT_DAUERSTUFEN_41);
                foreach (var d in Dauer.DEFAULT_DAUERSTUFEN_41)
                    foreach (var t in Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41)
                        tabelle.Add(d, t, KOSTRA2020Tests.Kostra.GetNiederschlagEinzelDIN(d, t, KOSTRA2020Tests.Zelle, din));
                return tabelle;
            }
            // The plain yield without surcharge, used as the reference.
            double R(int d, int t) => KOSTRA2020Tests.Kostra.GetNiederschlagEinzel(Dauer.Create(d), Wiederkehrzeit.Create(t), KOSTRA2020Tests.Zelle, null).Spende;

            // For a roof with duration 5 and periods 5 and 100, the upper yield is r(5,5) and the
            // lower one r(5,100), described as a hundred-year rain.
            var dach = new DIN1986ViewModel(DinTabelle(null), KOSTRA2020Tests.Zelle, FlaechenTyp.Dach, 5, 5, 100);
            Assert.Equal(R(5, 5), dach.SpendeOben, 6);
            Assert.Equal(R(5, 100), dach.SpendeUnten, 6);
            Assert.Equal("Jahrhundertregen", dach.DescriptionUnten);

            // For a property with duration 10 and periods 2 and 30 under Faktor, both yields are
            // 1.2 times the plain values, checked to one decimal.
            var grundstueck = new DIN1986ViewModel(DinTabelle(Faktor), KOSTRA2020Tests.Zelle, FlaechenTyp.Grundstueck, 10, 2, 30);
            Assert.Equal(R(10, 2) * 1.2, grundstueck.SpendeOben, 1);
            Assert.Equal(R(10, 30) * 1.2, grundstueck.SpendeUnten, 1);
            Assert.Equal("r(10,30)", grundstueck.ParameterUnten);
            Assert.Equal("Überflutungsprüfung", grundstueck.DescriptionUnten);
        }
    }
}
