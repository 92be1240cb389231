namespace Evdania.Kostra.AlvoRio.Enums
{
    /// <summary>
    /// Format des XML-Exports: .xml wie ALVORIO 2010 oder .rrx nach KOSTRA-DWD-2020
    /// </summary>
    public enum EXMLExport
    {
        FormatLegacy,
        FormatKOSTRA2020
    }

    /// <summary>
    /// Proxy für die Onlinedienste
    /// </summary>
    public enum EProxy
    {
        NoProxy,
        System,
        UserDefined
    }

    /// <summary>
    /// Fläche der Bemessung nach DIN 1986-100
    /// </summary>
    public enum FlaechenTyp
    {
        Dach,
        Grundstueck
    }
}
