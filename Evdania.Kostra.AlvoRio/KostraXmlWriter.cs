using System;
using System.Globalization;
using System.Text;
using System.Xml;


namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// An XmlTextWriter that writes each value as its own element, indented with one tab per level.
    /// </summary>
    public class KostraXmlWriter : XmlTextWriter
    {
		#region Constructor

		/// <summary>
		/// Erstellt Instanz meiner Klasse.
		/// </summary>
		public KostraXmlWriter(string DateiName, Encoding enc) :
		  base(DateiName, enc)
		{

			Indentation = 1;
			Formatting = Formatting.Indented;
			IndentChar = '\t';
		}

		#endregion


		/// <summary>
		/// A null value writes nothing at all, not even an empty element.
		/// </summary>
		public void WriteValueWithTag(string strTag, double? dValue, int totalDig, int fracDig)
		{
			if (dValue.HasValue)
			{
				WriteValueWithTag(strTag, dValue.Value, totalDig, fracDig);
			}
		}


		/// <summary>
		/// Builds a composite format with fracDig decimal places. For example, fracDig 2 gives
		/// "{0:0.00}".
		/// </summary>
		private string GetFormatString(int totalDig, int fracDig)
		{
			string strFormat = "{0:0.";
			for (int ii = 0; ii < fracDig; ii++)
			{
				strFormat += "0";
			}
			strFormat += "}";

			return strFormat;
		}

		public void WriteValueWithTag(string strTag, double? dValue)
		{
			if (dValue.HasValue)
			{
				WriteValueWithTag(strTag, dValue.Value);
			}
		}

		public void WriteValueWithTag(string strTag, double dValue)
		{
			base.WriteStartElement(strTag);
			// Invariant culture keeps '.' as the decimal separator regardless of the thread
			// culture.
			WriteValue(dValue.ToString(CultureInfo.InvariantCulture));
			base.WriteEndElement();
		}

		/// <summary>
		/// Schreibt einen double-Wert in der Form XX.YY mit dem Markup <tag></tag>.
		/// Falls der double-Wert nicht ermittelt werden kann, wird nichts geschrieben.
		/// </summary>
		/// <param name="strTag">Der Name des Tag.</param>
		/// <param name="dValue">Der zu schreibende Wert.</param>
		/// <param name="totalDig">Anzahl der TotalDigits.</param>
		/// <param name="fracDig">Anzahl der FracDigits.</param>
		public void WriteValueWithTag(string strTag, double dValue, int totalDig, int fracDig)
		{
			// double.MaxValue means "no value" here, and no element is written.
			if (dValue != double.MaxValue)
			{
				base.WriteStartElement(strTag);
				string strValue0 = string.Format(CultureInfo.InvariantCulture, GetFormatString(totalDig, fracDig), dValue);
				// The value is cut to totalDig digits plus the point (and the sign of a negative
				// value) only if dropping at most fracDig characters is enough; a point left last is
				// dropped too. This is truncation, not rounding. With totalDig 4 and fracDig 2,
				// 123.456 becomes "123.46" and then "123.4", -12.346 stays "-12.35", 1234.5 becomes
				// "1234". 12345.67 stays "12345.67".
				int maxLength = totalDig + 1 + (strValue0.StartsWith("-") ? 1 : 0);
				if ((strValue0.Length > maxLength) && (((strValue0.Length - fracDig) <= maxLength)))
				{
					// Wird es geprühft, ob der Wert auf totalDig Ziffern gekürzt werden kann.
					strValue0 = strValue0.Substring(0, maxLength).TrimEnd('.');
				}
				base.WriteValue(strValue0);
				base.WriteEndElement();
			}
		}

		public void WriteValueWithTag(string strTag, int iValue, int totalDig)
		{
			base.WriteStartElement(strTag);
			base.WriteValue(iValue);
			base.WriteEndElement();
		}

		public void WriteValueWithTag(string strTag, int iValue)
		{
			base.WriteStartElement(strTag);
			base.WriteValue(iValue);
			base.WriteEndElement();
		}

		/// <summary>
		/// A null value writes nothing.
		/// </summary>
		public void WriteValueWithTag(string strTag, int? iValue, int totalDig)
		{
			if (iValue != null)
			{
				WriteValueWithTag(strTag, iValue.Value);
			}
		}

		public void WriteValueWithTag(string strTag, string strValue)
		{
			// A null or empty tag writes nothing. strValue itself is not checked.
			if (string.IsNullOrEmpty(strTag)) return;

			base.WriteStartElement(strTag);
			base.WriteValue(strValue);
			base.WriteEndElement();
		}

		public void WriteValueWithTag(string strTag, string strValue, int length)
		{
			base.WriteStartElement(strTag);
			// Strings longer than length keep only their first length characters.
			if (strValue.Length > length)
			{
				base.WriteValue(strValue.Substring(0, length));
			}
			else
			{
				base.WriteValue(strValue);
			}
			base.WriteEndElement();
		}

		public void WriteValueWithTag(string strTag, DateTime dtValue)
		{
			base.WriteStartElement(strTag);
			// The value is converted to UTC, which the 'Z' suffix states.
			this.WriteValue(string.Format("{0:yyyy}-{0:MM}-{0:dd}T{0:HH}:{0:mm}:{0:ss}Z", dtValue.ToUniversalTime()));
			base.WriteEndElement();
		}

		public void WriteValueWithTag(string strTag, bool bValue)
		{
			base.WriteStartElement(strTag);
			base.WriteValue(bValue);
			base.WriteEndElement();
		}

    }
}
