/*
 * Builds a one-page PDF report for a heavy-rain index (SRI) from values handed to the constructor,
 * which only stores them in fields. CreateEinseitig calls the section builders in a fixed order.
 * Each builder appends render objects to the inherited document body, so the call order is also
 * the top-to-bottom layout of the page. The builders also read state inherited from the base: the
 * document, the KOSTRA location provider, the location name and the remark. After all sections
 * exist, the document is generated and exported as PDF to the given file name.
 */
using Evdania.Libs.KOSTRA2020.Core.Location;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using System;
using System.Globalization;
using C1.C1Preview;
using C1.C1Preview.Export;
using Evdania.Kostra.Common;
using System.Drawing;
using AlvoRio.Data;

namespace Evdania.Kostra.Bericht
{
    /// <summary>
    /// Definiert den Report für die Niederschlagswerte für den SRI
    /// </summary>
    public class SRIReport : C1ReportBase
    {
        /// <summary>
        /// Constructor inputs, stored unchanged and only read later by the section builders.
        /// </summary>
        private double _regenhoehe;
        private int _dauer;
        /// <summary>
        /// Display text for the index value, written as given into the SRI table; it is not derived
        /// from _sriDouble.
        /// </summary>
        private string _sriStr;
        /// <summary>
        /// Numeric index value, used only to draw the SRI graphic, together with _sriRunden.
        /// </summary>
        private double _sriDouble;
        private string _wiederkehrzeit;
        private string _artMessung;
        private string _ortMessung;
        private string _zeitMessung;
        private string _betreiberMessstation;
        private bool _sriRunden;

        /// <summary>
        /// Tiny font for the blank spacer lines between a heading and its table.
        /// </summary>
        protected Font FontSpacing = new Font(FontString, 1.4F);

        protected Font FontUeberschrift3BoldUnderlined = new Font(FontString, 9, FontStyle.Bold | FontStyle.Underline);

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SRIReport"/> Klasse.
        /// </summary>
        /// <param name="regenhoehe"> Regenhöhe</param>
        /// <param name="dauer"> Dauer</param>
        /// <param name="sriStr"> SRI</param>
        /// <param name="sriDouble"> Starkregenindex als Double</param>
        /// <param name="wiederkehrzeit"> Wiederkehrzeit</param>
        /// <param name="artMessung"> Art der Messung</param>
        /// <param name="ortMessung"> Ort der Messung</param>
        /// <param name="zeitMessung"> Zeit der Messung</param>
        /// <param name="betreiberMessstation"> Betreiber der Messstation</param>
        /// <param name="location"> Messstation</param>
        /// <param name="bemerkung"> Bemerkung</param>
        /// <param name="kostraLocationProvider">KOSTRA Location <see cref="KOSTRALocationProvider"/></param>
        /// <param name="sriRunden"> SRI Information wird gerundet angezeigt</param>
        public SRIReport(double regenhoehe, int dauer, string sriStr, double sriDouble, string wiederkehrzeit,
            string artMessung, string ortMessung, string zeitMessung, string betreiberMessstation,
            string location, string bemerkung, KOSTRALocationProvider kostraLocationProvider, bool sriRunden)

            : base(null, kostraLocationProvider, null, null, location, bemerkung, null)
        {
            _regenhoehe = regenhoehe;
            _dauer = dauer;
            _sriStr = sriStr;
            _sriDouble = sriDouble;
            _wiederkehrzeit = wiederkehrzeit;
            _artMessung = artMessung;
            _ortMessung = ortMessung;
            _zeitMessung = zeitMessung;
            _betreiberMessstation = betreiberMessstation;
            _sriRunden = sriRunden;
        }

