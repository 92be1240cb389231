using Evdania.Kostra.Common;
using static Evdania.Kostra.Common.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;

namespace Evdania.Kostra.Bericht {
    /// <summary>
    /// Erzeugung Bericht im Clipboard
    /// </summary>
    public class ClipboardBericht : BasisBericht {
        /// <summary>
        /// Width of the label column in WriteContent; longer names are cut to 18 characters,
        /// shorter ones are padded on the right with spaces.
        /// </summary>
        private readonly int descriptionSize = 18;
        List<int> lstWidths = new List<int>();
        private List<string> lstColumns;
        private List<string> lstTablesWithWrappedColumnHeader = new List<string>();
        private bool firstColumn;

        private StringBuilder bericht;
        private bool wrapColumnHeader;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ClipboardBericht"/> Klasse.
        /// </summary>
        public ClipboardBericht()
            : base(CultureInfo.GetCultureInfo("de-DE")) {
            bericht = new StringBuilder();
        }

        // ermöglicht das Zusammenbrechen der Spaltenüberschrift
        public void AddTableWithColumnHeader(string table) {
            lstTablesWithWrappedColumnHeader.Add(table);
        }

        /// <summary>
        /// Öffnet den Berichtsstream.
        /// </summary>
        /// <returns>
        /// Wahrheitswert, ob die Operation erfolgreich war
        /// </returns>
        public override bool Open() {
            bericht.Clear();
            return true;
        }

        /// <summary>
        /// Schließt den Berichtsstream
        /// </summary>
        public override void Close() {
            // The clipboard only receives the text here, so a report is visible only after Close.
            // The clipboard calls need an STA thread.
            Clipboard.Clear();
            Clipboard.SetText(bericht.ToString());
        }

        #region IBericht Members

        /// <summary>
        /// Schreibt den Kopf des Berichts
        /// </summary>
        /// <param name="reportName">
        /// Name oder Typ des Berichts
        /// </param>
        public override void Start(string reportName) {
            // Berichtsname
            AddLine(reportName);

            // Ueberschrift unterstrichen
            if (reportName.Length > 0) {
                // The underline is one character longer than the title; a title of 10 characters
                // gets 11 '=' characters.
                string s = CreateFormattedOutput("=", reportName.Length + 1, true, false, '=');
                AddLine(s);
            }

            // leerzeile nach dem Kopftext
            bericht.Append(Environment.NewLine);
        }

        /// <summary>
        /// Schreibt den Fuss des Berichts
        /// </summary>
        /// <param name="reportName">
        /// Name oder Typ des Berichts
        /// </param>
        public override void End(string reportName) {
        }

        /// <summary>
        /// Schreibt den Beginn einer neuen Sektion
        /// </summary>
        /// <param name="sectionName">
        ///  Sektion Name
        /// </param>
        public override void StartSection(string sectionName) {
            bericht.Append(Environment.NewLine);
        }

        /// <summary>
        /// Schreibt das Ende einer Sektion
        /// </summary>
        /// <param name="sectionName">
        ///  Sektion Name
        /// </param>
        public override void EndSection(string sectionName) {
            bericht.Append(Environment.NewLine);
        }

        /// <summary>
        /// attrName is only checked for being set; what gets printed after the content is
        /// attrContent, and only when both are non-empty.
        /// </summary>
        public override void WriteContent(string name, string content, string attrName, string attrContent) {
            string s1 = CreateFormattedOutput(name, descriptionSize, false, true, ' ');
            if (string.IsNullOrEmpty(attrName) || string.IsNullOrEmpty(attrContent)) {
                AddLine(s1 + " : " + content);
            } else {
                AddLine(s1 + " : " + content + " " + attrContent);
            }
        }

        /// <summary>
        /// Schreibt eine Berichtskommentar.
        /// </summary>
        /// <param name="comment">Kommentar.</param>
        public override void WriteComment(string comment) {
            AddLine(comment);
        }

        /// <summary>
        /// Schreibt einen Wert ohne Bezeichnung
        /// </summary>
        /// <param name="content">
        /// Wert
        /// </param>
        public override void WriteNoValueContent(string content) {
        }

        // Tabelle
        /// <summary>
        /// Initialisiert den Beginn der Tabelle.
        /// </summary>
        /// <param name="tableName">
        /// Name der Tabelle
        /// </param>
        /// <param name="headerDescription">
        /// Tabellenkopf Bezeichnungen
        /// </param>
        protected override void StartTable(string tableName,
            EvdaniaHeaderDescripition headerDescription) {
            // The wrap state lasts until EndTable. lstColumns is only allocated for tables that
            // were registered through AddTableWithColumnHeader beforehand.
            if (lstTablesWithWrappedColumnHeader.Contains(tableName)) {
                wrapColumnHeader = true;
                lstColumns = new List<string>();
            }
        }

