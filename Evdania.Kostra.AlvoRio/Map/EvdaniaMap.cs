namespace Evdania.Kostra.AlvoRio.Map
{
    /// <summary>
    /// Die Karte des Programms
    /// </summary>
    public class EvdaniaMap : DotSpatial.Controls.Map
    {
    }
}