        /// <summary>
        /// The order of these calls is the page layout, because each step appends to document.Body.
        /// Generate must run after every section has been added and before Export; content added
        /// later would be missing from the PDF.
        /// </summary>
        public override void CreateEinseitig(string strDateiName)
        {
            CreatePageHeader();
            CreateTitle("Starkregenindex (SRI)", "nach Schmitt et al.", false);
            CreateMetaData();
            CreateMetaDataMessung();
            CreateFill();
            CreateSRIText();
            CreateDataArea();
            CreatePageFooter(true);
            CreateUebersichtskarte();
            document.Generate();
            document.Export(strDateiName, ExportProviders.PdfExportProvider);
        }

        private void CreateFill()
        {
            // Three spacer lines by default. Six are used when DIN1986Params is null or has no
            // surcharge. For example, null parameters add six blank RenderText lines before the
            // SRI text.
            int anzZeileb = 3;
            if (DIN1986Params == null || DIN1986Params.Zuschlag == EDIN1986Zuschlag.KeinZuschlag) // damit es mit 8 Tabellenzeilen beginnt, ist das alles leider zur Anzeige notwendig?!
                anzZeileb += 3;
            for (int i = 0; i < anzZeileb; i++)
            {
                //fill the page with an empty text
                RenderText text = new RenderText();
                text.Text = " ";
                document.Body.Children.Add(text);
            }
        }

        /// <summary>
        /// Writes the grid-cell heading, a spacer line and a borderless four-column table; the
        /// isToleranzPage argument is not used here.
        /// </summary>
        protected override void CreateMetaData(bool isToleranzPage = false)
        {
            RenderText textUeberschriftRasterfeld = new RenderText();
            textUeberschriftRasterfeld.Style.Font = FontUeberschrift3BoldUnderlined;
            textUeberschriftRasterfeld.Text = "KOSTRA Rasterfeld";
            document.Body.Children.Add(textUeberschriftRasterfeld);

            //space text
            RenderText textspace = new RenderText();
            textspace.Style.Font = FontSpacing;
            textspace.Text = " ";
            document.Body.Children.Add(textspace);

            //metadata table
            RenderTable table = new RenderTable();
            table.Style.Font = FontUeberschrift3;
            table.Style.GridLines.All = LineDef.Empty;
            table.Width = Unit.Auto;
            table.ColumnSizingMode = TableSizingModeEnum.Manual;
            table.RowSizingMode = TableSizingModeEnum.Manual;

            // The page width and the margins are converted to millimetres. The result is the usable
            // width in mm for the text column.
            double pageWidth = document.PageLayout.PageSettings.Width.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Mm);
            // Column 2 gets the usable width minus 40 mm and 5 mm. For example, 170 mm usable
            // gives 170 − 5 − 40 = 125 mm.
            double breitesenkSpalte = 40;
            double breiteklea = 5;
            double breite = pageWidth - breiteklea - breitesenkSpalte;
            // Widths are formatted with the invariant culture so the "mm" strings get a decimal
            // point, not the comma of a German culture.
            table.Cols[3].Width = breiteklea.ToString(CultureInfo.InvariantCulture) + "mm";
            table.Cols[0].Width = "40.0mm";
            table.Cols[1].Width = "4.0mm";
            table.Cols[2].Width = breite.ToString(CultureInfo.InvariantCulture) + "mm";

            table.Cells[0, 0].Text = "Rasterfeld";
            table.Cells[0, 1].Text = ":";
            table.Cells[0, 2].Text = string.Format("Zeile {0}, Spalte {1}", kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex);
            table.Cells[1, 0].Text = "INDEX_RC";
            table.Cells[1, 1].Text = ":";
            // A null IndexRC is shown as an empty cell instead of being passed on as null.
            table.Cells[1, 2].Text = kostraLocationProvider.IndexRC == null ? "" : kostraLocationProvider.IndexRC;
            // The place-name row is written only for a non-empty location; otherwise row 2 stays
            // blank.
            if (!string.IsNullOrEmpty(this.m_location))
            {
                table.Cells[2, 0].Text = "Ortsname";
                table.Cells[2, 1].Text = ":";
                table.Cells[2, 2].Text = this.m_location;
            }
            // Writing a cell in row 3 makes the table at least four rows long, so a blank line
            // follows the metadata in both cases.
            table.Cells[3, 0].Text = "      ";
            //add table to report
            document.Body.Children.Add(table);
        }

