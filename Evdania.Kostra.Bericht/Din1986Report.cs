/*
 * Builds a one-page PDF listing design rainfall rates for roof and property areas on the C1
 * preview document inherited from C1ReportBase. CreateEinseitig calls the builder methods in a
 * fixed order, and each appends to document.Body, so that order is also the top-to-bottom order on
 * the page. The rate blocks read the DIN 1986 table through the GetNiederschlagEinzel override.
 * The Grunddaten table reads the standard table handed to the base class. Whether DIN1986Params
 * sets a surcharge changes the metadata rows, the filler height, and the UC or ZU labels and
 * values.
 */
using C1.C1Preview;
using C1.C1Preview.Export;
using Evdania.Libs.KOSTRA2020.Core;
using System.Drawing;
using DataContract = Evdania.Libs.KOSTRA2020.Core;

namespace Evdania.Kostra.Bericht
{
    /// <summary>
    /// Holds two tables: the DIN 1986 table kept here for the printed rates, and the standard table
    /// passed to the base constructor for the Grunddaten overview.
    /// </summary>
    public class Din1986Report : C1ReportBase
    {
        /// <summary>
        /// Source of every rate in the data area, read only through GetNiederschlagEinzel; it is
        /// set once in the constructor.
        /// </summary>
        private DataContract.KOSTRATabelle TabelleDIN1986;

        /// <summary>
        /// Unit text printed in the last column of each rate row of CreateRegenDauerBlock.
        /// </summary>
        private const string m_Unit = "l / (s · ha)";
        /// <summary>
        /// Bold 10-point font for the block titles; as an instance field, each report creates its
        /// own Font.
        /// </summary>
        protected Font FontDings = new Font(FontString, 10, FontStyle.Bold);

        /// <summary>
        /// tabelleStandard goes to the base and is read later as TabelleStandard in
        /// CreateGrunddaten, while tabelleDIN1986 stays in this class for the rate blocks.
        /// </summary>
        public Din1986Report(DataContract.KOSTRATabelle tabelleDIN1986, DataContract.KOSTRATabelle tabelleStandard,
                             DataContract.Location.KOSTRALocationProvider kostraLocationProvider,
                             string location, string strBemerkung, DIN1986Params din1986Params)
              : base(tabelleStandard, kostraLocationProvider, null, null, location, strBemerkung, din1986Params)
        {
            TabelleDIN1986 = tabelleDIN1986;
        }

        /// <summary> Creates the Report 
        /// </summary>
        /// <param name="strDateiName">Pdf-name.</param>
        public override void CreateEinseitig(string strDateiName)
        {
            // Every Create call below appends to document.Body, so reordering these calls reorders
            // the blocks on the page.
            CreatePageHeader();

            CreateTitle("Berechnungsregenspenden für Dach- und Grundstücksflächen", "nach DIN 1986-100:2016-12", false);

            CreateMetaData(false);
          
            CreateDataArea();

            // CreateFill must run directly before CreateGrunddaten, because its blank paragraphs
            // are the space above that block.
            CreateFill();
            CreateGrunddaten();

            CreatePageFooter(true, false);
            CreateUebersichtskarte();
            // Generate lays out the body before Export writes it as PDF to strDateiName, so the
            // export sees the finished pages.
            document.Generate();
            document.Export(strDateiName, ExportProviders.PdfExportProvider);
        }

        private void CreateFill()
        {
            // Example: with a surcharge set, 3 blank paragraphs are added; with null params or
            // KeinZuschlag, 6.
            int numberOfParagraphs = 3;
            // When no surcharge block is printed (params null or Zuschlag KeinZuschlag), three extra blank
            // paragraphs are added. This keeps the Grunddaten block at roughly the same height on
            // the page either way.
            if(DIN1986Params == null || DIN1986Params.Zuschlag == DataContract.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                numberOfParagraphs = numberOfParagraphs + 3;
            }

            // Each paragraph holds a single space so that it still takes up one line of height.
            for(int i = 0; i < numberOfParagraphs; i++)
            {
                RenderText text = new RenderText();
                text.Text = " ";
                document.Body.Children.Add(text);
            }
        }

