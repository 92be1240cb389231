namespace Evdania.Libs.KOSTRA2020.Core
{
    /// <summary>
    /// Niederschlagshöhe hN [mm] und Niederschlagsspende rN [l/(s*ha)] einer Dauerstufe und Wiederkehrzeit.
    /// </summary>
    public class Niederschlag
    {
        public Niederschlag(Dauer dauer, double hoehe, int toleranzwertUC)
        {
            Hoehe = hoehe;
            Spende = hoehe * 166.67 / dauer.DauerMinuten;
            ToleranzwertUC = toleranzwertUC;
        }

        public double Hoehe { get; }

        public double Spende { get; }

        public double? HoeheFuerModellregen => Hoehe;

        /// <summary>
        /// Toleranzwert UC in Prozent
        /// </summary>
        public int ToleranzwertUC { get; }
    }
}