        /// <summary>
        /// Initialisiert das Ende der Tabelle.
        /// </summary>
        /// <param name="tableName">
        /// Name der Tabelle
        /// </param>
        protected override void EndTable(string tableName) {
            // Passing false writes no collected header line; it only resets the first-column flag
            // for whatever follows.
            WriteLine(false);
            lstWidths.Clear();
            if (wrapColumnHeader) {
                wrapColumnHeader = false;
                lstColumns = null;
            }
        }

        /// <summary>
        /// Initialisiert den Beginn des Tabellenkopfs.
        /// </summary>
        protected override void StartTableHeader() {
            firstColumn = true;
        }

        /// <summary>
        /// Initialisiert das Ende des Tabllenkopfs.
        /// </summary>
        protected override void EndTableHeader() {
            // Ends the first header line before the second line, if any, is written.
            bericht.Append(Environment.NewLine);
            WriteLine(true);
        }

        /// <summary>
        /// Initialisiert den Beginn eines Datensatzes.
        /// </summary>
        protected override void StartRow() {
            firstColumn = true;
        }

        /// <summary>
        /// Initialisiert das Ende eines Datensatzes.
        /// </summary>
        protected override void EndRow() {
            bericht.Append(Environment.NewLine);
        }

        /// <summary>
        /// Schreibt eine Spaltenüberschrift.
        /// </summary>
        /// <param name="desc">
        /// Definition der Tabellenspalte
        /// </param>
        protected override void WriteColumnHeader(EvdaniaColumnDescripition desc) {
            HorizontalAlignment alignment = GetAlignement(desc);
            if (wrapColumnHeader) {
                string part1;
                string part2;
                // Only the first space splits the header. "Dauer in min" gives "Dauer" on the
                // first header line and "in min" on the second.
                bool doSplit = Split(desc.Header, ' ', out part1, out part2);
                if (doSplit) {
                    WriteCell(desc, part1, alignment);
                    part2 = CreateFormattedOutput(part2, desc.Width, alignment, ' ');
                } else {
                    // A header with no space leaves a blank cell on the first line and goes wholly
                    // into the second line, so both lines keep the same column count.
                    WriteCellContent(" ", desc.Width, false, true);
                    part2 = CreateFormattedOutput(desc.Header, desc.Width, alignment, ' ');
                }
                // The second header lines are collected here and written out in WriteLine(true)
                // when the header ends.
                lstColumns.Add(part2);
            } else {
                WriteCell(desc, desc.Header, alignment);
            }
            lstWidths.Add(desc.Width);
        }

        /// <summary>
        /// Schreibt eine Zelle einer Tabellenseite.
        /// </summary>
        /// <param name="desc">Definition der Tabellenspalte.</param>
        /// <param name="content">Zelleninhalt.</param>
        /// <param name="alignment">Aufteilung Alignment.</param>
        protected override void WriteCell(EvdaniaColumnDescripition desc, string content,
            HorizontalAlignment alignment) {
            bool padLeft;
            bool padRight;
            GetAlignement(alignment, out padLeft, out padRight);
            WriteCellContent(content, desc.Width, padLeft, padRight);
        }
        #endregion

        /// <summary>
        /// Schreibt die Spaltenüberschriften
        /// </summary>
        /// <param name="header">
        /// Wahrheitswert, ob der Tabellenkopf abgeschlossen wird.
        /// </param>
        private void WriteLine(bool header) {
            // Non-short-circuit & on two bools; lstColumns is only read when wrapping is active,
            // and in that case StartTable has set it.
            if (wrapColumnHeader & header) {
                firstColumn = true;
                foreach (string s in lstColumns) {
                    // The cells are already padded to their column width, so s.Length keeps them
                    // unchanged.
                    AddCell(s, s.Length, false, true, ' ', '\t');
                }
                bericht.Append(Environment.NewLine);
            }
            // Reset so the next row starts without a leading delimiter.
            firstColumn = true;
        }

        /// <summary>
        /// Schreibt eine Zelle.
        /// </summary>
        /// <param name="content">
        /// Zelleninhalt.
        /// </param>
        /// <param name="width">
        /// Spaltenbreite.
        /// </param>
        /// <param name="padLeft">
        /// Aufteilung links.
        /// </param>
        /// <param name="padRight">
        /// Aufteilung rechts.
        /// </param>
        private void WriteCellContent(string content, int width, bool padLeft, bool padRight) {
            AddCell(content, width, padLeft, padRight, ' ', '\t');
        }

