using Evdania.Libs.KOSTRA2020.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoRio.Calculation
{
    /// <summary>
    /// Erstellt einen Modellregen auf Basis des DVWK-Merkblattes 165.
    /// </summary>
    public class RegenstatistikDVWK : Regenstatistik
    {
        public RegenstatistikDVWK(Niederschlag regenhoehe, Dauer dauer, int intervallbreite)
        {
            // The start date only anchors the time axis. Only minute offsets from it are used, so
            // any date gives the same profile.
            var dtBegin = new DateTime(2023, 1, 1);
            var dtEnde = dtBegin.AddMinutes(dauer.DauerMinuten);

            // The second loop assigns every entry, so no Value is null when it is unwrapped here.
            NiederschlagPerIntervall = DVWK(dtBegin, dtEnde, regenhoehe, intervallbreite).Select(i => i.Value.Value).ToArray();
        }

        private List<EvdaniaKeyValuePair<DateTime, double?>> DVWK(DateTime dtBegin, DateTime dtEnde, Niederschlag niederschlag, int iIntervallbreite)
        {
            var niederschlagswert = niederschlag.Hoehe;
            var result = new List<EvdaniaKeyValuePair<DateTime, double?>>();

            int iAufenthaltsdauer = (int)dtEnde.Subtract(dtBegin).TotalMinutes; //gesammte Dauer des Ereignisses
            // Integer division drops a trailing partial step. For example, 120 min at width 5
            // gives 24 steps.
            int iIntSchritteGesamt = iAufenthaltsdauer / iIntervallbreite; // Anzahl an Intervallschritte im Gesamten bezüglich der Dauer
            // Phase boundaries are truncated to whole minutes. For example, 30 % of 120 min is 36
            // min and 20 % is 24 min, so the peak ends at 60 min.
            int iIntSchritte1 = (int)(iAufenthaltsdauer * 0.3f); // 30% bzw. 0,3 Mal der Gesmmtdauer = 36 min bei Regendauer von z. B. 120 Minuten
            int iSpitzeVonBis = (int)(iAufenthaltsdauer * 0.2f); // 20% bzw. 0,2 mal der Gesamtdauer = 24 min bei Regendauer von z. B. 120 Minuten
            DateTime dtSt1VonBis = dtBegin.AddMinutes(iIntSchritte1); //erste Schritte nach Verhältnis in der Regendauer
            DateTime dtSpitzeVonBis = dtBegin.AddMinutes(iIntSchritte1 + iSpitzeVonBis); // Spitze im Hochwasserwellen hier einfach 20% von der Gesamtdauer

            int iAilFrist = 0; //Schritte in der Anlaufphase, also in den ersten 30% der Dauer
            int iSpitzenFrist = 0; //Schritte, die in die Spitze fallen

            // This loop only creates the entries and counts steps per phase by their start time.
            // With 120/5, steps starting at 0–35 min are in the first phase (8 steps), those at
            // 40–55 min are in the peak (4), and the remaining 12 are in the rest.
            for (int i = 0; i < iIntSchritteGesamt; i++) //Geht jeden einzelnen Schritt im Gesamten durch 
            {
                var dtCurr = dtBegin.AddMinutes(i * iIntervallbreite); //Current Datum bzw. Zeitpunkt im Intervallschritteablauf

                result.Add(new EvdaniaKeyValuePair<DateTime, double?>(dtCurr, null)); //Platz machen für einen neuen (einfachen) Eintrag

                if (dtSt1VonBis > dtCurr) //Wenn der momentane Zeitpunkt vor dem Ende der ersten 30% liegt, plus 1 bei iAilFrist.
                {
                    iAilFrist++;
                }
                else if (dtSpitzeVonBis > dtCurr) //Wenn der momentane Zeitpunkt vor dem Ende der folgenden 20% liegt, plus 1 bei iSpitzenFrist.
                {
                    iSpitzenFrist++;
                }
            }


                // The depth is split 20/50/30 and spread evenly within each phase. For example, 30
                // mm over 8/4/12 steps gives 0.75, 3.75 and 0.75 mm per step, which sums back to
                // 30 mm.
                // When no step starts inside the peak window, the step that runs into it carries the
                // peak, and a phase left without steps hands its share to the peak, so the steps
                // always sum to the depth.
                if (iSpitzenFrist == 0 && iAilFrist > 0) { iAilFrist--; iSpitzenFrist++; }
                double valueAnlaufsFrist = (niederschlagswert * 0.20f) / iAilFrist; //Änderung des Niederschlagswerts in der Ansatiegsphase - 20% Regenhoehe
                double valueSpitzenFrist = (niederschlagswert * (0.5f + (iAilFrist == 0 ? 0.20f : 0) + (iIntSchritteGesamt - iAilFrist - iSpitzenFrist == 0 ? 0.30f : 0))) / iSpitzenFrist; //Änderung des Niederschlagswerts in der Spitzenphase - 50% Regenhoehe
                double valueRestFrist = (niederschlagswert * 0.30f) / (iIntSchritteGesamt - iAilFrist - iSpitzenFrist); //Änderung des Niederschlagswerts in der Terminierungsphase - 30% Regenhoehe

            // This relies on the phases being contiguous: first iAilFrist steps, then
            // iSpitzenFrist, then the rest.
            for (int i = 0; i < iIntSchritteGesamt; i++) //Geht jeden einzelnen Schritt im Gesamten durch 
            {
                //Modellierung 
                //Wird in den mittels der vorhergehenden Schleife createrten Einträgen mithilfe der vorherigen Berechnungen durchgeführt.
                if (iAilFrist > i)
                {
                    result[i].Value = valueAnlaufsFrist;
                }
                else if (iSpitzenFrist + iAilFrist > i)
                {
                    result[i].Value = valueSpitzenFrist;
                }
                else
                {
                    result[i].Value = valueRestFrist;
                }
            }

            return result;
        }

    }
}
