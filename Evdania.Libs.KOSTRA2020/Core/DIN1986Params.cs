using System.Globalization;
using Evdania.Libs.KOSTRA2020.Core.Enums;

namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Zuschlag nach DIN 1986-100; wird in den Einstellungen als XML gespeichert.
    /// </summary>
    public class DIN1986Params
    {
        public EDIN1986Zuschlag Zuschlag { get; set; } = EDIN1986Zuschlag.KeinZuschlag;

        /// <summary>
        /// Faktor des prozentualen Aufschlags, 1.2 bedeutet +20 %.
        /// </summary>
        public double Faktor { get; set; } = 1.2;

        /// <summary>
        /// Wendet den Zuschlag auf eine Regenhöhe an; uc ist der Toleranzwert des Rasterfeldes in Prozent.
        /// </summary>
        public double Anwenden(double hoehe, int uc)
        {
            switch (Zuschlag)
            {
                case EDIN1986Zuschlag.Zuschlag:
                    return hoehe * Faktor;
                case EDIN1986Zuschlag.ToleranzwertUC:
                    return hoehe * (1.0 + uc / 100.0);
                default:
                    return hoehe;
            }
        }

        public override string ToString()
        {
            switch (Zuschlag)
            {
                case EDIN1986Zuschlag.Zuschlag:
                    return string.Format(CultureInfo.GetCultureInfo("de-DE"), "Prozentualer Zuschlag von {0:0.#} %", (Faktor - 1.0) * 100);
                case EDIN1986Zuschlag.ToleranzwertUC:
                    return "Zuschlag um den Toleranzwert UC";
                default:
                    return "Kein Zuschlag";
            }
        }
    }
}
