/*
 * Loads colour classes for a duration and return period from a QGIS style file. Each range of the
 * graduated renderer gives a value interval, and its symbol name leads to the colour.
 * GetIntervalle reads the file again on every call, readKlasse turns one range into a
 * KOSTRAFarbIntervall, and parseColor builds an opaque colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{



    /// <summary>
    /// Reads the colour classes for one duration and return period from a QGIS style file in the
    /// folder qml of the program folder.
    /// </summary>
    public class KOSTRAFarben
    {
        static List<KOSTRAFarbIntervall> readQml(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            var xmlDoc = new XmlDocument();
            // The return period in years is padded to three digits, so 5 years gives a file name
            // ending in _T005.qml; a missing file makes Load throw.
            xmlDoc.Load(Path.Combine(HelperClassGeneral.StartupPath, "qml", $"ALVORIO-2020_{dauer.TableName}_T{wiederkehrzeit.Jahre:000}.qml"));

            XmlNode root = xmlDoc.DocumentElement;
            var xnm = new XmlNamespaceManager(xmlDoc.NameTable);
            var result = new List<KOSTRAFarbIntervall>();
            foreach (var xn in root.SelectNodes("/qgis/renderer-v2/ranges/range"))
			{
                var e = readKlasse((XmlNode)xn, root);
                if (e != null)
					result.Add(e);
            }
            return result;
        }

        private static KOSTRAFarbIntervall readKlasse(XmlNode range, XmlNode root)
        {
            // Bounds are parsed with the invariant culture, so a dot is the decimal separator
            // whatever the system locale.
            var lower = Convert.ToDouble(range.Attributes["lower"].Value, System.Globalization.CultureInfo.InvariantCulture);
            var upper = Convert.ToDouble(range.Attributes["upper"].Value, System.Globalization.CultureInfo.InvariantCulture);

			// Ranges with a negative bound yield null, and readQml leaves them out of the list.
			if (lower < 0 || upper < 0)
				return null;

            var symbol = range.Attributes["symbol"].Value;
            return new KOSTRAFarbIntervall(
                color: parseColor(root.SelectSingleNode("/qgis/renderer-v2/symbols/symbol[@name='" + symbol + "']").SelectSingleNode("layer/prop[@k='color']").Attributes["v"].Value),
                untereIntervallgrenze: lower,
                obereIntervallgrenze: upper);
        }

		private static Color parseColor(string color)
		{
            // The colour value is a comma-separated list, and only its first three parts are used
            // as red, green and blue, so "255,0,0,128" gives opaque red. A part outside 0 to 255
            // throws.
            byte[] clrArr = color.Split(',').Select(c => Convert.ToByte(c)).ToArray();
            return Color.FromArgb(255, clrArr[0], clrArr[1], clrArr[2]);
        }

		public static List<KOSTRAFarbIntervall> GetIntervalle(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
		{
			return readQml(dauer, wiederkehrzeit);
		}
	}

	public class KOSTRAFarbIntervall
	{
		public KOSTRAFarbIntervall(Color color, double untereIntervallgrenze, double obereIntervallgrenze)
		{
			Farbe = color;
			UntereIntervallgrenze = untereIntervallgrenze;
			ObereIntervallgrenze = obereIntervallgrenze;
		}

		public Color Farbe { get; }
		public double UntereIntervallgrenze { get; }
		public double ObereIntervallgrenze { get; }
	}
}
