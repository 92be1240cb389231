/*
 * Builds a PDF report for one model rain at a KOSTRA grid cell: header, title, a metadata table, a
 * chart image with a table of interval rain heights, a footer and an overview map. MakeDocument
 * first stores its run values in fields, because CreateMetaData is an override with a fixed
 * signature and takes no arguments for them. CreateMetaData and CreateDataArea each add their
 * elements to document.Body, so their place in MakeDocument fixes their place on the page. The
 * document is generated and then exported as PDF to the given file name.
 */
using C1.C1Preview;
using C1.C1Preview.Export;
using Evdania.Kostra.Common;
using AlvoRio.Data;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Evdania.Kostra.Bericht
{
    /// <summary>
    /// Modellregen Bericht für einen Punkt
    /// </summary>
    public class ModelRegenReport : C1ReportBase
    {
        /// <summary>
        /// These fields hold the values of the latest MakeDocument call. Nothing else sets them, so
        /// CreateMetaData only prints meaningful values when it runs from MakeDocument.
        /// </summary>
        private Dauer dauer;
        private Wiederkehrzeit wkz;
        private double dauerPerInterval;
        private string gesamtRegenhoehe;
        private string modellregenTyp;

        /// <summary>
        /// Only forwards its arguments to C1ReportBase, passing null as the first base argument.
        /// </summary>
        public ModelRegenReport(KOSTRALocationProvider kostraLocationProvider,
            IEnumerable<Dauer> dauerstufen, IEnumerable<Wiederkehrzeit> wiederkehrzeiten,
            string location, string strBemerkung, DIN1986Params din1986Params)
            : base(null, kostraLocationProvider, dauerstufen, wiederkehrzeiten, location, strBemerkung, din1986Params)
        {
        }

        /// <summary>
        /// strDateiName is the target path of the PDF export. The image appears above the interval
        /// table, and every item of dataGrid must be a ModelRegenZeile.
        /// </summary>
        public void MakeDocument(System.Drawing.Image image, DataGrid dataGrid, string strDateiName,
            Dauer dauer, Wiederkehrzeit wkz, double dauerPerInterval,
            string gesamtRegenhoehe, string modellregenTyp)
        {
            // The fields must be assigned before CreateMetaData runs, because it reads them
            // instead of parameters.
            this.dauer = dauer;
            this.wkz = wkz;
            this.dauerPerInterval = dauerPerInterval;
            this.gesamtRegenhoehe = gesamtRegenhoehe;
            this.modellregenTyp = modellregenTyp;

            // The page order follows this call order: metadata first, then the image and table,
            // then footer and overview map.
            CreatePageHeader();
            CreateTitle("Modellregen", string.Empty);
            CreateMetaData();
            CreateDataArea(image, dataGrid);
            CreatePageFooter(true);
            CreateUebersichtskarte();
            document.Generate();
            document.Export(strDateiName, ExportProviders.PdfExportProvider);
        }

        /// <summary>
        /// Single-page output is not offered for this report; callers must use MakeDocument.
        /// </summary>
        public override void CreateEinseitig(string strDateiName) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The table has six columns in two label/colon/value groups. Only row 0 fills the
        /// right-hand group; every later row uses only the left group. isToleranzPage only hides
        /// the surcharge row and its note.
        /// </summary>
        protected override void CreateMetaData(bool isToleranzPage = false)
        {
            RenderTable table = new RenderTable();
            //metadata table
            table.Style.Font = FontUeberschrift3;
            table.Style.GridLines.All = LineDef.Empty;
            table.Width = Unit.Auto;
            table.ColumnSizingMode = TableSizingModeEnum.Manual;
            table.RowSizingMode = TableSizingModeEnum.Manual;
            // As in SRIReport, the page width and the margins are converted to millimetres.
            double pageWidth = document.PageLayout.PageSettings.Width.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Mm);
            // For a usable width of 170 mm, each value column is 170 / 2 - 2 - 35.5 = 47.5 mm
            // wide.
            double breitesenkSpalte = 35.5;
            double breiteklea = 2;
            // Two label/value pairs share the width, so each value column gets half the page minus
            // the label and colon columns.
            double breite = (pageWidth / 2) - breiteklea - breitesenkSpalte;
            table.Cols[0].Width = table.Cols[3].Width = "35.5mm";
            table.Cols[1].Width = table.Cols[4].Width = "2.0mm";
            // The interpolation formats breite with the current culture.
            table.Cols[2].Width = table.Cols[5].Width = $"{breite}mm";

            //metadata
            bool mitName = !string.IsNullOrEmpty(this.m_location);

            table.Cells[0, 0].Text = "Rasterfeld";
            table.Cells[0, 1].Text = ":"; 
            table.Cells[0, 2].Text = string.Format("Zeile {0}, Spalte {1}", kostraLocationProvider.ZeilenIndex, kostraLocationProvider.SpaltenIndex);
            
            table.Cells[0, 3].Text = "INDEX_RC";
            table.Cells[0, 4].Text = ":";
            // A missing IndexRC is shown as an empty cell rather than as an error.
            table.Cells[0, 5].Text = kostraLocationProvider.IndexRC == null ? "" : kostraLocationProvider.IndexRC;

            // The row counter makes the "Ortsname" row optional without leaving an empty row.
            int i = 1;
            if (mitName)
            {
                table.Cells[i, 0].Text = "Ortsname";
                table.Cells[i, 1].Text = ":";
                table.Cells[i, 2].Text = m_location;
                i++;
            }
            // A row with only blank text in the label cell separates the location rows from the
            // model rain rows.
            table.Cells[i, 0].Text = "      ";
            i++;

            table.Cells[i, 0].Text = "Modellregentyp";
            table.Cells[i, 1].Text = ":";
            table.Cells[i, 2].Text = modellregenTyp;
            i++;

            table.Cells[i, 0].Text = "Regendauer";
            table.Cells[i, 1].Text = ":";
            table.Cells[i, 2].Text = dauer.ToString();
            i++;

            table.Cells[i, 0].Text = "Wiederkehrzeit";
            table.Cells[i, 1].Text = ":";
            table.Cells[i, 2].Text = wkz.ToString();
            i++;

            table.Cells[i, 0].Text = "Intervalldauer";
            table.Cells[i, 1].Text = ":";
            // The interval length is printed with default double formatting in the current
            // culture, with no fixed number of decimals, followed by the unit.
            table.Cells[i, 2].Text = dauerPerInterval.ToString() + " min";
            i++;

            table.Cells[i, 0].Text = "Gesamtregenhöhe";
            table.Cells[i, 1].Text = ":";
            // gesamtRegenhoehe arrives already formatted as text; only the unit is appended here.
            table.Cells[i, 2].Text = gesamtRegenhoehe + " mm";
            i++;

            // The surcharge row and the note below it use the same condition and are shown only on
            // the normal page, not on the tolerance page.
            if (DIN1986Params != null && DIN1986Params.Zuschlag != EDIN1986Zuschlag.KeinZuschlag && !isToleranzPage)
            {
                table.Cells[i, 0].Text = "Zuschlag";
                table.Cells[i, 1].Text = ":";
                // The surcharge text comes from DIN1986Params.ToString.
                table.Cells[i, 2].Text = DIN1986Params.ToString();
                i++;
            }

            // The last row is blank spacing. i is not incremented, so it is the final row of the
            // table.
            table.Cells[i, 0].Text = "      ";

            // Tabelle schreiben
            document.Body.Children.Add(table);

            // This repeats the surcharge condition so the note appears exactly when the Zuschlag
            // row was written.
            if (DIN1986Params != null && DIN1986Params.Zuschlag != EDIN1986Zuschlag.KeinZuschlag && !isToleranzPage)
            {
                //metadata text
                RenderText text = new RenderText();
                text.Style.Font = FontUeberschrift3;
                text.Style.Spacing.Top = "0.3cm";
                text.Style.Spacing.Bottom = "0.2cm";
                text.Width = "14.0cm";
                text.Text = "Die angezeigten Werte enthalten den gewählten Zuschlag auf die SOLNEREX-Ausgangswerte.";
                document.Body.Children.Add(text);
                // A RenderText holding a single space adds an empty line after the note.
                RenderText text2 = new RenderText();
                text2.Text = " ";
                document.Body.Children.Add(text2);
            }
        }

        /// <summary>
        /// Adds the chart image, then a table with one header row and one row per grid item, in
        /// grid order.
        /// </summary>
        private void CreateDataArea(System.Drawing.Image image, DataGrid dataGrid)
        {
            RenderImage ri = new RenderImage();
            ri.Image = image;
            ri.Height = "70mm";
            ri.Style.ImageAlign.AlignHorz = ImageAlignHorzEnum.Center;
            ri.Style.Padding.Left = "47mm";
            document.Body.Children.Add(ri);

            // Block stacking places the table below the image instead of beside it.
            RenderTable table = new RenderTable();
            table.Stacking = StackingRulesEnum.BlockTopToBottom;
            table.Style.Padding.Top = "1cm";
            table.Style.Font = FontUeberschrift3;
            table.Style.GridLines.All = base.GridLines;
            table.Width = Unit.Auto;
            table.ColumnSizingMode = TableSizingModeEnum.Manual;
            table.RowSizingMode = TableSizingModeEnum.Manual;
            // Row 0 is repeated as the table header on every page the table breaks onto.
            table.RowGroups[0, 1].PageHeader = true;
            // The header row gets the base class's head color; data rows alternate between that
            // color and white.
            table.RowGroups[0, 1].Style.BackColor = base.HeadColor;

            //column width for new table
            table.Cols[0].Width = "16.0mm";
            table.Cols[1].Width = "15mm";
            table.Cols[2].Width = "15.0mm";
            table.Cols[3].Width = "33.0mm";

            // The header texts contain a line break between label and unit, so the header row is
            // given a fixed height for two lines.
            table.Rows[0].Height = "8mm";

            TableCell cell = table.Cells[0, 0];
            cell.Text = "Intervall";
            cell.Style.TextAlignHorz = AlignHorzEnum.Center;
            cell.Style.TextAlignVert = AlignVertEnum.Center;
            cell.Style.GridLines.Bottom = base.GridLines;

            cell = table.Cells[0, 1];
            // The \r\n puts the unit on its own line below the label.
            cell.Text = "von \r\n [min]";
            cell.Style.TextAlignHorz = AlignHorzEnum.Center;
            cell.Style.TextAlignVert = AlignVertEnum.Center;
            cell.Style.GridLines.Bottom = base.GridLines;

            cell = table.Cells[0, 2];
            cell.Text = "bis \r\n [min]";
            cell.Style.TextAlignHorz = AlignHorzEnum.Center;
            cell.Style.TextAlignVert = AlignVertEnum.Center;
            cell.Style.GridLines.Bottom = base.GridLines;

            cell = table.Cells[0, 3];
            cell.Text = "Niederschlagshöhe \r\n [mm]";
            cell.Style.TextAlignHorz = AlignHorzEnum.Center;
            cell.Style.TextAlignVert = AlignVertEnum.Center;
            cell.Style.GridLines.Bottom = base.GridLines;

            // An empty grid produces a table with only the header row.
            for (int rowIndex = 0; rowIndex < dataGrid.Items.Count; rowIndex++)
            {
                // The cast assumes that every grid item is a ModelRegenZeile; any other item type
                // throws.
                ModelRegenZeile tableItem = (ModelRegenZeile)dataGrid.Items[rowIndex];

                // Example for column 3: a Hoehe of 0.456 rounds to 0.46 and prints as 0.46 with
                // m_ci's decimal separator. The pattern "##0.00" always gives two decimals and at
                // least one integer digit.
                for (int colIndex = 0; colIndex < 4; colIndex++)
                {
                    // Data rows are offset by one because row 0 is the header.
                    cell = table.Cells[rowIndex + 1, colIndex];
                    // Rows are striped: even data rows get the header color.
                    cell.Style.BackColor = (rowIndex % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                    if (colIndex == 0)
                    {
                        cell.Text = tableItem.Nummer.ToString();
                    }
                    else if (colIndex == 1)
                    {
                        // Start and Ende get exactly one decimal, so 5 prints as 5.0 with m_ci's
                        // decimal separator.
                        cell.Text = tableItem.Start.ToString("F1", m_ci);
                    }
                    else if (colIndex == 2)
                    {
                        cell.Text = tableItem.Ende.ToString("F1", m_ci);
                    }
                    else if (colIndex == 3)
                    {
                        // Rounded to two decimals before formatting, with m_ci so the decimal
                        // separator matches the report culture.
                        cell.Text = System.Math.Round(tableItem.Hoehe, 2).ToString("##0.00", m_ci);
                    }
                    // Every data cell, including the interval number, is right-aligned with the
                    // base class's right padding.
                    cell.Style.TextAlignHorz = AlignHorzEnum.Right;
                    cell.CellStyle.Padding.Right = base.strPaddingValueCell;
                }
            }

            //Move the table to the middle since it does not have a width (Auto) of its own as opposed to other
            //tables on the page.
            table.X = "72mm";

            //add table to page
            document.Body.Children.Add(table);
        }
    }
}