        /// <summary>
        /// Erstellt den Metadatenblock des Berichts.
        /// </summary>
        /// <param name="isToleranzPage">ist die Seite die Toleranzseite?</param>
        protected override void CreateMetaData(bool isToleranzPage = false)
        {
            // Six columns form two label, colon and value groups side by side, each taking half
            // the printable width.
            RenderTable renderTable = new RenderTable();

            renderTable.Style.Font = FontUeberschrift3;
            renderTable.Style.GridLines.All = LineDef.Empty;
            renderTable.Width = Unit.Auto;
            renderTable.ColumnSizingMode = TableSizingModeEnum.Compress;
            renderTable.RowSizingMode = TableSizingModeEnum.Compress;

            double width1 = 35.5;
            double spaceDoppelPunkt = 2;

            // Example: with a 210 mm page and 20 mm margins on each side, (210 - 20 - 20) / 2 - 2
            // - 35.5 = 47.5 mm for each value column.
            double width2 = (document.PageLayout.PageSettings.Width.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Mm) -                              
                             document.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Mm)) / 2 - spaceDoppelPunkt - width1;

            // These fixed widths must match width1 and spaceDoppelPunkt above, or the two halves
            // no longer add up to the printable width.
            renderTable.Cols[0].Width = "35.5mm";
            renderTable.Cols[1].Width = "2.0mm";
            renderTable.Cols[2].Width = $"{width2}mm";

            renderTable.Cols[3].Width = "35.5mm";
            renderTable.Cols[4].Width = "2.0mm";
            renderTable.Cols[5].Width = $"{width2}mm";

            // The Ortsname row is printed only when a location string is non-empty.
            var location = !string.IsNullOrEmpty(m_location);

            renderTable.Cells[0, 0].Text = "Rasterfeld";
            renderTable.Cells[0, 1].Text = ":";
            renderTable.Cells[0, 2].Text = $@"Zeile {kostraLocationProvider.ZeilenIndex}, Spalte {kostraLocationProvider.SpaltenIndex}";
            renderTable.Cells[0, 3].Text = "INDEX_RC";
            renderTable.Cells[0, 4].Text = ":";
            // A null IndexRC prints as an empty cell rather than failing.
            renderTable.Cells[0, 5].Text = kostraLocationProvider.IndexRC ?? "";

            // rowCount points at the next free row, because the Ortsname and Zuschlag rows are
            // optional and shift every row below them.
            int rowCount = 1;

            if(location)
            {
                renderTable.Cells[rowCount, 0].Text = "Ortsname";
                renderTable.Cells[rowCount, 1].Text = ":";
                renderTable.Cells[rowCount, 2].Text = m_location;
                rowCount++;
            }
            renderTable.Cells[rowCount, 0].Text = "Bemerkung";
            renderTable.Cells[rowCount, 1].Text = ":";
            renderTable.Cells[rowCount, 2].Text = MBemerkung;
            rowCount++;

            if(DIN1986Params != null && DIN1986Params.Zuschlag != DataContract.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                renderTable.Cells[rowCount, 0].Text = "Zuschlag";
                renderTable.Cells[rowCount, 1].Text = ":";
                // Interpolation prints the params object through its ToString.
                renderTable.Cells[rowCount, 2].Text = $"{DIN1986Params}";
                rowCount++;
            }

            // A cell of spaces in the row after the last filled one adds a blank line below the
            // table.
            renderTable.Cells[rowCount, 0].Text = $"      ";

            document.Body.Children.Add(renderTable);

