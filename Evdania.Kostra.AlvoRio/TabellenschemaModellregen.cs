/*
 * Supplies a ready-made model-rain schema. CreateDefault names it, turns on both column groups,
 * adds 33 duration steps from DefaultDauerstufenModellregen and nine return periods from
 * DefaultWiederkehrzeitenModellregen. With both flags on, the nine periods give 18 column
 * descriptions, with one Hoehe and one Spende column for each period.
 */
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{
    public class TabellenschemaModellregen: Tabellenschema
    {
        /// <summary>
        /// The object initializer sets both flags before AddWiederkehrzeiten runs. That order
        /// matters, because the flags are read while the columns are built. Without them the schema
        /// would get no columns.
        /// </summary>
        public static TabellenschemaModellregen CreateDefault()
        {
            var schema = new TabellenschemaModellregen
            {
                Name = "SchemaModellregen",
                _zeigeHN = true,
                _zeigeRN = true
            };

            schema.AddDauerstufen(DefaultDauerstufenModellregen);
            schema.AddWiederkehrzeiten(DefaultWiederkehrzeitenModellregen);

            return schema;
        }

        public static Dauer[] DefaultDauerstufenModellregen = {
            Dauer.Create( 5), Dauer.Create( 10), Dauer.Create( 15), Dauer.Create( 20),
            Dauer.Create( 25), Dauer.Create( 30), Dauer.Create( 35), Dauer.Create( 40),
            Dauer.Create( 45), Dauer.Create( 50), Dauer.Create( 55), Dauer.Create(  60),
            Dauer.Create( 75), Dauer.Create( 90), Dauer.Create(105), Dauer.Create( 120),
            Dauer.Create(180), Dauer.Create(240), Dauer.Create(300), Dauer.Create( 360),
            Dauer.Create(420), Dauer.Create(480), Dauer.Create(540), Dauer.Create( 600),
            Dauer.Create(720), Dauer.Create(1080),Dauer.Create(1440),Dauer.Create(2880),
            Dauer.Create(4320),Dauer.Create(5760),Dauer.Create(7200),Dauer.Create(8640),
            Dauer.Create(10080)
        };

        public static Wiederkehrzeit[] DefaultWiederkehrzeitenModellregen = {
            Wiederkehrzeit.Create(1),Wiederkehrzeit.Create(2),Wiederkehrzeit.Create(3),Wiederkehrzeit.Create(5),Wiederkehrzeit.Create(10),
            Wiederkehrzeit.Create(20),Wiederkehrzeit.Create(30),Wiederkehrzeit.Create(50), Wiederkehrzeit.Create(100)
        };
    }
}
