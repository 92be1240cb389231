/*
 * Checks CSVReader in its two modes, reading whole lines from a stream or stepping through typed
 * fields of a file, and OrtLocation.Create on semicolon-separated place lines. It also runs the
 * place search over the shipped sample, sharing the Orte singleton with the other tests.
 */
using System.IO;
using System.Linq;
using System.Text;
using AlvoRio.Data;
using Evdania.IO;
using Xunit;

namespace AlvoRio.Tests
{
    public class DataReaderTests
    {
        [Fact]
        public void CsvReaderReadsRawLinesOrTheFieldsOfEachLine()
        {
            // There are three lines after the header. The last one quotes its second field, so the
            // field reader must strip the quotes.
            var text = "OBJECTID\tPLZ\tBeschreibung\n7\t1067\t01067 Dresden\n8\t\"99084\"\t99084 Erfurt\n";
            var raw = new CSVReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            // Lines come back without their line break, and the quotes on the third line are not
            // checked here.
            Assert.Equal("OBJECTID\tPLZ\tBeschreibung", raw.ReadLine());
            Assert.Equal("7\t1067\t01067 Dresden", raw.ReadLine());
            Assert.NotNull(raw.ReadLine());
            // The text's final newline adds no empty line: the fourth call after three data lines
            // gives null.
            Assert.Null(raw.ReadLine());

            var path = Path.GetTempFileName();
            File.WriteAllText(path, text, Encoding.UTF8);
            var fields = new CSVReader(path, Encoding.UTF8) { Separator = CSVReader.SeparatorType.TAB };
            // The first NextLine already lands on the row starting with 7, so the header is not
            // returned as data.
            Assert.True(fields.NextLine());
            Assert.Equal(7L, fields.ReadInt64());
            // Fields are consumed left to right, so this reads the field after the number.
            Assert.Equal("1067", fields.ReadString());
            Assert.True(fields.NextLine());
            Assert.Equal(8L, fields.ReadInt64());
            // The quoted 99084 comes back without its quotes.
            Assert.Equal("99084", fields.ReadString());
            Assert.Equal("99084 Erfurt", fields.ReadString());
            Assert.False(fields.NextLine());
        }

        [Fact]
        public void OrtLocationAcceptsAGoodLineAndRejectsUnknownStatesAndBadNumbers()
        {
            // Fields used: name second, state eighth, population ninth (quotes stripped), then the
            // LAEA X and Y.
            var ort = OrtLocation.Create("AX_OrtslageOrtsteil;Gotha;x;Gotha;x;Gotha;x;Thüringen;\"45733\";4383200;3062100");
            Assert.Equal("Gotha", ort.Name);
            Assert.Equal(Bundesland.Thüringen, ort.Land);
            // The report name is the place name followed by a short state code in brackets.
            Assert.Equal("Gotha (TH)", ort.BerichtsName);
            Assert.Equal(45733, ort.Einwohner);
            Assert.Equal(4383200, ort.LAEACoordinate.X);
            // The type field AX_OrtslageOrtsteil gives neither a district flag nor an
            // OrtslageLocation.
            Assert.False(ort.Ortsteil);
            Assert.IsNotType<OrtslageLocation>(ort);

            var ortslage = OrtLocation.Create("AX_Ortslage;Molsdorf;x;Erfurt;x;Erfurt;x;Thüringen;;4394100;3051200");
            Assert.IsType<OrtslageLocation>(ortslage);
            // An empty population field gives 1.
            Assert.Equal(1, ortslage.Einwohner);

            // An unknown state gives null rather than an exception.
            Assert.Null(OrtLocation.Create("AX_Ortslage;Wien;x;Wien;x;Wien;x;Österreich;1900000;4800000;2800000"));
            // A decimal comma in a coordinate field gives null as well.
            Assert.Null(OrtLocation.Create("AX_Ortslage;Gotha;x;Gotha;x;Gotha;x;Thüringen;45733;4383200,5;3062100"));
        }

        [Fact]
        public void PlaceSearchInTheShippedSampleListsTheExactNameFirst()
        {
            var orte = Orte.Instance();
            if (orte.Count == 0)
                orte.InitOrte();

            // Lower-case text still finds Erfurt. With the flag true, the longer name follows the
            // exact one.
            var treffer = orte.GetOrte("erfurt", true);
            Assert.Equal(new[] { "Erfurt", "Erfurt-Bischleben" }, treffer.Select(o => o.Name));
            // With the flag false, only the exact name is found.
            Assert.Equal(new[] { "Erfurt" }, orte.GetOrte("erfurt", false).Select(o => o.Name));
            Assert.Empty(orte.GetOrte("Xanten", true));
            Assert.Contains(orte, o => o.Land == Bundesland.Bayern);
        }
    }
}
