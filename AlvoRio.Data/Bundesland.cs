/*
 * Maps each value of the state enumeration to its name as written in the place data and to its
 * two-letter abbreviation, through one shared instance. Name lookups trim surrounding quotes and
 * blanks, then scan the table in order. Abbreviation lookups read the table directly by enum
 * value.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlvoRio.Data
{
    public enum Bundesland
    {
        BadenWürttemberg,
        Bayern,
        Berlin,
        Brandenburg,
        Bremen,
        Hamburg,
        Hessen,
        MecklenburgVorpommern,
        Niedersachsen,
        NordrheinWestfalen,
        RheinlandPfalz,
        Saarland,
        Sachsen,
        Sachsen_Anhalt,
        SchleswigHolstein,
        Thüringen
    }

    ///<summary>
    /// Singleton: Namen der Länder, wie sie in orte.dat stehen, und ihre Kürzel
    /// </summary>
    public class Bundeslaender
    {
        private static readonly Bundeslaender instance = new Bundeslaender();

        /// <summary>
        /// Every declared enum member has an entry, so GetKuerzel finds all of them. An integer
        /// cast to Bundesland outside the declared range is not in the table, and the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Bundesland, (string name, string kuerzel)> _laender = new Dictionary<Bundesland, (string, string)>
        {
            { Bundesland.BadenWürttemberg, ("Baden-Württemberg", "BW") },
            { Bundesland.Bayern, ("Bayern", "BY") },
            { Bundesland.Berlin, ("Berlin", "BE") },
            { Bundesland.Brandenburg, ("Brandenburg", "BB") },
            { Bundesland.Bremen, ("Bremen", "HB") },
            { Bundesland.Hamburg, ("Hamburg", "HH") },
            { Bundesland.Hessen, ("Hessen", "HE") },
            { Bundesland.MecklenburgVorpommern, ("Mecklenburg-Vorpommern", "MV") },
            { Bundesland.Niedersachsen, ("Niedersachsen", "NI") },
            { Bundesland.NordrheinWestfalen, ("Nordrhein-Westfalen", "NW") },
            { Bundesland.RheinlandPfalz, ("Rheinland-Pfalz", "RP") },
            { Bundesland.Saarland, ("Saarland", "SL") },
            { Bundesland.Sachsen, ("Sachsen", "SN") },
            { Bundesland.Sachsen_Anhalt, ("Sachsen-Anhalt", "ST") },
            { Bundesland.SchleswigHolstein, ("Schleswig-Holstein", "SH") },
            { Bundesland.Thüringen, ("Thüringen", "TH") }
        };

        public static Bundeslaender Instance() => instance;

        /// <summary>
        /// false, wenn der Name zu keinem Land gehört
        /// </summary>
        public bool GetBundesland(string name, out Bundesland bundesland)
        {
            // The key is cast to a nullable value so that FirstOrDefault returns null when nothing
            // matches, instead of the first enum member. Example: "\"Bayern\" " trims to Bayern
            // and yields Bayern. The comparison is case-sensitive, and a null name throws in Trim.
            var land = _laender.Where(kv => kv.Value.name == name.Trim('"', ' ')).Select(kv => (Bundesland?)kv.Key).FirstOrDefault();
            // On a miss the out value is the first enum member, so callers must check the return
            // value rather than the out value.
            bundesland = land ?? default;
            return land.HasValue;
        }

        public string GetKuerzel(Bundesland bundesland) => _laender[bundesland].kuerzel;
    }
}
