/*
 * Holds a single integer Wert and converts it to and from XML text with XmlSerializer, either in
 * memory or through a file. Serialize and Deserialize(string) do the real work. SaveToFile writes
 * the Serialize result to a file, and LoadFromFile reads a whole file and passes its text to
 * Deserialize. Each throwing method has bool-returning overloads that catch any exception and
 * report it through out parameters instead. All these paths share one static XmlSerializer, which
 * is built on first use.
 */
using System;
using System.IO;
using System.Xml;
   
using System.Xml.Serialization;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Klasse kopiert aus dem schon archivierten Projekt ALVORIO-2010.
    /// </summary>
    public class Dauerstufe
    {
        #region fields

        /// <summary>
        /// Shared by every Serialize and Deserialize call of this class; it stays null until the
        /// Serializer property first builds it.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer serializer;

        #endregion

        #region Properties

        #region Geerbt von: KostraObject<Dauerstufe>

        public int Wert { get; set; }

        #endregion Geerbt von: KostraObject<Dauerstufe>

        /// <summary>
        /// Builds the serializer for Dauerstufe on first access and returns that same instance
        /// afterwards.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if ((serializer == null))
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(Dauerstufe));
                }
                return serializer;
            }
        }

        #endregion Properties

        /// <summary>
        /// The XML is first written into a memory stream and then read back as text.
        /// </summary>
        public virtual string Serialize()
        {
            System.IO.StreamReader reader = null;
            System.IO.MemoryStream stream = null;
            try
            {
                stream = new System.IO.MemoryStream();
                Serializer.Serialize(stream, this);
                // The serializer leaves the position at the end of the stream, so without
                // rewinding, ReadToEnd would return an empty string.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                reader = new System.IO.StreamReader(stream);
                return reader.ReadToEnd();
            }
            finally
            {
                if ((reader != null))
                {
                    reader.Dispose();
                }
                if ((stream != null))
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Never throws. On any failure, for instance malformed XML or null input, obj stays null,
        /// the exception is passed out through exception and the result is false.
        /// </summary>
        public static bool Deserialize(string xml, out Dauerstufe obj, out System.Exception exception)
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
        /// Works like the three-argument overload but drops the exception, so the caller only
        /// learns whether it succeeded.
        /// </summary>
        public static bool Deserialize(string xml, out Dauerstufe obj)
        {
            System.Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        public static Dauerstufe Deserialize(string xml)
        {
            System.IO.StringReader reader = null;
            try
            {
                reader = new System.IO.StringReader(xml);
                // Throws if the text is not a valid Dauerstufe document; the cast matches because
                // Serializer is built for this type.
                return ((Dauerstufe)(Serializer.Deserialize(System.Xml.XmlReader.Create(reader))));
            }
            finally
            {
                if ((reader != null))
                {
                    reader.Dispose();
                }
            }
        }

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
        /// CreateText creates the file or overwrites an existing one, and WriteLine adds a line
        /// break after the XML text.
        /// </summary>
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
                if ((sw != null))
                {
                    sw.Dispose();
                }
            }
        }

        public static bool LoadFromFile(string fileName, out Dauerstufe obj, out System.Exception exception)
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

        public static bool LoadFromFile(string fileName, out Dauerstufe obj)
        {
            System.Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }

        public static Dauerstufe LoadFromFile(string fileName)
        {
            System.IO.FileStream fs = null;
            System.IO.StreamReader sr = null;
            try
            {
                // FileMode.Open requires the file to exist, so a missing file throws here, before
                // any XML is parsed.
                fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                sr = new System.IO.StreamReader(fs);
                string xmlString = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                // The whole file is read before parsing, so both streams are already closed when
                // Deserialize runs.
                return Deserialize(xmlString);
            }
            finally
            {
                if ((fs != null))
                {
                    fs.Dispose();
                }
                if ((sr != null))
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// Shows only the number; for example, a Wert of 15 gives "15".
        /// </summary>
        public override string ToString()
        {
            return Wert.ToString();
        }
    }
}
