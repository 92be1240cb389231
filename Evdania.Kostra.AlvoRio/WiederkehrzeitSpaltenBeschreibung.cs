using System;
using System.IO;
using System.Xml.Serialization;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{
	/// <summary>
	/// Klasse kopiert aus dem schon archivierten Projekt ALVORIO-2010.
	/// </summary>
	public class WiederkehrzeitSpaltenBeschreibung : EvdaniaColumnDescripition
	{
		#region fields

		private static System.Xml.Serialization.XmlSerializer serializer;

		#endregion

		#region Properties - Geerbt von: KostraObject<WiederkehrzeitSpaltenBeschreibung>

		/// <summary>
		/// Gets or sets the WKZ.
		/// </summary>
		/// <value>
		/// The WKZ.
		/// </value>
		[System.ComponentModel.DefaultValue(1.0)]
		public double WKZ { get; set; }

		/// <summary>
		/// Gets or sets the gruppen id.
		/// </summary>
		/// <value>
		/// The gruppen id.
		/// </value>
		public int GruppenId { get; set; }

		#endregion Geerbt von: KostraObject<WiederkehrzeitSpaltenBeschreibung>

		/// <summary>
		/// Initializes a new instance of the <see cref="WiederkehrzeitSpaltenBeschreibung"/> class.
		/// </summary>
		public WiederkehrzeitSpaltenBeschreibung()
		{
			// This must match the DefaultValue of 1.0. XmlSerializer omits WKZ when it equals that
			// value, so the constructor is what makes a missing element read back as 1.0.
			WKZ = 1.0;
		}

		/// <summary>
		/// Created once on first use and reused for every call.
		/// </summary>
		private static System.Xml.Serialization.XmlSerializer Serializer => serializer ?? (serializer = new System.Xml.Serialization.XmlSerializer(typeof(WiederkehrzeitSpaltenBeschreibung)));

		#region Methods

		/// <summary>
		/// Serializes this instance.
		/// </summary>
		/// <returns></returns>
		public virtual string Serialize()
		{
			System.IO.StreamReader reader = null;
			System.IO.MemoryStream stream = null;
			try
			{
				stream = new System.IO.MemoryStream();
				Serializer.Serialize(stream, this);
				// Rewinding is required. Without it, ReadToEnd would return an empty string.
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				reader = new System.IO.StreamReader(stream);
				return reader.ReadToEnd();
			}
			finally
			{
				reader?.Dispose();
				stream?.Dispose();
			}
		}

		/// <summary>
		/// Deserializes the specified XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <param name="obj">The obj.</param>
		/// <param name="exception">The exception.</param>
		/// <returns></returns>
		public static bool Deserialize(string xml, out WiederkehrzeitSpaltenBeschreibung obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = Deserialize(xml);
				return true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}

		/// <summary>
		/// Deserializes the specified XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <param name="obj">The obj.</param>
		/// <returns></returns>
		public static bool Deserialize(string xml, out WiederkehrzeitSpaltenBeschreibung obj)
		{
			System.Exception exception = null;
			return Deserialize(xml, out obj, out exception);
		}

		/// <summary>
		/// Deserializes the specified XML.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns></returns>
		public static WiederkehrzeitSpaltenBeschreibung Deserialize(string xml)
		{
			System.IO.StringReader reader = null;
			try
			{
				reader = new System.IO.StringReader(xml);
				// Throws for null input, malformed XML or a different root element.
				return ((WiederkehrzeitSpaltenBeschreibung)(Serializer.Deserialize(System.Xml.XmlReader.Create(reader))));
			}
			finally
			{
				reader?.Dispose();
			}
		}

		/// <summary>
		/// Saves to file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="exception">The exception.</param>
		/// <returns></returns>
		public virtual bool SaveToFile(string fileName, out System.Exception exception)
		{
			exception = null;
			try
			{
				SaveToFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		/// <summary>
		/// Saves to file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public virtual void SaveToFile(string fileName)
		{
			System.IO.StreamWriter sw = null;
			try
			{
				string xmlString = Serialize();
				System.IO.FileInfo info = new System.IO.FileInfo(fileName);
				sw = info.CreateText();
				sw.WriteLine(xmlString);
				sw.Close();
			}
			finally
			{
				sw?.Dispose();
			}
		}

		/// <summary>
		/// Loads from file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="obj">The obj.</param>
		/// <param name="exception">The exception.</param>
		/// <returns></returns>
		public static bool LoadFromFile(string fileName, out WiederkehrzeitSpaltenBeschreibung obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = LoadFromFile(fileName);
				return true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}

		/// <summary>
		/// Loads from file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="obj">The obj.</param>
		/// <returns></returns>
		public static bool LoadFromFile(string fileName, out WiederkehrzeitSpaltenBeschreibung obj)
		{
			System.Exception exception = null;
			return LoadFromFile(fileName, out obj, out exception);
		}

		/// <summary>
		/// Loads from file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns></returns>
		public static WiederkehrzeitSpaltenBeschreibung LoadFromFile(string fileName)
		{
			System.IO.FileStream fs = null;
			System.IO.StreamReader sr = null;
			try
			{
				// Throws if the file does not exist.
				fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				sr = new System.IO.StreamReader(fs);
				string xmlString = sr.ReadToEnd();
				sr.Close();
				fs.Close();
				return Deserialize(xmlString);
			}
			finally
			{
				fs?.Dispose();
				sr?.Dispose();
			}
		}

		/// <summary>
		/// Gibt stets <c>true</c> zurück.
		/// </summary>
		/// <param name="wiederkehrzeit">The wiederkehrzeit.</param>
		/// <returns>
		///   <c>true</c>.
		/// </returns>
		public bool HasWiederkehrzeit(double wiederkehrzeit)
		{
			// The argument is not evaluated.
			return true;
		}

		#endregion

		/// <summary>
		/// Gets the gruppe.
		/// </summary>
		/// <value>
		/// The gruppe.
		/// </value>
		public Gruppe Gruppe => global::AlvoRio.Data.EnumConversion.GetEnumeration<Gruppe>(GruppenId);

		/// <summary>
		/// Gets the type of the column.
		/// </summary>
		public override Type ColumnType
		{
			get
			{
				// Hoehe and Spende are double and Beschreibung is string. Any other group also
				// falls back to double.
				var columnType = typeof(double);
				switch (Gruppe)
				{
					case Gruppe.Hoehe:
						columnType = typeof(double);
						break;
					case Gruppe.Spende:
						columnType = typeof(double);
						break;
					case Gruppe.Beschreibung:
						columnType = typeof(string);
						break;
				}
				return columnType;
			}
		}

		/// <summary>
		/// Erstellt den Namen der Spalte.
		/// Dieser Name wird sowohl in der .hsb, als auch in der .hsp und in der Datentabelle verwendet und muss deshalb natürlich eindeutig sein.
		/// </summary>
		/// <returns>Den eindeutigen Spaltennamen</returns>
		public override string ColumnName
		{
			get
			{
				// The name depends only on the group and WKZ. Two descriptions with the same pair
				// therefore give the same name.
				return global::AlvoRio.Data.AlvoRio.Data.RegenwerteTabelle.GetColumnName(Gruppe, Wiederkehrzeit.Create(WKZ));
			}
		}

		/// <summary>
		/// Gets the header.
		/// </summary>
		/// <value>
		/// The header.
		/// </value>
		public override string Header
		{
			get
			{
				// The header is the group description, a space, and the return period's string
				// form.
				return global::AlvoRio.Data.EnumConversion.GetGruppenBeschreibung(Gruppe, true) + " " + Wiederkehrzeit.Create(WKZ);
			}
		}

		/// <summary>
		/// Formatierungsstring der Spalte.
		/// </summary>
		public override string Format
		{
			get
			{
				string format;
				switch (Gruppe)
				{
					case Gruppe.Hoehe:
						// Heights and rates are shown with one decimal place, so 12.34 becomes
						// "12.3".
						format = "{0:0.0}";
						break;
					case Gruppe.Spende:
						format = "{0:0.0}";
						break;
					default:
						format = base.Format;
						break;
				}
				return format;
			}
		}

		/// <summary>
		/// Style, der auf die Cellen anzuwenden ist.
		/// </summary>
		public override string CellStyle
		{
			get
			{
				string style;
				switch (Gruppe)
				{
					case Gruppe.Hoehe:
						style = "HoeheStyle";
						break;
					case Gruppe.Spende:
						style = "SpendeStyle";
						break;
					case Gruppe.Beschreibung:
						style = "BeschreibungStyle";
						break;
					// Groups without their own style use base.CellStyle.
					default:
						style = base.CellStyle;
						break;
				}
				return style;
			}
		}

		/// <summary>
		/// Style, der auf den Header anzuwenden ist.
		/// </summary>
		public override string HeaderStyle
		{
			get
			{
				string style;
				switch (Gruppe)
				{
					case Gruppe.Hoehe:
						style = "HoeheHeaderStyle";
						break;
					case Gruppe.Spende:
						style = "SpendeHeaderStyle";
						break;
					case Gruppe.Beschreibung:
						style = "BeschreibungHeaderStyle";
						break;
					default:
						style = base.HeaderStyle;
						break;
				}
				return style;
			}
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		public override int Width
		{
			get
			{
				int breite;
				switch (Gruppe)
				{
					case Gruppe.Hoehe:
						// Numeric groups are 10 wide. Every other group, including Beschreibung,
						// is 16 wide.
						breite = 10;
						break;
					case Gruppe.Spende:
						breite = 10;
						break;
					default:
						breite = 16;
						break;
				}
				return breite;
			}
		}
	}
}
