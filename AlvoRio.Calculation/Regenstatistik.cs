using System.Collections.Generic;
using System.Linq;
using Evdania.Libs.KOSTRA2020.Core;

namespace AlvoRio.Calculation
{
    /// <summary>
    /// Enthält kumulative Verteilung von Niederschlagshöhen nach Intervallen innerhalb des Betrachtungszeitraumes
    /// </summary>
    public class Regenstatistik
    {
        private readonly int _dauer;
        private readonly double _intervallBreite;
        private readonly int _anzahlIntervalle;

        private readonly Niederschlag[] _regenhoehen;
        
        /// <summary>
        /// Intervallhöhen
        /// </summary>
        public double[] NiederschlagPerIntervall { get; protected set; }


        /// <summary>
        /// Subclasses fill NiederschlagPerIntervall themselves. _anzahlIntervalle stays 0 here, so
        /// UmkehrungEuler2 returns unchanged.
        /// </summary>
        protected Regenstatistik() { }

        /// <summary>
        /// Ermittelt die Intervallniederschläge aus einer Liste von Niederschlägen
        /// </summary>
        /// <param name="regenhoehen"></param>
        /// <param name="dauer"></param>
        /// <param name="zeitschritt">In Minuten</param>
        public Regenstatistik(List<Niederschlag> regenhoehen, Dauer dauer, double zeitschritt)
        {
            _regenhoehen = regenhoehen.ToArray();
            // zeitschritt is truncated to int before dividing. For example, 60 min at 5.0 gives 12
            // intervals.
            _anzahlIntervalle = dauer.DauerMinuten / (int)zeitschritt;
            _dauer = dauer.DauerMinuten;
            _intervallBreite = zeitschritt;

            BerechneDifferenzHnGesamt();
        }

        /// <summary>
        /// Turns cumulative depths into per-interval increments in list order. For example, 10, 14,
        /// 16 mm becomes 10, 4, 2 mm. The array length follows the list, not _anzahlIntervalle.
        /// </summary>
        private void BerechneDifferenzHnGesamt()
        {
            NiederschlagPerIntervall = new double[_regenhoehen.Length];

            for (int i = 0; i < _regenhoehen.Length; i++)
            {
                if (i == 0)
                    NiederschlagPerIntervall[0] = _regenhoehen[0].HoeheFuerModellregen.Value; //Der erste Wert gillt für die erste Dauer
                else
                    NiederschlagPerIntervall[i] = _regenhoehen[i].HoeheFuerModellregen.Value - _regenhoehen[i - 1].HoeheFuerModellregen.Value; //Alle weitere nach Formel bzw. der vom vorherige Wert abzuziehen
            }
        }

        /// <summary>
        /// Nach Euler 2 - sobald mehr als 30% passiert,  wird die Reihenfolge umgedreht, bis 30% erreicht wird. Anschließend wird die Reiehnfolge nach KOSTRA beibehalten.
        /// </summary>
        public void UmkehrungEuler2()
        {
            //Umkehrung des Niederschlags
            //Die ersten 30% des Gesamtniederschlags werden vertauscht
            //==> Ähnlicher Impulsverlauf vor Ort

            if (_anzahlIntervalle <= 2)
                return;

            // With exactly three intervals only the first two values are swapped.
            if (_anzahlIntervalle == 3)
            {
                var h1 = NiederschlagPerIntervall[1];
                var h2 = NiederschlagPerIntervall[0];

                NiederschlagPerIntervall[0] = h1;
                NiederschlagPerIntervall[1] = h2;

                return;
            }

            //Anzahl der signifikanten Intervalle
            int anzahlATKis = (int)((_dauer * 0.3) / _intervallBreite);
            
            //intermediärer Hoehenarray
            var arrHoehenUmgekehrt = new double[anzahlATKis+1];

            //Umgekehrt kopieren
            //start a, ende: a+anzahlATKis
            int j = anzahlATKis;
            // For example, 120 min at width 5 gives anzahlATKis = (int)7.2 = 7, so indices 0..7
            // (eight values) are reversed.
            int i = 0;

            // Each pair is written twice, but into a separate array, so the result is a plain
            // reversal of the first anzahlATKis+1 values.
            while (j >= 0)
            {
                var hmemory = NiederschlagPerIntervall[j];
                arrHoehenUmgekehrt[j] = NiederschlagPerIntervall[i];
                arrHoehenUmgekehrt[i] = hmemory;

                j--; i++;
            }

            for (int n = 0; n < anzahlATKis+1; n++)
            {
                NiederschlagPerIntervall[n] = arrHoehenUmgekehrt[n];
            }
        }

        /// <summary>
        /// Reverses the first spitzeBei values and leaves the rest in order. For example, 3 turns
        /// [a,b,c,d] into [c,b,a,d]. 0 or 1 has nothing to reverse, and values beyond the interval
        /// count are ignored.
        /// </summary>
        public void UmkehrungSonderform(int spitzeBei)
        {
            if (spitzeBei == 0 || spitzeBei == 1 || spitzeBei > _anzahlIntervalle)
                return;

            var arr = new double[spitzeBei];

            for (int i = 0; i < spitzeBei; i++)
            {
                arr[i] = NiederschlagPerIntervall[spitzeBei - i - 1];
            }

            for (int i = 0; i < spitzeBei; i++)
            {
                NiederschlagPerIntervall[i] = arr[i];
            }
        }
    }
}
