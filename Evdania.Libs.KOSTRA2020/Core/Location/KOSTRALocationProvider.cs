namespace Evdania.Libs.KOSTRA2020.Core.Location
{
    /// <summary>
    /// Ein Rasterfeld des KOSTRA-Rasters, bestimmt durch Zeile und Spalte.
    /// </summary>
    public abstract class KOSTRALocationProvider
    {
        public abstract int ZeilenIndex { get; }

        public abstract int SpaltenIndex { get; }

        /// <summary>
        /// INDEX_RC: Zeile und Spalte je dreistellig, z. B. "109140"
        /// </summary>
        public string IndexRC => $"{ZeilenIndex:000}{SpaltenIndex:000}";

        public string GetBeschreibung() => $"Rasterfeld Zeile {ZeilenIndex}, Spalte {SpaltenIndex} (INDEX_RC {IndexRC})";
    }

    public class RasterIndexLocation : KOSTRALocationProvider
    {
        public RasterIndexLocation(int spalte, int zeile)
        {
            SpaltenIndex = spalte;
            ZeilenIndex = zeile;
        }

        public override int ZeilenIndex { get; }

        public override int SpaltenIndex { get; }
    }
}
