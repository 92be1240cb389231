/*
 * Abstract base for places used in searches and reports. Each instance takes the next value of a
 * static counter as its EntityId, and subclasses supply four display texts and a report name.
 */
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    public abstract class Location
    {
        private static int CURRENTID = 0; // Pro Session Eindeutige Id

        public int EntityId;

        public Coordinate LAEACoordinate { get; set; }
        public virtual bool IsExact { get; set; }

        public virtual bool IsMulti => false;


        protected Location()
        {
            // Ids start at 0 and rise by one for each Location created in the process; the counter
            // is never reset.
            EntityId = CURRENTID++;
        }


        public abstract string Text1 { get; }
        public abstract string Text2 { get; }
        public abstract string Text3 { get; }
        public abstract string Text4 { get; }

        public abstract string BerichtsName { get; }
    }
}