            // Uses the same condition as the Zuschlag row and the opposite of the one in
            // CreateFill. The note and its extra blank line appear only when the filler is three
            // paragraphs shorter.
            if(DIN1986Params != null && DIN1986Params.Zuschlag != DataContract.Enums.EDIN1986Zuschlag.KeinZuschlag)
            {
                RenderText text = new RenderText();
                text.Style.Font = FontUeberschrift3;
                text.Style.Spacing.Top = "0.3cm";
                text.Style.Spacing.Bottom = "0.2cm";
                text.Width = "14.0cm";
                text.Text = "Die angezeigten Werte enthalten den gewählten Zuschlag auf die SOLNEREX-Ausgangswerte.";
                document.Body.Children.Add(text);

                RenderText text3 = new RenderText();
                text3.Text = " ";
                document.Body.Children.Add(text3);
            }



        }

        /// <summary>
        /// Erstellt den Datenblock des Berichts.
        /// </summary>
        private void CreateDataArea()
        {
            // The section heading is RTF, so it can be bold and sized inline.
            var renderText = new RenderRichText(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1031{\fonttbl{\f0\fnil\fcharset0 Arial;}{\f1\fnil\fcharset0 Calibri;}}{\*\generator Msftedit 5.41.21.2510; }\viewkind4\uc1\pard\sa200\sl276\slmult1\lang7\b\fs24 Berechnungsregenspenden f\'fcr Dachfl\'e4chen\f1}");
            renderText.Style.Spacing.Top = "0.25cm";
            renderText.Width = "parent";
            document.Body.Children.Add(renderText);

            // Each value is the Spende from the DIN 1986 table for the given duration in minutes
            // and return period in years, formatted with one decimal through m_ci. For example, 5
            // minutes and 5 years gives the value labelled r 5,5.
            string Spende5Min5Jahre = GetNiederschlagEinzel(Dauer.Create(5), Wiederkehrzeit.Create(5)).Spende.ToString("F1", m_ci);
            string Spende5Min100Jahre = GetNiederschlagEinzel(Dauer.Create(5), Wiederkehrzeit.Create(100)).Spende.ToString("F1", m_ci);

            // The symbol labels use RTF \sub, so the index renders as subscript, with the duration
            // first and the return period second.
            CreateRegenDauerBlock("Maßgebende Regendauer 5 Minuten",
                                  "Bemessung", @"r\sub 5,5",
                                  "Jahrhundertregen", @"r\sub 5,100",
                                  Spende5Min5Jahre, Spende5Min100Jahre);

            RenderText renderText2 = new RenderText();
            renderText2.Style.Font = FontUeberschrift2Bold;
            renderText2.Style.Spacing.Top = "0.0mm";
            renderText2.Style.Spacing.Bottom = "0.2cm";
            renderText2.Width = "parent";
            renderText2.Text = "Berechnungsregenspenden für Grundstücksflächen";
            document.Body.Children.Add(renderText2);

            // Property areas use return periods of 2 and 30 years at 5, 10 and 15 minutes, while
            // the roof block uses 5 and 100 years at 5 minutes only.
            string Spende5Min2Jahre = GetNiederschlagEinzel(Dauer.Create(5), Wiederkehrzeit.Create(2)).Spende.ToString("F1", m_ci);
            string Spende5Min30Jahre = GetNiederschlagEinzel(Dauer.Create(5), Wiederkehrzeit.Create(30)).Spende.ToString("F1", m_ci);

            CreateRegenDauerBlock("Maßgebende Regendauer 5 Minuten",
                                  "Bemessung", @"r\sub 5,2",
                                  "Überflutungsprüfung", @"r\sub 5,30",
                                  Spende5Min2Jahre, Spende5Min30Jahre);

            string Spende10Min2Jahre = GetNiederschlagEinzel(Dauer.Create(10), Wiederkehrzeit.Create(2)).Spende.ToString("F1", m_ci);
            string Spende10Min30Jahre = GetNiederschlagEinzel(Dauer.Create(10), Wiederkehrzeit.Create(30)).Spende.ToString("F1", m_ci);

            CreateRegenDauerBlock("Maßgebende Regendauer 10 Minuten",
                      "Bemessung", @"r\sub 10,2",
                      "Überflutungsprüfung", @"r\sub 10,30",
                      Spende10Min2Jahre, Spende10Min30Jahre);

            string Spende15Min2Jahre = GetNiederschlagEinzel(Dauer.Create(15), Wiederkehrzeit.Create(2)).Spende.ToString("F1", m_ci);
            string Spende15Min30Jahre = GetNiederschlagEinzel(Dauer.Create(15), Wiederkehrzeit.Create(30)).Spende.ToString("F1", m_ci);

            CreateRegenDauerBlock("Maßgebende Regendauer 15 Minuten",
                                  "Bemessung", @"r\sub 15,2",
                                  "Überflutungsprüfung", @"r\sub 15,30",
                                  Spende15Min2Jahre, Spende15Min30Jahre);
        }

        /// <summary> Ermittlung der Niederschlagswerte eines Punktes. </summary>
        protected override Niederschlag GetNiederschlagEinzel(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            // Because this overrides the virtual method, calls made on this instance through the
            // base type also read TabelleDIN1986 instead of the standard table.
            return TabelleDIN1986.GetNiederschlag(dauer, wiederkehrzeit);
        }

        /// <summary>
        /// Erstellt einen Textblock.
        /// </summary>
        private void CreateRegenDauerBlock(string strTitel,
                                           string strDescr1, string strDescDauerWKZ1,
                                           string strDescr2, string strDescDauerWKZ2,
                                           string strValue1, string strValue2)
        {
            // Font is assigned twice, and the later FontDings assignment is the one that applies
            // to the title.
            RenderText renderText = new RenderText();
            renderText.Style.Font = FontUeberschrift3;
            renderText.Style.Spacing.Bottom = "0.2cm";
            renderText.Width = "parent";
            renderText.Style.Font = FontDings;
            renderText.Text = strTitel;

            document.Body.Children.Add(renderText);

            RenderTable renderTable = new RenderTable();
            renderTable.Style.Font = FontUeberschrift3;
            renderTable.Style.GridLines.All = LineDef.Empty;
            renderTable.Width = Unit.Auto;
            renderTable.ColumnSizingMode = TableSizingModeEnum.Compress;
            renderTable.RowSizingMode = TableSizingModeEnum.Compress;

            // Five columns: description, subscripted symbol, equals sign, value, unit.
            renderTable.Cols[0].Width = "33.5mm";
            renderTable.Cols[1].Width = "7.0mm";
            renderTable.Cols[2].Width = "2.0mm";
            renderTable.Cols[3].Width = "13.0mm";
            renderTable.Cols[4].Width = "65.0mm";

            // A fixed 4 mm height per row keeps every rate block the same size.
            for(int i = 0; i < 4; i++)
            {
                renderTable.Rows[i].Height = "4.0mm";
            }

            renderTable.Cells[0, 0].Text = strDescr1;

            // The symbol cell holds a RenderRichText so the \sub markup in the label is rendered
            // rather than printed.
            renderTable.Cells[0, 1].RenderObject = new RenderRichText(strDescDauerWKZ1);
            renderTable.Cells[0, 2].Text = "=";
            TableCell cell = renderTable.Cells[0, 3];
            cell.Text = strValue1;
            // Left padding separates the number from the equals sign in the narrow value column.
            cell.CellStyle.Padding.Left = "2mm";
            renderTable.Cells[0, 4].Text = m_Unit;

            renderTable.Cells[1, 0].Text = strDescr2;

            renderTable.Cells[1, 1].RenderObject = new RenderRichText(strDescDauerWKZ2);
            renderTable.Cells[1, 2].Text = "=";
            TableCell cell2 = renderTable.Cells[1, 3];
            cell2.Text = strValue2;
            cell2.CellStyle.Padding.Left = "2mm";
            renderTable.Cells[1, 4].Text = m_Unit;

            document.Body.Children.Add(renderTable);





        }

        /// <summary>
        /// Erstellt den Datenblock Grunddaten des Berichts.
        /// </summary>
        private void CreateGrunddaten()
        {
            RenderArea renderArea = new RenderArea();
            renderArea.Style.Spacing.Top = "30mm";
            renderArea.Style.Spacing.Bottom = "2mm";
            renderArea.Style.Spacing.Bottom = "5mm";
            renderArea.Stacking = StackingRulesEnum.Overlay;

            RenderText renderText = new RenderText();

            renderText.Style.Font = FontUeberschrift3;
            renderText.Style.Spacing.Top = "0.3cm";
            renderText.Style.Spacing.Bottom = "0.2cm";
            renderText.Width = "parent";
            renderText.Text = "Die ausgewiesenen Regenspenden basieren auf den nachfolgenden Grunddaten:";
            document.Body.Children.Add(renderText);

            // Layout: rows 0 and 1 are headers, and each return period then takes a row pair, rN
            // above and UC or ZU below. Columns 0 and 1 hold labels, and columns 2 to 4 hold the
            // durations.
            RenderTable renderTable = new RenderTable();
            renderTable.Width = "14.0cm";
            renderTable.Style.Font = FontTabelle;
            renderTable.Style.TextAlignHorz = AlignHorzEnum.Center;
            renderTable.Style.TextAlignVert = AlignVertEnum.Center;


            // Rows 0 and 1 and column 0 are marked as page headers, so they repeat if the table
            // breaks across pages.
            renderTable.RowGroups[0, 2].PageHeader = true;
            renderTable.RowGroups[0, 2].Style.BackColor = HeadColor;
            renderTable.ColGroups[0, 1].PageHeader = true;
            renderTable.ColGroups[0, 1].Style.BackColor = HeadColor;

            TableCell tableCellDauerstufe = renderTable.Cells[0, 2];

            // Dauerstufe spans columns 2 to 4, one column for each entry in dauerstufen.
            tableCellDauerstufe.SpanCols = 3;
            tableCellDauerstufe.CellStyle.BackColor = HeadColor;
            tableCellDauerstufe.Text = "Dauerstufe";

            TableCell tableCellWiederkehr = renderTable.Cells[0, 0];
            tableCellWiederkehr.SpanRows = 2;
            tableCellWiederkehr.CellStyle.BackColor = HeadColor;
            tableCellWiederkehr.Style.GridLines.Bottom = GridLines;
            tableCellWiederkehr.Style.GridLines.Right = GridLines;
            tableCellWiederkehr.Text = "Wiederkehrintervall";

            TableCell tableCellParameter = renderTable.Cells[0, 1];
            tableCellParameter.SpanRows = 2;
            tableCellParameter.CellStyle.BackColor = HeadColor;
            tableCellParameter.Style.GridLines.Right = GridLines;

            tableCellParameter.Style.GridLines.Bottom = GridLines;

            tableCellParameter.Text = "Parameter";

            // The array order fixes the columns: 5 minutes in column 2, 10 in 3 and 15 in 4.
            Dauer[] dauerstufen = { Dauer.Create(5), Dauer.Create(10), Dauer.Create(15) };

            int spalte = 2;
            foreach(Dauer dwert in dauerstufen)
            {
                TableCell tableCell = renderTable.Cells[1, spalte];
                tableCell.Text = dwert.ToString();
                tableCell.Style.GridLines.Bottom = GridLines;
                spalte++;
            }

            // The array order fixes the row pairs: 2 years in rows 2 and 3, 5 years in 4 and 5, 30
            // years in 6 and 7, and 100 years in 8 and 9.
            Wiederkehrzeit[] wkzs = { Wiederkehrzeit.Create(2), Wiederkehrzeit.Create(5), Wiederkehrzeit.Create(30), Wiederkehrzeit.Create(100) };

            int zeile = 2;
            int zählerWKZ = 0;

            foreach(var wkzWert in wkzs)
            {
                TableCell tableCell = renderTable.Cells[zeile, 0];
                // Alternate shading starts with HeadColor, so the 2 and 30 year pairs are shaded
                // and 5 and 100 are white; the label cells in column 1 follow the same pattern.
                tableCell.Style.BackColor = zählerWKZ++ % 2 == 0 ? HeadColor : Color.White;
                tableCell.SpanRows = 2;
                tableCell.Text = wkzWert.ToString();
                tableCell.Style.GridLines.Right = GridLines;
                zeile = zeile + 2;
            }

            string strUC = "UC [±%]";
            // Only the Zuschlag value switches the label to ZU; any other setting, including null
            // params, keeps UC.
            if(DIN1986Params != null && DIN1986Params.Zuschlag == DataContract.Enums.EDIN1986Zuschlag.Zuschlag)
            {
                strUC = "ZU [%]";
            }

            // Rows 2, 4, 6 and 8 are the rN rows, one for each return period pair.
            renderTable.Cells[2, 1].Text = renderTable.Cells[4, 1].Text = "rN  [l / (s · ha)]";
            renderTable.Cells[6, 1].Text = "rN  [l / (s · ha)]";
            renderTable.Cells[8, 1].Text = "rN  [l / (s · ha)]";
            renderTable.Cells[8, 1].Style.GridLines.Right = renderTable.Cells[6, 1].Style.GridLines.Right = renderTable.Cells[4, 1].Style.GridLines.Right = renderTable.Cells[2, 1].Style.GridLines.Right = GridLines;
            renderTable.Cells[2, 1].Style.BackColor = renderTable.Cells[6, 1].Style.BackColor = HeadColor;

            renderTable.Cells[3, 1].Text = strUC;
            renderTable.Cells[5, 1].Text = strUC;
            renderTable.Cells[7, 1].Text = strUC;
            renderTable.Cells[9, 1].Text = strUC;
            renderTable.Cells[9, 1].Style.GridLines.Right = renderTable.Cells[7, 1].Style.GridLines.Right = renderTable.Cells[3, 1].Style.GridLines.Right = renderTable.Cells[5, 1].Style.GridLines.Right = GridLines;
            renderTable.Cells[3, 1].Style.BackColor = renderTable.Cells[7, 1].Style.BackColor = HeadColor;

            // The outer loop walks the columns left to right, and the inner loop walks the row
            // pairs top to bottom; zeile2 is reset to 2 after each column.
            int zeile2 = 2;
            int spalte2 = 2;
            foreach(var item in dauerstufen)
            {
                int zählerWKZ2 = 0;

                foreach(var wkzWert in wkzs)
                {
                    // Durations of 10 or 15 minutes with return periods of 5 or 100 years print a
                    // dash in both rows without any lookup. These pairs are also absent from the
                    // rate blocks above.
                    if((item.DauerMinuten == 10 && wkzWert.Jahre == 5.0) || (item.DauerMinuten == 10 && wkzWert.Jahre == 100.0) || (item.DauerMinuten == 15 && wkzWert.Jahre == 5.0) || (item.DauerMinuten == 15 && wkzWert.Jahre == 100.0))
                    {
                        renderTable.Cells[zeile2, spalte2].Text = "-";
                        renderTable.Cells[zeile2 + 1, spalte2].Text = "-";
                    }
                    else
                    {
                        // These values come from TabelleStandard, not from the DIN 1986 table used
                        // for the rate blocks.
                        Niederschlag niederschlag = TabelleStandard.GetNiederschlag(item, wkzWert);

                        renderTable.Cells[zeile2, spalte2].Text = niederschlag.Spende.ToString("F1", m_ci);

                      

                        // Second row of each pair: the surcharge percentage or the data tolerance.
                        int toleranzUC = 0;
                        if(DIN1986Params != null && DIN1986Params.Zuschlag == DataContract.Enums.EDIN1986Zuschlag.Zuschlag)
                        {
                            // With a surcharge, the percentage comes from Faktor and not from the
                            // data, rounded to whole percent. For example, Faktor 1.2 gives 20, and
                            // 1.155 gives 16.
                            toleranzUC = (int)System.Math.Round((DIN1986Params.Faktor - 1.0) * 100);
                        }
                        else
                        {
                            // Without a surcharge, the tolerance comes from the table entry
                            // itself.
                            toleranzUC = niederschlag.ToleranzwertUC;
                        }

                        // N0 prints a whole number with group separators taken from m_ci.
                        renderTable.Cells[zeile2 + 1, spalte2].Text = toleranzUC.ToString("N0", m_ci);
                    }
                    // Shading follows the return period index, so each value pair matches its row
                    // header in column 0.
                    renderTable.Cells[zeile2, spalte2].Style.BackColor = zählerWKZ2 % 2 == 0 ? HeadColor : Color.White;
                    renderTable.Cells[zeile2 + 1, spalte2].Style.BackColor = zählerWKZ2++ % 2 == 0 ? HeadColor : Color.White;

                    zeile2 = zeile2 + 2;
                }
                spalte2 = spalte2 + 1;
                zeile2 = 2;

            }





            // Legend table: row 0 is blank space, row 1 the heading, row 2 rN, and row 3 UC or ZU.
            var tableLegende = new RenderTable();

            tableLegende.Style.GridLines.All = LineDef.Empty;
            tableLegende.Width = Unit.Auto;
            tableLegende.Style.Font = FontStandard;
            tableLegende.ColumnSizingMode = TableSizingModeEnum.Compress;
            tableLegende.RowSizingMode = TableSizingModeEnum.Compress;
            tableLegende.Cols[0].Width = "15.0mm";
            tableLegende.Cols[1].Width = "140.0mm";



            for(var i = 0; i < 3; i++)
            {
                tableLegende.Rows[i].Height = "4.0mm";

            }

            tableLegende.Cells[0, 0].Text = "    ";

            var tableCellLegende = tableLegende.Cells[1, 0];
            tableCellLegende.Text = "Legende";
            tableCellLegende.Style.Font = FontStandardFett;

            tableLegende.Cells[2, 0].Text = "rN";
            tableLegende.Cells[2, 1].Text = "Niederschlagsspende in [l/(s·ha)]";

            // strUC is reused here as the short legend symbol without a unit; the condition
            // matches the one used for the column 1 labels.
            strUC = "UC";
            string postFixUC = "Toleranz in [±%]";
            if(DIN1986Params != null && DIN1986Params.Zuschlag == DataContract.Enums.EDIN1986Zuschlag.Zuschlag)
            {
                strUC = "ZU";
                postFixUC = "prozentualer Zuschlag [%]";
            }


            tableLegende.Cells[3, 0].Text = strUC;
            tableLegende.Cells[3, 1].Text = postFixUC;

            // The Grunddaten table and its legend are appended last, so they sit below the filler
            // paragraphs.
            document.Body.Children.Add(renderTable);
            document.Body.Children.Add(tableLegende);







        }


    }


}
