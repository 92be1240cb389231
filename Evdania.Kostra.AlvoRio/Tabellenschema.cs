/*
 * Holds a table layout made of duration steps and per-return-period column descriptions, and
 * stores it as XML through one XmlSerializer shared by all instances. A schema is filled by
 * AddDauerstufen and AddWiederkehrzeiten. CreateHeaderDescription then rebuilds the columns from
 * the stored Wiederkehrzeiten array and turns them into a header description. The file methods
 * pass text through Serialize and Deserialize. Each operation that throws has a bool overload that
 * returns the exception instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Evdania.Kostra.Common;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.AlvoRio
{
    public class Tabellenschema
    {
        /// <summary>
        /// Creates both lists so that the Add methods can append to a newly built instance straight
        /// away.
        /// </summary>
        public Tabellenschema()
        {
            Dauerstufen = new List<Dauerstufe>();
            SpaltenBeschreibungen = new List<WiederkehrzeitSpaltenBeschreibung>();
        }

        public List<WiederkehrzeitSpaltenBeschreibung> SpaltenBeschreibungen { get; set; }

        public List<Dauerstufe> Dauerstufen { get; set; }

        public string Name { get; set; }

        private static XmlSerializer serializer;
        /// <summary>
        /// The XmlSerializer is built on first access and then reused, both by Serialize on any
        /// instance and by the static Deserialize.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(Tabellenschema));
                }

                return serializer;
            }
        }


        /// <summary>
        /// Writes the XML into memory, rewinds to the start and reads the whole stream back as
        /// text. Without the Seek, ReadToEnd would start at the end of the stream and return
        /// nothing.
        /// </summary>
        public virtual string Serialize()
        {
            StreamReader streamReader = null;
            MemoryStream memoryStream = null;

            try
            {
                memoryStream = new MemoryStream();

                Serializer.Serialize(memoryStream, this);
                memoryStream.Seek(0, SeekOrigin.Begin);

                streamReader = new StreamReader(memoryStream);
                return streamReader.ReadToEnd();
            }
            finally
            {
                if (streamReader != null) streamReader.Dispose();
                if (memoryStream != null) memoryStream.Dispose();
            }
        }

        /// <summary>
        /// Catches any failure, returns false and hands back the exception. In that case obj stays
        /// null.
        /// </summary>
        public static bool Deserialize(string xml, out Tabellenschema obj, out Exception exception)
        {
            exception = null;
            obj = null;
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

        /// <summary>
        /// Same as the overload above, but the caught exception is discarded.
        /// </summary>
        public static bool Deserialize(string xml, out Tabellenschema obj)
        {
            Exception exception = null;
            return Deserialize(xml, out obj, out exception);
        }

        /// <summary>
        /// Throws if the text is not XML that the serializer can map onto Tabellenschema.
        /// </summary>
        public static Tabellenschema Deserialize(string xml)
        {
            StringReader stringReader = null;
            try
            {
                stringReader = new StringReader(xml);
                return ((Tabellenschema)Serializer.Deserialize(XmlReader.Create(stringReader)));
            }
            finally
            {
                if (stringReader != null) stringReader.Dispose();
            }
        }

        /// <summary>
        /// Catches any failure from writing the file and reports it through the return value and
        /// out parameter.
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
        /// FileInfo.CreateText creates the file or overwrites an existing one. WriteLine adds a
        /// line break after the XML.
        /// </summary>
        public virtual void SaveToFile(string fileName)
        {
            StreamWriter streamWriter = null;
            try
            {
                string xmlString = Serialize();
                FileInfo file = new FileInfo(fileName);
                streamWriter = file.CreateText();
                streamWriter.WriteLine(xmlString);
                streamWriter.Close();
            }
            finally
            {
                if (streamWriter != null) streamWriter.Dispose();
            }
        }

        public static bool LoadFromFile(string fileName, out Tabellenschema obj, out Exception exception)
        {
            exception = null;
            obj = default(Tabellenschema);
            try
            {
                obj = Tabellenschema.LoadFromFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out Tabellenschema obj)
        {
            Exception exception = null;
            return LoadFromFile(fileName, out obj, out exception);
        }


        /// <summary>
        /// Reads the entire file as text and passes it to Deserialize(string). A missing file or
        /// bad XML throws.
        /// </summary>
        public static Tabellenschema LoadFromFile(string fileName)
        {
            FileStream file = null;
            StreamReader sr = null;
            try
            {
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(file);
                string result = sr.ReadToEnd();
                sr.Close();
                file.Close();
                return Tabellenschema.Deserialize(result);
            }
            finally
            {
                if (file != null) file.Dispose();
                if (sr != null) sr.Dispose();
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the lists exist before the name and flags are
        /// set.
        /// </summary>
        public Tabellenschema(string name, bool zeigeHN, bool zeigeRN):this(){
            this.Name = name;
            this._zeigeHN = zeigeHN;
            this._zeigeRN = zeigeRN;
        }

        /// <summary>
        /// Appends one Dauerstufe per Dauer, holding its DauerMinuten. Existing entries are kept,
        /// so adding the same durations twice duplicates them.
        /// </summary>
        public void AddDauerstufen(IEnumerable<Dauer> dauerstufen)
        {
            foreach (var dauer in dauerstufen)
            {
                Dauerstufen.Add(new Dauerstufe{Wert = dauer.DauerMinuten});
            }
        }

        /// <summary>
        /// Replaces all column descriptions and stores the years. For each return period it adds a
        /// Hoehe column when _zeigeHN is set, then a Spende column when _zeigeRN is set. For
        /// example, periods 1 and 2 with both flags set give 1/Hoehe, 1/Spende, 2/Hoehe, 2/Spende.
        /// With both flags off there are no columns, but the years are still stored.
        /// </summary>
        public void AddWiederkehrzeiten(IEnumerable<Wiederkehrzeit> wkz)
        {
            SpaltenBeschreibungen.Clear();
            Wiederkehrzeiten = wkz.Select(temp => temp.Jahre).ToArray();
            foreach (var wiederkehrzeit in wkz)
            {
                if (_zeigeHN)
                {
                    AddSpaltenBeschreibung(wiederkehrzeit, Gruppe.Hoehe);
                }
                if (_zeigeRN)
                {
                    AddSpaltenBeschreibung(wiederkehrzeit, Gruppe.Spende);
                }
            }
        }

        /// <summary>
        /// Regenerates the columns from Wiederkehrzeiten using the current flags, so a loaded
        /// schema gets fresh columns. The header starts with a fixed Dauerstufe column followed by
        /// those columns. Wiederkehrzeiten must be set first, because Select on null throws.
        /// </summary>
        public EvdaniaHeaderDescripition CreateHeaderDescription()
        {
            AddWiederkehrzeiten(Wiederkehrzeiten.Select(Wiederkehrzeit.Create));

            var hd = new EvdaniaHeaderDescripition();
            hd.AddColumnDescription("Dauerstufe", typeof(string), string.Empty, null, 12, "DauerStyle", "DauerHeaderStyle");
            hd.AddRange(SpaltenBeschreibungen);
            return hd;
        }

        /// <summary>
        /// Return periods in years. It is a public field, so XmlSerializer writes it and it
        /// survives a save and load.
        /// </summary>
        public double[] Wiederkehrzeiten;

        /// <summary>
        /// Turns on the Spende columns in AddWiederkehrzeiten. It is public, so it round-trips
        /// through XML.
        /// </summary>
        public bool _zeigeRN;

        /// <summary>
        /// Turns on the Hoehe columns in AddWiederkehrzeiten.
        /// </summary>
        public bool _zeigeHN;

        /// <summary>
        /// Builds one column description holding the group's enum value as an int and the return
        /// period in years.
        /// </summary>
        private void AddSpaltenBeschreibung(Wiederkehrzeit wiederkehrzeit, Gruppe gruppe)
        {
            var headerSpalteHN = new WiederkehrzeitSpaltenBeschreibung();
            headerSpalteHN.GruppenId = (int)gruppe;
            headerSpalteHN.WKZ = wiederkehrzeit.Jahre;
            SpaltenBeschreibungen.Add(headerSpalteHN);
        }
    }
}
