/*
 * Keeps a list of table layouts, turns it into XML and back through one static XmlSerializer
 * shared by all instances, and reads or writes that XML as a file. Serialize writes into a memory
 * stream and reads it back as text. The file methods build on Serialize and Deserialize, and each
 * bool overload wraps the throwing one, catches any exception and reports it through the out
 * parameter. CreateDefaults fills the list with the three built-in layouts followed by the layouts
 * held in Settings.Default.Schemata. GetSchema and GetSchemaNames only see what has been added, so
 * on a fresh instance they return null and an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Holds all known layouts, built-in ones and user-saved ones from settings. Inside this class,
    /// Tabellenschema refers to the list property, not the type.
    /// </summary>
    public class Tabellenschemata
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; the list starts empty so
        /// CreateDefaults can append at once and GetSchemaNames returns an empty list instead of
        /// throwing.
        /// </summary>
        public Tabellenschemata()
        {
            Tabellenschema=new List<Tabellenschema>();
        }

        public List<Tabellenschema> Tabellenschema { get; set; }

        private static XmlSerializer serializer;
        /// <summary>
        /// Built on first use and reused by every call; because the list property is typed as
        /// List&lt;Tabellenschema&gt;, this serializer also writes and reads the nested layouts.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer==null)
                {
                    serializer = new XmlSerializer(typeof(Tabellenschemata));
                }

                return serializer;
            }
        }


        public virtual string Serialize()
        {
            StreamReader sr = null;
            MemoryStream stream = null;

            try
            {
                stream = new MemoryStream();

                Serializer.Serialize(stream, this);
                // Rewind before reading back; otherwise ReadToEnd starts at the end and returns an
                // empty string.
                stream.Seek(0, SeekOrigin.Begin);

                sr = new StreamReader(stream);
                return sr.ReadToEnd();
            }
            finally
            {
                // The reader is disposed first; the stream is disposed after it, and disposing a
                // MemoryStream a second time has no effect.
                if (sr != null)
                    sr.Dispose();
                if (stream != null)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Never throws. On failure obj is null and exception holds the cause.
        /// </summary>
        public static bool Deserialize(string xml, out Tabellenschemata obj, out Exception exception)
        {
            exception = null;
            // default(Tabellenschemata) is null, so obj is null whenever false is returned.
            obj = default(Tabellenschemata);
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool Deserialize(string xml, out Tabellenschemata obj)
        {
            Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        /// <summary>
        /// Throws on null or malformed XML, and the bool overloads catch this.
        /// </summary>
        public static Tabellenschemata Deserialize(string xml)
        {
            StringReader stringReader = null;
            try
            {
                stringReader = new StringReader(xml);
                return (Tabellenschemata)Serializer.Deserialize(XmlReader.Create(stringReader));
            }
            finally
            {
                if (stringReader != null)
                    stringReader.Dispose();
            }
        }

        /// <summary>
        /// Never throws; on failure it returns false and the cause is in exception.
        /// </summary>
        public virtual bool SaveToFile(string fileName, out Exception exception)
        {
            exception = null;
            try
            {
                SaveToFile(fileName);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// CreateText overwrites an existing file.
        /// </summary>
        public virtual void SaveToFile(string fileName)
        {
            StreamWriter sw = null;
            try
            {
                // The XML is built before the file is opened, so if serialization fails an
                // existing file is not overwritten.
                string xmlString = Serialize();
                FileInfo file = new FileInfo(fileName);
                sw = file.CreateText();
                sw.WriteLine(xmlString);
                sw.Close();
            }
            finally
            {
                if (sw != null)
                    sw.Dispose();
            }
        }

        /// <summary>
        /// Never throws; on a missing file or bad XML obj is null, false is returned and exception
        /// holds the cause.
        /// </summary>
        public static bool LoadFromFile(string fileName, out Tabellenschemata obj, out Exception exception)
        {
            exception = null;
            obj = default(Tabellenschemata);
            try
            {
                obj=Tabellenschemata.LoadFromFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out Tabellenschemata obj)
        {
            Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }


        /// <summary>
        /// FileMode.Open throws if the file does not exist.
        /// </summary>
        public static Tabellenschemata LoadFromFile(string fileName)
        {
            FileStream file = null;
            StreamReader sr = null;
            try
            {
                // The file is opened for reading only, so a read-only file can still be loaded.
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(file);
                string result = sr.ReadToEnd();
                sr.Close();
                file.Close();
                // The whole text is read and the file closed before parsing, so a parse error does
                // not keep the file open.
                return Tabellenschemata.Deserialize(result);
            }
            finally
            {
                // Dispose after the Close calls above is harmless and releases the handles when an
                // exception skipped them.
                if (file != null)
                    file.Dispose();
                if (sr != null)
                    sr.Dispose();
            }
        }
	    /// <summary>
	    /// GetSchema compares these names exactly and case-sensitively.
	    /// </summary>
	    public static string SCHEMA31_NAME = "ALVORIO-2010 (3.1)";
	    public static string SCHEMA32_NAME = "ALVORIO-2010R (3.2)";
	    public static string SCHEMA4x_NAME = "ALVORIO-2020 (4.x)";

	    /// <summary>
	    /// 18 durations from 5 to 4320 minutes, used by both 3.1 and 3.2.
	    /// </summary>
	    private static readonly List<Dauer> Dauerstufen_KOSTRA_31_32 = new List<Dauer>()
	    {
		    Dauer.Create(5),Dauer.Create(10),Dauer.Create(15),Dauer.Create(20),Dauer.Create(30),Dauer.Create(45),
            Dauer.Create(60),Dauer.Create(90),Dauer.Create(120),Dauer.Create(180),Dauer.Create(240),Dauer.Create(360),
            Dauer.Create(540),Dauer.Create(720),Dauer.Create(1080),Dauer.Create(1440),Dauer.Create(2880),Dauer.Create(4320),
	    };

	    /// <summary>
	    /// 8 return periods give 16 columns with both groups shown.
	    /// </summary>
	    private static readonly List<Wiederkehrzeit> Wiederkehrzeiten_KOSTRA_31 = new List<Wiederkehrzeit>()
	    {
			Wiederkehrzeit.Create(1),Wiederkehrzeit.Create(2),Wiederkehrzeit.Create(5),Wiederkehrzeit.Create(10),
            Wiederkehrzeit.Create(20),Wiederkehrzeit.Create(30),Wiederkehrzeit.Create(50),Wiederkehrzeit.Create(100)
	    };

	    /// <summary>
	    /// Same as 3.1 plus 3 years: 9 periods, 18 columns.
	    /// </summary>
	    private static readonly List<Wiederkehrzeit> Wiederkehrzeiten_KOSTRA_32 = new List<Wiederkehrzeit>()
	    {
		    Wiederkehrzeit.Create(1), Wiederkehrzeit.Create(2), Wiederkehrzeit.Create(3), Wiederkehrzeit.Create(5), Wiederkehrzeit.Create(10),
		    Wiederkehrzeit.Create(20), Wiederkehrzeit.Create(30), Wiederkehrzeit.Create(50), Wiederkehrzeit.Create(100)
	    };

        /// <summary>
        /// Appends without clearing, so a second call duplicates every schema. Built-in schemas
        /// come first, so GetSchema returns a built-in one over a saved schema with the same name.
        /// </summary>
        public void CreateDefaults()
        {
            // The flags are set in the initializer before AddWiederkehrzeiten runs, because it
            // reads them to choose the columns; with both true each return period gets a Gruppe1
            // and a Gruppe2 column.
            var schema31 = new Tabellenschema
            {
                Name = SCHEMA31_NAME,
                _zeigeHN = true,
                _zeigeRN = true
            };
	        // 18 duration rows, from 5 to 4320 minutes.
	        schema31.AddDauerstufen(Dauerstufen_KOSTRA_31_32);
            // 8 periods times 2 groups gives 16 columns.
            schema31.AddWiederkehrzeiten(Wiederkehrzeiten_KOSTRA_31);
            Tabellenschema.Add(schema31);

            var schema32 = new Tabellenschema
            {
                Name = SCHEMA32_NAME,
                _zeigeHN = true,
                _zeigeRN = true
            };
            schema32.AddDauerstufen(Dauerstufen_KOSTRA_31_32);
            // 9 periods times 2 groups gives 18 columns; the rows are the same 18 durations as in
            // 3.1.
            schema32.AddWiederkehrzeiten(Wiederkehrzeiten_KOSTRA_32);
            Tabellenschema.Add(schema32);

            var schema4x = new Tabellenschema
            {
                Name = SCHEMA4x_NAME,
                _zeigeHN = true,
                _zeigeRN = true
            };
	        // The 4.x durations and return periods come from the defaults of the KOSTRA2020
	        // library.
	        schema4x.AddDauerstufen(Dauer.DEFAULT_DAUERSTUFEN_41);
            schema4x.AddWiederkehrzeiten(Wiederkehrzeit.DEFAULT_WIEDERKEHRZEITEN_41);
            Tabellenschema.Add(schema4x);

            // Saved layouts are added as they were stored, with whatever columns they had;
            // CreateHeaderDescription rebuilds those columns from Wiederkehrzeiten and the flags.
            // Tabellenschema is a class, so the list holds the same objects as the settings, and a
            // change to them through this list also changes the settings entries.
            foreach (var tabellenschema in Settings.Default.Schemata)
            {
                Tabellenschema.Add(tabellenschema);
            }
        }

        /// <summary>
        /// Returns the live list, so a caller's changes alter this collection.
        /// </summary>
        public List<Tabellenschema> GetSchemas()
        {
            return Tabellenschema;
        }

        public List<string> GetSchemaNames()
        {
            // One name per schema in list order; duplicate names, such as those from calling
            // CreateDefaults twice, stay in the result, and a schema without a name gives null.
            return Tabellenschema.Select(schema => schema.Name).ToList();
        }

        /// <summary>
        /// Returns the first schema with that name, or null if none matches.
        /// </summary>
        public Tabellenschema GetSchema(string name)
        {
            // String == compares by ordinal value, and a null name matches the first schema whose
            // Name is null.
            return Tabellenschema.Where(schema => schema.Name == name).FirstOrDefault();
        }
    }
}
