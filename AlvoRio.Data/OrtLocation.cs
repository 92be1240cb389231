/*
 * Parses one semicolon-separated line of the place list into an OrtLocation, or into an
 * OrtslageLocation when the first field is "AX_Ortslage", and offers the name and type tests used
 * by searches. Create accepts a line only if its eighth field resolves to a Bundesland. The
 * remaining fields give the name, Gemeinde, Kreis, population and the LAEA easting and northing.
 * Each created place gets an OrtId from a static counter, and a line whose fields fail to parse is
 * logged and yields null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using NetTopologySuite.Geometries;

namespace AlvoRio.Data
{
    public class OrtslageLocation : OrtLocation
    {
        public OrtslageLocation(int Id, string name, bool ortsteil, int ortsStufe, int laeaRechtswert, int laeaHochwert, Bundesland bundesland, string gemeinde, string kreis, int einwohner)
            : base(Id, name, ortsteil, ortsStufe, laeaRechtswert, laeaHochwert, bundesland, gemeinde, kreis, einwohner)
        {
        }
    }

    public class OrtLocation : Location
    {
        public static NumberFormatInfo KOSTRANumberFormat = new NumberFormatInfo() { NumberDecimalSeparator = ","};

        private static int Id = 0;

        /// <summary>
        /// Pre-increments, so the first id handed out is 1.
        /// </summary>
        public static int NextId()
        {
            Id++;
            return Id;
        }



        public int OrtId { get; set;  }
        public string Name { get; set; }

        public int Stufe { get; set; }
        public Bundesland Land { get; set; }
        public string Kreis { get; set; }
        public string Gemeinde { get; set; }
        public bool Ortsteil { get; set; }
        public int Einwohner { get; set; }

        /// <summary>
        /// A new Point is built on each access from LAEACoordinate, which the constructor always
        /// sets.
        /// </summary>
        public Point Geometry => new Point(LAEACoordinate.X, LAEACoordinate.Y);

        public OrtLocation(int Id, string name, bool ortsteil, int ortsStufe, int laeaRechtswert, int laeaHochwert,  Bundesland bundesland, string gemeinde, string kreis, int einwohner)
        {
            IsExact = true;
            OrtId = Id;
            Name = name;
            Stufe = ortsStufe;
            LAEACoordinate = new Coordinate(laeaRechtswert, laeaHochwert);
            Land = bundesland;
            Gemeinde = gemeinde;
            Kreis = kreis;
            Ortsteil = ortsteil;
            Einwohner = einwohner;
        }


        /// <summary>
        /// Regex.Escape turns the pattern into literal text, so this is a case-insensitive
        /// substring test; an empty pattern matches every name.
        /// </summary>
        public bool OrtsnameMatchExpression(string pattern)
        {
            return System.Text.RegularExpressions.Regex.Match(Name, Regex.Escape(pattern), RegexOptions.IgnoreCase).Success;
        }

        /// <summary>
        /// Places with Ortsteil set are accepted only when a search in Ortslagen is requested; all
        /// other places always pass.
        /// </summary>
        public bool OrtMatchesTypeExpression(bool suchenInOrtslagen)
        {
            if (suchenInOrtslagen) return true;

            if (Ortsteil) return false;

            return true;
        }


        public static OrtLocation Create(string line)
        {
            OrtLocation ort = null;

            // AX_Ortslage oder AX_OrtslageOrtsteil oder AX_OrtslageOrtsteilSubOrtsteil
            var split = line.Split(';');

            // split[7] is read before the try block, so a line with fewer than eight fields throws
            // out of Create instead of being logged.
            var ortsName = string.Empty;

            // NUR Orte zulassen die in einem Bundesland liegen
            var strLand = split[7];
            Bundesland land;
            if (Bundeslaender.Instance().GetBundesland(strLand, out land))
            {
                try
                {
                    // This flag is passed as the ortsteil argument, so Ortsteil ends up true
                    // exactly for "AX_Ortslage" rows.
                    var ortslage = (split[0] == "AX_Ortslage");
                    ortsName = split[1];
                    var gemeinde = split[3];

                    var kreis = split[5];
                    // An empty population field keeps the value 1; quotes are stripped before
                    // parsing, so a quoted 1200 gives 1200.
                    int einwohner = 1;
                    if (!String.IsNullOrEmpty(split[8]))
                        einwohner = Convert.ToInt32(split[8].Replace("\"", String.Empty));
                    var ortsStufe = OrtsStufe.OrtsStufeAusEinwohnerzahl(einwohner);

                    // A missing or non-numeric coordinate throws here and is caught below, so the
                    // line yields null; a line with fewer than eleven fields ends the same way.
                    int rechtswert = Convert.ToInt32(split[9].Replace("\"", String.Empty), KOSTRANumberFormat);
                    int hochwert = Convert.ToInt32(split[10].Replace("\"", String.Empty), KOSTRANumberFormat);
                    
                    if (ortslage)
                    {
                        ort = new OrtslageLocation(NextId(), ortsName, ortslage, ortsStufe, rechtswert, hochwert, land, gemeinde, kreis, einwohner);
                    }
                    else
                    {
                        ort = new OrtLocation(NextId(), ortsName, ortslage, ortsStufe, rechtswert, hochwert, land, gemeinde, kreis, einwohner);
                    }
                }
                catch (Exception e)
                {
                    // ortsName is already set when a later field fails, so the log names the
                    // affected place.
                    Evdania.Kostra.Common.Logger.Log.Error($"Fehler beim Lesen von {ortsName}: {e.Message}");
                }
            }

            return ort;
        }

        public string BundeslandKuerzel => Bundeslaender.Instance().GetKuerzel(Land);
        public override string BerichtsName => $"{Name} ({BundeslandKuerzel})";

        public override string Text1 => Name; 
        public override string Text2 => BundeslandKuerzel;
        public override string Text3 => Gemeinde;

        public override string Text4 => Kreis;
    }
}
