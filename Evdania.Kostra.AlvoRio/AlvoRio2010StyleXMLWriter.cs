/*
 * Writes the rainfall-depth table of one raster cell to an XML file in an older layout: a prefixed
 * root element, a program block, a KOSTRA metadata block, a data block of depth and yield per
 * duration and return period, and an empty Grunddaten block. The constructor only stores its
 * inputs. WriteXmlFile then calls the section writers in a fixed order. Each writer opens and
 * closes its own element, so the nesting stays balanced. Any error while writing is shown in a
 * message box and reported as false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using Evdania.Kostra.Common;

namespace Evdania.Kostra.AlvoRio
{
    /// <summary>
    /// Writes XML-File from KOSTRATabellen and KOSTRACollection (IEnumerable of KOSTRATabellen), which can be viewed afterwards with KOSTRA-2020.
    /// </summary>
    public class AlvoRio2010StyleXMLWriter
    {
        /// <summary>
        /// Queried with GetNiederschlag once for every duration and return-period pair in the data
        /// section.
        /// </summary>
        private readonly KOSTRATabelle _tabelle;

        /// <summary>
        /// Supplies the raster column and row indices written into the KOSTRA section.
        /// </summary>
        private readonly KOSTRALocationProvider _kostraLocationProvider;

        /// <summary>
        /// Copied into lists by ToList in the constructor, so a lazily evaluated sequence passed in
        /// is enumerated there once and reused on every write.
        /// </summary>
        private readonly List<Dauer> _dauerstufen;
        private readonly List<Wiederkehrzeit> _wiederkehrzeiten;

        /// <summary>
        /// Optional place name; the Ortsname element is only written when this is neither null nor
        /// empty.
        /// </summary>
        private readonly string m_location;
        private readonly string m_description;
        /// <summary>
        /// When null, the DIN1986ZuschlagMethode element is left out; otherwise its ToString text
        /// is written.
        /// </summary>
        private readonly DIN1986Params m_DIN1986Params;
        /// <summary>
        /// Only decides whether the fixed class-factor element is added to the KOSTRA section.
        /// </summary>
        private bool _isFromDIN1986Dialog;

        /// <summary>
        /// Keeps a dot as the decimal separator in durations, return periods and depths, whatever
        /// the machine's locale is.
        /// </summary>
        private readonly CultureInfo _ci = CultureInfo.InvariantCulture;

        /// <summary>
        /// Inputs are not validated here. A null duration or return-period sequence throws at
        /// ToList, while a null table or location provider only fails later inside WriteXmlFile,
        /// where the exception is caught.
        /// </summary>
        public AlvoRio2010StyleXMLWriter(KOSTRATabelle tabelle,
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
            // An exception from opening the file or from any section writer ends in the catch
            // below, so the caller only ever sees true or false.
            try
            {
                using (var xwt = new KostraXmlWriter(strDateiName, Encoding.Default))
                {
                    xwt.Formatting = Formatting.Indented;
                    xwt.WriteStartDocument();
                    // The root carries the solnerex prefix, which is bound by the xmlns attribute
                    // written next.
                    xwt.WriteStartElement("solnerex:solnerex");
                    xwt.WriteAttributeString("xmlns", "solnerex", null, @"http://www.solnerex.de");

                    xwt.WriteStartElement("Programm");
                    xwt.WriteValueWithTag("Programmname", "KOSTRA-SOLNEREX 2020");
                    var ver = HelperClassGeneral.AssemblyFileVersion;
                    xwt.WriteValueWithTag("Programmversion", $"{ver.Major}.{ver.Minor}.{ver.Build}");
                    // DateTime.Now is local time, so the creation stamp carries the writing
                    // machine's clock and zone.
                    xwt.WriteValueWithTag("Erstellungsdatum", DateTime.Now);
                    xwt.WriteEndElement();// Programm

                    // The three sections are sibling children of the root and must come in this
                    // order, because the writer only moves forward.
                    WriteXmlSectionKostra(xwt);

                    WriteXmlSectionDaten(xwt);

                    WriteXmlSectionGrunddaten(xwt);

                    // Closes the solnerex root element.
                    xwt.WriteEndElement();
                    xwt.WriteEndDocument();

                    xwt.Flush();

                    // Reached only after every section has been written and the writer flushed;
                    // the using block still disposes the writer on this path.
                    return true;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is shown; its type and stack trace are lost.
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
            // Holds the source, the remark, a fixed whole-year period, the raster cell, and then
            // the optional place name, class factor and surcharge method.
            xwt.WriteStartElement("KOSTRA");

            xwt.WriteValueWithTag("KOSTRA-Datenquelle", "KOSTRA-SOLNEREX 2020");
            xwt.WriteValueWithTag("KOSTRA-Datenbasis", "1951-2020");
            xwt.WriteValueWithTag("Bemerkung", m_description);

            xwt.WriteValueWithTag("Zeitspanne", "Januar - Dezember");

            xwt.WriteValueWithTag("Rasterfeldspalte", _kostraLocationProvider.SpaltenIndex);
            xwt.WriteValueWithTag("Rasterfeldzeile", _kostraLocationProvider.ZeilenIndex);

            if (!string.IsNullOrEmpty(m_location))
            {
                xwt.WriteValueWithTag("Ortsname", m_location);
            }

            if (_isFromDIN1986Dialog)
            {
                // The class factor is a fixed text, not computed from any input.
                xwt.WriteValueWithTag("Klassenfaktor", "Allgm. Klassenfaktor 1,00");
            }

            if (m_DIN1986Params != null)
            {
                xwt.WriteValueWithTag("DIN1986ZuschlagMethode", m_DIN1986Params.ToString());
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

            // Durations over 4320 minutes (72 hours) are skipped in this layout; a 4320-minute
            // step is still written.
            foreach (var d in _dauerstufen.Where(d => d.DauerMinuten <= 4320))
            {
                xwt.WriteStartElement("D");

                xwt.WriteAttributeString("dauer", d.DauerMinuten.ToString(_ci));
                xwt.WriteAttributeString("einheit", "min");

                foreach (var t in _wiederkehrzeiten)
                {
                    xwt.WriteStartElement("T");
                    // The format shows one to three decimals and drops a leading zero, so 1
                    // becomes "1.0", 0.5 becomes ".5" and 2.3333 becomes "2.333".
                    xwt.WriteAttributeString("a", t.Jahre.ToString("##.0##", _ci));

                    var h = _tabelle.GetNiederschlag(d, t);
                    // F1 rounds to one decimal, so a depth of 12.345 is written as "12.3".
                    xwt.WriteValueWithTag("hN", h.Hoehe.ToString("F1", _ci));
                    xwt.WriteValueWithTag("RN", h.Spende.ToString("F1", _ci));

                    xwt.WriteEndElement();
                }

                xwt.WriteEndElement();
            }

            // END DATEN
            xwt.WriteEndElement();
        }

        /// <summary>
        /// Schreibt den Grunddaten-Teil.
        /// Der Grunddaten-Teil wird leer geschrieben.
        /// </summary>
        /// <param name="xwt"></param>
        private void WriteXmlSectionGrunddaten(KostraXmlWriter xwt)
        {
            // Writes an empty Grunddaten element, which appears in every file this writer
            // produces.
            xwt.WriteStartElement("Grunddaten");
            xwt.WriteEndElement();
        }
    }
}
