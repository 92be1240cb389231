/*
 * Postal code area with its object id, code, description and district geometry. SetRasterRelation
 * accumulates the bounding envelope of all linked raster cells, and the Text and BerichtsName
 * members expose the description and code for display.
 */
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    public class PLZLocation : Location
    {
        public long ObjectId;
        public string PLZ;
        public string Description;
        public string RepresentingOrtsname;
        public Envelope EnvelopeRelatedRasterfelder;


        public PLZLocation(long objectId, string plz, string description)
        {
            ObjectId = objectId;
            PLZ = plz;
            Description = description;
            // Drops the first five characters of the trimmed description, so "12345 Beispielort"
            // gives "Beispielort". A description shorter than five characters after trimming makes
            // Substring throw.
            RepresentingOrtsname = description.Trim().Substring(5).Trim();
        }

        public MultiPolygon BezirkGeometry { get; set; }

        /// <summary>
        /// A pattern longer than five characters never matches, exactly five must equal the code,
        /// and a shorter one is a prefix test; an empty pattern matches every area.
        /// </summary>
        public bool PLZGebietMatchExpression(string pattern) 
        {
            if (pattern.Length > 5)
                return false;
            if (pattern.Length == 5)
                return PLZ == pattern;
            return PLZ.StartsWith(pattern);
        }

        public void SetRasterRelation(Envelope rfEnv)
        {
            // The first envelope is copied so that later ExpandToInclude calls don't change the
            // cell's own envelope.
            if (EnvelopeRelatedRasterfelder == null)
                EnvelopeRelatedRasterfelder = new Envelope(rfEnv);
            else
                EnvelopeRelatedRasterfelder.ExpandToInclude(rfEnv);
        }

        public override string Text1 => Description;

        public override string Text2 => "--";

        public override string Text3 => PLZ;

        public override string Text4 => "";
        public override string BerichtsName => Description ;
    }
}
