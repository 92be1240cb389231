using System;
using Evdania.Kostra.Common;
using NetTopologySuite.Geometries;

namespace Evdania.Kostra.AlvoRio.Map
{
    /// <summary>
    /// Carries the new position together with the coordinate system it is given in; the position is
    /// fixed at construction, the system stays settable.
    /// </summary>
    public class KoordinateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Koordinate im NewPosition
        /// </summary>
        public Coordinate NewPosition { get; private set; }

        /// <summary>
        /// Koordinatensystem
        /// </summary>
        public KoordinatenSystem KoordinatenSystem { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KoordinateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="ks">The ks.</param>
        public KoordinateChangedEventArgs(Coordinate p, KoordinatenSystem ks)
        {
            NewPosition = p;
            KoordinatenSystem = ks;
        }
    }
}
