using System.Collections.Generic;
using System.Linq;
using Evdania.Kostra.AlvoRio;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    /// <summary>
    /// Location die auf mehrere Rasterfelder referenziert und dabei, anhand
    /// des Mittelpunktes der Zielobjekte, trotzdem eine einzelnes Rasterfeld ermittelt
    /// </summary>
    public class MultirasterLocation : Location, IEnumerable<Coordinate>
    {
        /// <summary>
        /// Gibt an ob mehrere Rasterfelder ausgewählt sind
        /// </summary>
        public override bool IsMulti => RasterZellen.Count > 1;

        /// <summary>
        /// Anzahl der hinterlegten Rasterzellen
        /// </summary>
        public int NumCells => RasterZellen.Count;

        /// <summary>
        /// Gibt an, ob das Feld eindeutig definiert ist
        /// </summary>
        public override bool IsExact => !IsMulti;

        /// <summary>
        /// Liste mit den Rasterfeldern für die eine Bemessung vorgenommen werden soll.
        /// </summary>
        public HashSet<RasterZelle> RasterZellen { get; private set; } = new HashSet<RasterZelle>();

        /// <summary>
        /// Used to map any LAEA coordinate to its raster cell; shared with copies.
        /// </summary>
        private readonly KostraRaster _kostraRaster;

        private readonly List<Coordinate> _coords = new List<Coordinate>();

        /// <summary>
        /// Starts with one coordinate and its cell, so IsMulti is false until a second, different
        /// cell is added.
        /// </summary>
        public MultirasterLocation(KostraRaster kostraRaster, Coordinate laeaCoord)
        {
            _coords.Add(laeaCoord);

            _kostraRaster = kostraRaster;
            LAEACoordinate = laeaCoord;
            RasterZellen.Add(_kostraRaster.GetRasterfeldVonLAEA(laeaCoord));
        }

        /// <summary>
        /// A copy replays the coordinates through AddCoord, so cells and centre are recomputed
        /// rather than copied.
        /// </summary>
        public MultirasterLocation(MultirasterLocation multirasterLocation)
        {
            _kostraRaster = multirasterLocation._kostraRaster;
            foreach (var c in multirasterLocation._coords)
            {
                AddCoord(c);
            }
        }

        public void AddCoord(Coordinate laeaCoord)
        {
            var rc = _kostraRaster.GetRasterfeldVonLAEA(laeaCoord);
            // Clicking an already selected cell deselects it, but the last cell is never removed.
            if (RasterZellen.Contains(rc) && RasterZellen.Count > 1)
            {
                RasterZellen.Remove(rc);
                //neuer Mittelpunkt
                _coords.Clear();
                // After a removal the centre comes from the remaining cell centres, not from
                // clicked points, e.g. cells centred at (0,0) and (2000,0) give (1000,0).
                foreach (var rz in RasterZellen) _coords.Add(rz.BerechneterMittelpunktLAEA);
                LAEACoordinate = new Coordinate(_coords.Sum(c => c.X) / _coords.Count, _coords.Sum(c => c.Y) / _coords.Count);
                return;
            }
            //hinzufügen der Coordinate zur Liste
            _coords.Add(laeaCoord);
            // The centre is the mean of all stored points; adding another point in an already
            // selected cell moves the centre without adding a cell.
            LAEACoordinate = new Coordinate(_coords.Sum(c => c.X) / _coords.Count, _coords.Sum(c => c.Y) / _coords.Count);
            //Rasterfeld bestimmen und der Liste hinzufügen
            RasterZellen.Add(_kostraRaster.GetRasterfeldVonLAEA(laeaCoord));
        }

        public override string Text1 { get; }

        public override string Text2 { get; }

        public override string Text3 { get; }

        public override string Text4 { get; }

        public override string BerichtsName { get; }

        #region IEnumerable implementation

        public IEnumerator<Coordinate> GetEnumerator()
        {
            foreach (var c in _coords)
            {
                yield return c;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