        private void CreateMetaDataMessung()
        {
            //metadata title
            RenderText textUeberschriftMessung = new RenderText();
            textUeberschriftMessung.Style.Font = FontUeberschrift3BoldUnderlined;
            textUeberschriftMessung.Text = "Angaben zum Niederschlag";
            document.Body.Children.Add(textUeberschriftMessung);

            //space text
            RenderText textspace = new RenderText();
            textspace.Style.Font = FontSpacing;
            textspace.Text = " ";
            document.Body.Children.Add(textspace);

            //metadata table
            RenderTable table = new RenderTable();
            table.Style.Font = FontUeberschrift3;
            table.Style.GridLines.All = LineDef.Empty;
            table.Width = Unit.Auto;
            table.ColumnSizingMode = TableSizingModeEnum.Manual;
            table.RowSizingMode = TableSizingModeEnum.Manual;

            double pageWidth = document.PageLayout.PageSettings.Width.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Mm);
            // Here the subtracted first-column width is 35.5 mm instead of 40 mm, so column 2 is
            // wider. For 170 mm usable: 170 − 5 − 35.5 = 129.5 mm.
            double breitesenkSpalte = 35.5;
            double breiteklea = 5;
            double breite = pageWidth - breiteklea - breitesenkSpalte;
            table.Cols[3].Width = breiteklea.ToString(CultureInfo.InvariantCulture) + "mm";
            table.Cols[0].Width = "40.0mm";
            table.Cols[1].Width = "4.0mm";
            table.Cols[2].Width = breite.ToString(CultureInfo.InvariantCulture) + "mm";

            // Rows start at 1, so row 0 stays empty as a gap under the spacer. i grows only when a
            // row is written, so the optional rows close up without gaps. For example, with no
            // time and no place given, the operator lands in row 3.
            int i = 1;
            table.Cells[i, 0].Text = "Niederschlagshöhe [mm]";
            table.Cells[i, 1].Text = ":";
            // "N1" gives one decimal place in the current culture, e.g. 12.345 becomes "12.3" or
            // "12,3".
            table.Cells[i, 2].Text = _regenhoehe.ToString("N1");
            i++;
            table.Cells[i, 0].Text = "Niederschlagsdauer [min]";
            table.Cells[i, 1].Text = ":";
            table.Cells[i, 2].Text = _dauer.ToString();
            i++;
            // Each optional field below is skipped when null or empty. The output order is time,
            // place, operator, type of measurement and then the remark.
            if (!string.IsNullOrEmpty(_zeitMessung))
            {
                table.Cells[i, 0].Text = "Datum, Uhrzeit";
                table.Cells[i, 1].Text = ":";
                table.Cells[i, 2].Text = _zeitMessung;
                i++;
            }

            if (!string.IsNullOrEmpty(_ortMessung))
            {
                table.Cells[i, 0].Text = "Lage, Standort";
                table.Cells[i, 1].Text = ":";
                table.Cells[i, 2].Text = _ortMessung;
                i++;
            }

            if (!string.IsNullOrEmpty(_betreiberMessstation))
            {
                table.Cells[i, 0].Text = "Betreiber (Kontaktdaten)";
                table.Cells[i, 1].Text = ":";
                table.Cells[i, 2].Text = _betreiberMessstation;
                i++;
            }

            if (!string.IsNullOrEmpty(_artMessung))
            {
                table.Cells[i, 0].Text = "Art der Messung";
                table.Cells[i, 1].Text = ":";
                table.Cells[i, 2].Text = _artMessung;
                i++;
            }