        /// <summary>
        /// Fügt eine Zelle hinzu.
        /// </summary>
        /// <param name="content">Zelleninhalt.</param>
        /// <param name="width">Spaltenbreite.</param>
        /// <param name="padLeft"> Aufteilung links.</param>
        /// <param name="padRight"> Aufteilung rechts.</param>
        /// <param name="paddingChar">Füllzeichen.</param>
        /// <param name="delimiter">Zeichen zur Trennung.</param>
        private void AddCell(string content, int width, bool padLeft, bool padRight, char paddingChar, char delimiter) {
            // Cells are separated by " \t ", i.e. padding, tab, padding. The first cell of a line
            // gets no separator, so the tab count equals the column count minus one.
            if (firstColumn) {
                firstColumn = false;
            } else {
                bericht.Append($"{paddingChar}{delimiter}{paddingChar}");
            }
            string s1 = CreateFormattedOutput(content, width, padLeft, padRight, paddingChar);
            bericht.Append(s1);
        }

        /// <summary>
        /// Adds a line of text to the edited text buffer.
        /// </summary>
        /// <param name="content">The content to add.</param>
        private void AddLine(string content) {
            bericht.Append(content);
            bericht.Append(Environment.NewLine);
        }

        /// <summary>
        /// Teilt einen String anhand des Trennzeichens.
        /// </summary>
        /// <param name="content">Zu teilender String.</param>
        /// <param name="separator">Trennzeichen</param>
        /// <param name="firstPart">Teil vor dem ersten Trennzeichen</param>
        /// <param name="secondPart">Teil nach dem ersten Trennzeichen</param>
        /// <returns>
        /// Wahrheitswert, ob das Teilen erfolgreich war
        /// </returns>
        private static bool Split(string content, char separator, out string firstPart, out string secondPart) {
            bool result = false;
            // Returns false and empty parts when there is no separator; callers then use the whole
            // string.
            int index = content.IndexOf(separator);
            if (index != -1) {
                result = true;
                firstPart = content.Substring(0, index);
                secondPart = content.Substring(index + 1);
            } else {
                firstPart = string.Empty;
                secondPart = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Formatiert den Inhalt.
        /// </summary>
        /// <param name="content">Zelleninhalt.</param>
        /// <param name="width">Spaltenbreite.</param>
        /// <param name="alignment">Alignment.</param>
        /// <param name="paddingChar">Füllzeichen.</param>
        /// <returns>
        /// Formatierte Inhalt
        /// </returns>
        private static string CreateFormattedOutput(string content, int width,
            HorizontalAlignment alignment, char paddingChar) {
            bool padLeft;
            bool padRight;
            GetAlignement(alignment, out padLeft, out padRight);
            return CreateFormattedOutput(content, width, padLeft, padRight, paddingChar);
        }

        /// <summary>
        /// Formatiert den Inhalt.
        /// </summary>
        /// <param name="content">
        /// Zelleninhalt
        /// </param>
        /// <param name="width">
        /// Spaltenbreite
        /// </param>
        /// <param name="padLeft">
        /// Aufteilung links
        /// </param>
        /// <param name="padRight">
        /// Aufteilung rechts
        /// </param>
        /// <param name="paddingChar">
        /// Füllzeichen
        /// </param>
        /// <returns>
        /// Formatierte Inhalt
        /// </returns>
        private static string CreateFormattedOutput(string content, int width,
            bool padLeft, bool padRight, char paddingChar) {
            string result;
            // Content longer than the width is truncated, never wrapped; a negative width makes
            // Substring throw.
            int diff = width - content.Length;
            if (diff < 0) {
                result = content.Substring(0, width);
            } else if (diff == 0) {
                result = content;
            } else if ((padLeft) && (padRight)) {
                // With centering, the odd leftover character goes to the left side. Content "ab"
                // in width 5 gives diff 3, half 1, PadLeft(4) " ab", then PadRight(5) " ab ".
                int half = diff / 2;
                result = content.PadLeft(width - half, paddingChar).PadRight(width, paddingChar);
            } else if (padLeft) {
                result = content.PadLeft(width, paddingChar);
            } else {
                result = content.PadRight(width, paddingChar);
            }
            return result;
        }

        /// <summary>
        /// Berechnet das Alignment.
        /// </summary>
        /// <param name="alignment">
        /// Ausrichtung
        /// </param>
        /// <param name="padLeft">
        /// Aufteilung links
        /// </param>
        /// <param name="padRight">
        /// Aufteilung rechts
        /// </param>
        private static void GetAlignement(HorizontalAlignment alignment, out bool padLeft, out bool padRight) {
            switch (alignment) {
                case HorizontalAlignment.Left:
                    padLeft = false;
                    padRight = true;
                    break;
                case HorizontalAlignment.Right:
                    padLeft = true;
                    padRight = false;
                    break;
                case HorizontalAlignment.Center:
                    padLeft = true;
                    padRight = true;
                    break;
                // Unknown values fall back to left alignment and are logged, so no cell is left
                // without padding.
                default:
                    padLeft = false;
                    padRight = true;
                    Log.Error("Unbekanntes Alignement" + alignment.ToString());
                    break;
            }
        }
    }
}
