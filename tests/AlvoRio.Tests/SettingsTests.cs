/*
 * Checks that a user-made table schema survives Serialize and Deserialize, that a schema placed in
 * the shared Settings.Default.Schemata shows up beside the built-in ones once CreateDefaults runs,
 * and that an update check without the update tool reports NotInstalled with its resource text.
 * The first test changes the shared Settings.Default for a short time, so the schema must be added
 * before CreateDefaults and removed right after it.
 */
using System.Linq;
using Evdania.Kostra.AlvoRio;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020.Core;
using Xunit;

namespace AlvoRio.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DefaultSchemasAndAUserSchemaSurviveTheSettingsStore()
        {
            var eigenes = new Tabellenschema("Eigenes", true, false);
            eigenes.AddDauerstufen(new[] { Dauer.Create(15), Dauer.Create(90) });
            eigenes.AddWiederkehrzeiten(new[] { Wiederkehrzeit.Create(2), Wiederkehrzeit.Create(25) });
            // The second call repeats 2 and 25, yet the header below lists each height column
            // once, so return periods already present are not added again.
            eigenes.AddWiederkehrzeiten(new[] { Wiederkehrzeit.Create(2), Wiederkehrzeit.Create(25), Wiederkehrzeit.Create(50) });
            // Removing index 0 drops the 15-minute level, so only 90 survives the round trip.
            eigenes.Dauerstufen.RemoveAt(0);

            // The round trip goes through the serialized text, so the assertions check what a
            // stored schema gives back rather than the object built above.
            var gelesen = Tabellenschema.Deserialize(eigenes.Serialize());
            Assert.Equal(new[] { 90 }, gelesen.Dauerstufen.Select(d => d.Wert));
            Assert.Equal(new[] { "Dauerstufe", "Hoehe_2", "Hoehe_25", "Hoehe_50" }, gelesen.CreateHeaderDescription().Select(c => c.ColumnName));

            // The schema stays in the shared store only while CreateDefaults runs; removing it
            // afterwards keeps it out of other tests, and the name list shows it was picked up
            // after the three built-in schemas.
            Settings.Default.Schemata.Add(gelesen);
            var schemata = new Tabellenschemata();
            schemata.CreateDefaults();
            Settings.Default.Schemata.Remove(gelesen);
            Assert.Equal(new[] { Tabellenschemata.SCHEMA31_NAME, Tabellenschemata.SCHEMA32_NAME, Tabellenschemata.SCHEMA4x_NAME, "Eigenes" }, schemata.GetSchemaNames());
            Assert.Equal(22, schemata.GetSchema(Tabellenschemata.SCHEMA4x_NAME).Dauerstufen.Count);
            Assert.Equal(Evdania.Libs.KOSTRA2020.Core.Enums.EDIN1986Zuschlag.KeinZuschlag, Settings.Default.Din1986Params.Zuschlag);
        }

        [Fact]
        public void UpdateCheckWithoutTheUpdateToolSaysItIsNotInstalled()
        {
            var hub = new EvdaniaHub();
            var antwort = hub.CheckForUpdates(true, true);
            Assert.Equal(EvdaniaHub_SearchUpdateCliExitCodes.NotInstalled, antwort);
            Assert.Equal(Resources.EvdaniaHub_NotInstalled, hub.Message(antwort));
        }
    }
}
