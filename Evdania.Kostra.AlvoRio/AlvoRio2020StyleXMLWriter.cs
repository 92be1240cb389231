/*
 * Writes the rainfall-depth table of one raster cell to an XML file in a schema-bound layout: a
 * KOSTRA root with schema version and schema location attributes, a program block, a metadata
 * block and a data block. The root has no prefix, every duration is written with no length limit,
 * and the surcharge goes into a Zuschlag element. Each entry also carries the UC tolerance value
 * next to depth and yield. The constructor only stores its inputs, and WriteXmlFile turns any
 * exception into a message box and a false result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Evdania.Kostra.AlvoRio;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using Evdania.Kostra.Common;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Writes XML-File from KOSTRATabellen and KOSTRACollection (IEnumerable of KOSTRATabellen), which can be viewed afterwards with KOSTRA-2020.
    /// </summary>
    public class AlvoRio2020StyleXMLWriter
    {
        /// <summary>
        /// Queried with GetNiederschlag once for every duration and return-period pair in the data
        /// block.
        /// </summary>
        private readonly KOSTRATabelle _tabelle;

        private readonly KOSTRALocationProvider _kostraLocationProvider;

        /// <summary>
        /// Copied into lists by ToList in the constructor, so a lazy sequence is enumerated only
        /// once.
        /// </summary>
        private readonly List<Dauer> _dauerstufen;
        private readonly List<Wiederkehrzeit> _wiederkehrzeiten;

        /// <summary>
        /// Optional place name; the Ortsname element is skipped when it is null or empty.
        /// </summary>
        private readonly string m_location;
        private readonly string m_description;
        /// <summary>
        /// When null, the Zuschlag element is left out.
        /// </summary>
        private readonly DIN1986Params m_DIN1986Params;
        private bool _isFromDIN1986Dialog;

        /// <summary>
        /// Keeps a dot as the decimal separator whatever the locale is.
        /// </summary>
        private readonly CultureInfo _ci = CultureInfo.InvariantCulture;

        public AlvoRio2020StyleXMLWriter(KOSTRATabelle tabelle,
                                KOSTRALocationProvider kostraLocationProvider,
                                IEnumerable<Dauer> dauerstufen,
                                IEnumerable<Wiederkehrzeit> wiederkehrzeiten,
                                string location, DIN1986Params din1986Params,
                                string description,
                                bool fromDIN1986Dialog = false)
        {
            _tabelle = tabelle;
            _kostraLocationProvider = kostraLocationProvider;

            _dauerstufen = dauerstufen.ToList();
            _wiederkehrzeiten = wiederkehrzeiten.ToList();

            m_location = location;
            m_DIN1986Params = din1986Params;
            m_description = description;

            _isFromDIN1986Dialog = fromDIN1986Dialog;
        }

        /// <summary>
        /// Schreibt XML-File.
        /// </summary>
        /// <param name="strDateiName"></param>
        /// <returns></returns>
        public bool WriteXmlFile(string strDateiName)
        {
            // Any exception from opening the file or writing a section is caught below, so the
            // caller only gets true or false.
            try
            {
                using (var xwt = new KostraXmlWriter(strDateiName, Encoding.Default))
                {
                    xwt.Formatting = Formatting.Indented;
                    xwt.WriteStartDocument();
                    // The root carries the schema version and declares the xsi prefix, which must
                    // be bound before the schema-location attribute that uses it.
                    xwt.WriteStartElement("KOSTRA");
                    // With an empty prefix and a null namespace this writes a plain, unprefixed
                    // attribute.
                    xwt.WriteAttributeString("", "schemaversion", null, "4.1.2");
                    xwt.WriteAttributeString(@"xmlns", "xsi", null, @"http://www.w3.org/2001/XMLSchema-instance");
                    // The schema is named by a relative file name, and elements stay in no
                    // namespace, which matches noNamespaceSchemaLocation.
                    xwt.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, @"KOSTRA-SOLNEREX-XML-2020.xsd");

                    xwt.WriteStartElement("Programm");
                    xwt.WriteValueWithTag("Programmname", "KOSTRA-SOLNEREX 2020");
                    var ver = HelperClassGeneral.AssemblyFileVersion;
                    xwt.WriteValueWithTag("Programmversion", $"{ver.Major}.{ver.Minor}.{ver.Build}");

                    xwt.WriteValueWithTag("Erstellungsdatum", DateTime.Now);
                    xwt.WriteEndElement();// Programm

                    WriteXmlSectionKostra(xwt);

                    WriteXmlSectionDaten(xwt);

                    // Closes the KOSTRA root; the writer works forward, so the sections above must
                    // already be complete.
                    xwt.WriteEndElement();
                    xwt.WriteEndDocument();

                    xwt.Flush();

                    return true;
                }
            }
            catch (Exception e)
            {
                // Only the exception message reaches the user; its type and stack trace are lost.
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Schreibt den Kostra-Teil.
        /// </summary>
        /// <param name="xwt"></param>
        private void WriteXmlSectionKostra(KostraXmlWriter xwt)
        {
            // The metadata element holds no period and no class-factor entry.
            xwt.WriteStartElement("Metadaten");

            xwt.WriteValueWithTag("KOSTRA-Datenquelle", "KOSTRA-SOLNEREX 2020");
            xwt.WriteValueWithTag("KOSTRA-Datenbasis", "1951-2020");
            xwt.WriteValueWithTag("Bemerkung", m_description);
            xwt.WriteValueWithTag("Rasterfeldspalte", _kostraLocationProvider.SpaltenIndex);
            xwt.WriteValueWithTag("Rasterfeldzeile", _kostraLocationProvider.ZeilenIndex);

            if (!string.IsNullOrEmpty(m_location))
            {
                xwt.WriteValueWithTag("Ortsname", m_location);
            }

            if (m_DIN1986Params != null)
            {
                xwt.WriteValueWithTag("Zuschlag", m_DIN1986Params.ToString());
            }
            
            xwt.WriteEndElement();
        }

        /// <summary>
        /// Schreibt den Datenteil.
        /// </summary>
        /// <param name="xwt"></param>
        private void WriteXmlSectionDaten(KostraXmlWriter xwt)
        {
            xwt.WriteStartElement("Daten");

            // Every duration is written, including those over three days.
            foreach (var d in _dauerstufen)
            {
                xwt.WriteStartElement("D");

                xwt.WriteAttributeString("dauer", d.DauerMinuten.ToString(_ci));
                xwt.WriteAttributeString("einheit", "min");

                foreach (var t in _wiederkehrzeiten)
                {
                    xwt.WriteStartElement("T");
                    // One to three decimals with no leading zero, so 0.5 becomes ".5" and 1
                    // becomes "1.0".
                    xwt.WriteAttributeString("a", t.Jahre.ToString("##.0##", _ci));

                    var h = _tabelle.GetNiederschlag(d, t);
                    // F1 rounds to one decimal, so 12.345 becomes "12.3".
                    xwt.WriteValueWithTag("hN", h.Hoehe.ToString("F1", _ci));
                    xwt.WriteValueWithTag("RN", h.Spende.ToString("F1", _ci));
                    // ToleranzwertUC is written with its plain ToString, not with the invariant
                    // culture used for the other values.
                    xwt.WriteValueWithTag("UC", h.ToleranzwertUC.ToString());

                    xwt.WriteEndElement();
                }

                xwt.WriteEndElement();
            }

            // END DATEN
            xwt.WriteEndElement();
        }
    }
}
