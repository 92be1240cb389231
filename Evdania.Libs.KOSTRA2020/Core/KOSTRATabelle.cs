/*
 * Holds the rainfall values of one raster cell keyed by duration and return period; Add fills the
 * table, GetNiederschlag reads it, and Dauerstufen is a separate list copied from the durations
 * passed in.
 */
using System.Collections.Generic;

namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Niederschläge eines Rasterfeldes nach Dauerstufe und Wiederkehrzeit.
    /// </summary>
    public class KOSTRATabelle
    {
        private readonly Dictionary<(Dauer, Wiederkehrzeit), Niederschlag> _werte = new Dictionary<(Dauer, Wiederkehrzeit), Niederschlag>();

        public KOSTRATabelle(IEnumerable<Dauer> dauerstufen)
        {
            Dauerstufen = new List<Dauer>(dauerstufen);
        }

        public List<Dauer> Dauerstufen { get; }

        public void Add(Dauer dauer, Wiederkehrzeit wiederkehrzeit, Niederschlag niederschlag)
        {
            // Assigning through the indexer means that adding the same pair again replaces the
            // earlier value instead of throwing.
            _werte[(dauer, wiederkehrzeit)] = niederschlag;
        }

        /// <summary>
        /// null, wenn die Tabelle die Kombination nicht enthält.
        /// </summary>
        public Niederschlag GetNiederschlag(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            _werte.TryGetValue((dauer, wiederkehrzeit), out var niederschlag);
            return niederschlag;
        }
    }
}