            if (!string.IsNullOrEmpty(MBemerkung))
            {
                table.Cells[i, 0].Text = "Bemerkung";
                table.Cells[i, 1].Text = ":";
                TableCell cellBemerkung = table.Cells[i, 2];
                // The remark cell spans five columns from column 2 onward, so a long remark has
                // more room than a single value cell.
                cellBemerkung.SpanCols = 5;
                cellBemerkung.Text = MBemerkung;
                i++;
            }
            //add table to report
            document.Body.Children.Add(table);
        }

        /// <summary>
        /// Puts the index and the return period in a centred, bold, borderless two-row table. The
        /// value column and the unit column are right-aligned, so each value sits next to its unit.
        /// </summary>
        protected void CreateSRIText()
        {
            RenderTable table = new RenderTable();
            table.Style.FlowAlign = FlowAlignEnum.Center;
            table.Style.TextAlignHorz = AlignHorzEnum.Center;
            table.Style.Font = FontUeberschrift1;
            table.Style.FontUnderline = false;
            table.Style.FontBold = true;
            table.Style.GridLines.All = LineDef.Empty;
            table.Width = Unit.Auto;
            table.ColumnSizingMode = TableSizingModeEnum.Manual;
            table.RowSizingMode = TableSizingModeEnum.Manual;
            // Two fixed 16 mm rows and columns of 50 + 20 + 10 = 80 mm keep the block the same
            // size whatever values are shown.
            table.Rows[0].Height = table.Rows[1].Height = "16.0mm";
            table.Cols[0].Width = "50.0mm";
            table.Cols[1].Width = "20.0mm";
            table.Cols[2].Width = "10.0mm";
            table.Cols[1].Style.TextAlignHorz = AlignHorzEnum.Right;
            table.Cols[2].Style.TextAlignHorz = AlignHorzEnum.Right;

            table.Cells[0, 0].Text = "Starkregenindex";
            table.Cells[0, 1].Text = _sriStr;
            table.Cells[0, 2].Text = "[-]";

            table.Cells[1, 0].Text = "Wiederkehrzeit";
            // The return period is shown as the string passed in, with the unit "[a]" in its own
            // column.
            table.Cells[1, 1].Text = _wiederkehrzeit;
            table.Cells[1, 2].Text = "[a]";

           
            document.Body.Children.Add(table);
        }

        private void CreateDataArea()
        {
            // The SRI graphic is drawn 160 mm wide from the numeric index and the rounding flag.
            RenderImage riSRI = new RenderImage();
            riSRI.Width = "160mm";
            riSRI.ZOrder = 1;
            // The helper gets the numeric value, not _sriStr, so the graphic and the table text
            // may differ if the two inputs disagree.
            riSRI.Image = SRIGraphicsHelper.CreateSRIImage(_sriDouble, _sriRunden);
            document.Body.Children.Add(riSRI);

            //create textarea
            RenderArea area = new RenderArea();
            // The caption area stacks its children top to bottom, takes the parent's width and
            // leaves 5 mm below.
            area.Stacking = StackingRulesEnum.BlockTopToBottom;
            area.Style.Spacing.Bottom = "5mm";
            area.Width = "parent";

            //create textfield
            RenderText text = new RenderText();
            // The caption uses the footer font in dark grey, centred, with the base class's top
            // spacing.
            text.Style.Font = FontFuss;
            text.Style.TextColor = Color.FromArgb(64, 64, 64);
            text.Style.TextAlignHorz = AlignHorzEnum.Center;
            text.Style.Spacing.Top = textSpaceTop;
            text.Width = "parent";

            // A fixed credit line for the graphic, shown under the image on every SRI report.
            text.Text =
                "Grafik: Hamburger Starkregenindex in Anlehnung an Schmitt et al., HAMBURG WASSER, A. Kuchenbecker, M. Weidner, 2019";
            area.Children.Add(text);

            //add to document
            document.Body.Children.Add(area);
        }
    }
}
