namespace Evdania.Libs.KOSTRA2020.Core.Enums
{
    /// <summary>
    /// Zuschlag auf die KOSTRA-Werte nach DIN 1986-100
    /// </summary>
    public enum EDIN1986Zuschlag
    {
        /// <summary>Die KOSTRA-Werte werden unverändert verwendet.</summary>
        KeinZuschlag,

        /// <summary>Prozentualer Aufschlag mit dem Faktor aus DIN1986Params.</summary>
        Zuschlag,

        /// <summary>Aufschlag um den Toleranzwert UC des Rasterfeldes.</summary>
        ToleranzwertUC
    }

    public enum EDauerUnit
    {
        Minute,
        Stunde
    }
}
