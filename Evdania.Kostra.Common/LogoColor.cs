namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Die Farbe des KOSTRA-Logos
    /// </summary>
    public enum LogoColor
    {
        /// <summary>
        /// Logo in der Standard-Farbe
        /// </summary>
        Farbe,

        /// <summary>
        /// Monochromes, dunkles Logo
        /// </summary>
        Schwarz
    }
}
