/*
 * Builds suggested file names for reports, tables and model rain files from a fixed prefix plus
 * optional parts for row, column, place, duration, return period and DIN 1986. Each part starts
 * with a hyphen. A part is left out when its input is null or the location is of an unknown type.
 * GetFileName picks the pattern by extension and then replaces every character not allowed in file
 * or path names with an underscore.
 */
using System.IO;
using System.Linq;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;

namespace Evdania.Kostra.AlvoRio
{
	public class ReportFilenameGenerator
	{
		static string _pdfFilenameFormat2Seitig = "ALVORIO-2020-Tabellen{0}{1}{2}{3}.pdf";
		static string _pdfFilenameSRI = "ALVORIO-2020-Starkregenindex{0}{1}{2}.pdf";
		static string _regenFilenameFormat = "ALVORIO-2020-Modellregen{0}{1}{2}{3}{4}.dat";

		private static string CreateZeilePart(int zeile) => $"-Z{zeile}";
		private static string CreateSpaltePart(int spalte) => $"-S{spalte}";

		private static string CreateDIN1986Part(bool isDIN1986) => isDIN1986 ? "-DIN1986" : string.Empty;

		/// <summary>
		/// A PLZLocation gives the place name and the postcode, as in "-Ort-Plz12345"; other
		/// location types and null give nothing.
		/// </summary>
		private static string CreateLocationPart(global::AlvoRio.Data.Location loc)
		{
			if (loc is global::AlvoRio.Data.OrtLocation ol)
				return $"-{ol.Name}";
			else if (loc is global::AlvoRio.Data.PLZLocation pl)
				return $"-{pl.RepresentingOrtsname}-Plz{pl.PLZ}";
			return string.Empty;
		}

		private static string CreateDauerstufePart(Dauer dauerstufe) => dauerstufe == null ? string.Empty : $"-D{dauerstufe.DauerMinuten}";

		private static string CreateWKZPart(Wiederkehrzeit wkz) => wkz == null ? string.Empty : $"-T{wkz.Jahre}";

		/// <summary>
		/// The extension is matched without a dot and case-sensitively, and unknown extensions give
		/// an empty name. For example, "pdf" with row 3, column 5 and a place called Ort gives
		/// "ALVORIO-2020-Tabellen-Z3-S5-Ort.pdf", plus "-DIN1986" if requested.
		/// </summary>
		public static string GetFileName(string extension, int zeile, int spalte, Dauer dauer, Wiederkehrzeit wiederkehrzeit, global::AlvoRio.Data.Location location, bool isDIN1986)
		{
			var fileName = string.Empty;
			switch (extension)
			{
				// Both extensions produce the same name, which always ends in .dat. With row 1,
				// column 2, place Ort, 60 minutes and 100 years, the name is
				// "ALVORIO-2020-Modellregen-Z1-S2-Ort-D60-T100.dat".
				case "dat":
				case "reg":
					fileName = GetRegenFileName(zeile, spalte, dauer, wiederkehrzeit, location);
					break;
				case "pdf":
					fileName = GetPDFFileName(zeile, spalte, location, isDIN1986);
					break;
				case "xml":
				case "rrx":
					fileName = GetXMLFileName(extension, zeile, spalte, location, isDIN1986);
					break;
			}

			// This also covers text from place names, so a name such as "A/B" ends up as "A_B".
			var invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
			return invalidChars.Aggregate(fileName, (current, c) => current.Replace(c.ToString(), "_"));
		}

		private static string GetPDFFileName(int zeile, int spalte, global::AlvoRio.Data.Location location, bool isDIN1986)
		{
			return string.Format(_pdfFilenameFormat2Seitig, CreateZeilePart(zeile), CreateSpaltePart(spalte), CreateLocationPart(location), CreateDIN1986Part(isDIN1986));
		}

		/// <summary>
		/// Unlike GetFileName, this method returns the name without replacing invalid characters.
		/// </summary>
		public static string GetSRIFileName(int zeile, int spalte, global::AlvoRio.Data.Location location)
		{
			return string.Format(_pdfFilenameSRI, CreateZeilePart(zeile), CreateSpaltePart(spalte), CreateLocationPart(location));
		}

		private static string GetXMLFileName(string ext, int zeile, int spalte, global::AlvoRio.Data.Location location, bool isDIN1986)
		{
			// Uses the singular Tabelle and keeps the requested extension, so "rrx" gives a name
			// such as "ALVORIO-2020-Tabelle-Z3-S5-Ort.rrx".
			return string.Format("ALVORIO-2020-Tabelle{0}{1}{2}{3}." + ext, CreateZeilePart(zeile), CreateSpaltePart(spalte), CreateLocationPart(location), CreateDIN1986Part(isDIN1986));
		}

		private static string GetRegenFileName(int zeile, int spalte, Dauer dauer, Wiederkehrzeit wiederkehrzeit, global::AlvoRio.Data.Location location)
		{
			return string.Format(_regenFilenameFormat, CreateZeilePart(zeile), CreateSpaltePart(spalte), CreateLocationPart(location), CreateDauerstufePart(dauer), CreateWKZPart(wiederkehrzeit));
		}
	}
}
