namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Die Wertegruppe einer Tabellenspalte
    /// </summary>
    public enum Gruppe
    {
        Hoehe = 1,
        Spende = 2,
        Beschreibung = 3
    }
}
