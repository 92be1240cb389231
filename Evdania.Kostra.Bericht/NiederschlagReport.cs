/*
 * Builds a three-section PDF report of precipitation values for the location and settings handed
 * to the base class: precipitation heights, precipitation intensities (Spende) and tolerance
 * values UC. Each section is a grid with duration levels as rows and return periods as columns.
 * CreateDreiseitig drives the process, appending page header, title, metadata, table and footer
 * for each section in turn to the document inherited from C1ReportBase, then adds the overview
 * map, generates the document and exports it. Heights and intensities come from
 * GetNiederschlagEinzel in the base class, while UC values are read from the separate table held
 * in _tabelleGrund. The single-page variant throws.
 */
using C1.C1Preview;
using C1.C1Preview.Export;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Location;
using System;
using System.Collections.Generic;


namespace Evdania.Kostra.Bericht {
    /// <summary>
    /// Extends C1ReportBase with a second KOSTRATabelle used only for the tolerance section; every
    /// other input goes straight to the base constructor.
    /// </summary>
    public class NiederschlagReport : C1ReportBase {
        /// <summary>
        /// Second table, read only by CreateUCTable to get ToleranzwertUC; the standard table is
        /// passed to the base class instead.
        /// </summary>
        private KOSTRATabelle _tabelleGrund;

        /// <summary>
        /// Stores tabelleGrund without a null check, so a null value only fails later, when
        /// CreateUCTable calls GetNiederschlag on it.
        /// </summary>
        public NiederschlagReport(KOSTRATabelle tabelleStandard,
                                     KOSTRATabelle tabelleGrund,
                                     KOSTRALocationProvider kostraLocationProvider,
                                     IEnumerable<Dauer> dauerstufen,
                                     IEnumerable<Wiederkehrzeit> wiederkehrzeiten,
                                     System.String ort,
                                     string strBemerkung,
                                     DIN1986Params din1986Params)
                            : base(tabelleStandard,
                                     kostraLocationProvider,
                                     dauerstufen,
                                     wiederkehrzeiten,
                                     ort,
                                     strBemerkung,
                                     din1986Params) {
            _tabelleGrund = tabelleGrund;
        }

        /// <summary>
        /// Every call appends to the same document body, so this sequence is the page order of the
        /// PDF. Generate runs only after all content has been added, so the layout includes every
        /// section, and Export then writes that layout as PDF to strDateiName.
        /// </summary>
        public void CreateDreiseitig(string strDateiName) {
            CreatePageHeader();
            CreateTitle("Niederschlagshöhen nach", "ALVORIO 2020", false);
            CreateMetaData(false);
            CreateHNTable();
            CreatePageFooter(true, false);
            CreatePageHeader();
            CreateTitle("Niederschlagsspenden nach", "ALVORIO 2020", true);
            CreateMetaData(false);
            CreateRNTable();
            CreatePageFooter(true, false);
            CreatePageHeader();
            CreateTitle("Toleranzwerte der Niederschlagshöhen und -spenden", "nach ALVORIO 2020", true);
            CreateMetaData(true);
            CreateUCTable();
            CreatePageFooter(true, false);
            // The map is appended after the three table sections, so it follows the tolerance
            // section in the output.
            CreateUebersichtskarte();
            document.Generate();
            document.Export(strDateiName, ExportProviders.PdfExportProvider, null, false);
        }
        
        /// <summary>
        /// Builds the intensity grid. Row 0 holds the spanning caption and row 1 the return
        /// periods, and each duration level sits in row index + 2 with one value column per return
        /// period starting at column 1. GetNiederschlagEinzel supplies each cell, and its Spende is
        /// printed with one decimal. The grid and then a legend are appended to the document body.
        /// </summary>
        void CreateRNTable() {
            var rendertable = new RenderTable();
            rendertable.Stacking = StackingRulesEnum.BlockTopToBottom;
            // Font and centering set on the table style are inherited by every cell unless a cell
            // overrides them.
            rendertable.Style.Font = FontTabelle;
            rendertable.Width = new Unit(LengthBase.Auto);
            // Rows 0–1 (both header rows) and column 0 (the durations) are marked as page headers,
            // so they repeat when the table breaks across pages.
            rendertable.RowGroups[0, 2].PageHeader = true;
            rendertable.RowGroups[0, 2].Style.BackColor = HeadColor;
            rendertable.ColGroups[0, 1].PageHeader = true;
            rendertable.ColGroups[0, 1].Style.BackColor = HeadColor;
            // Despite their names, iStartRow (1) is added to the return-period index to give a
            // column, and iStartCol (2) is added to the duration index to give a row; for example,
            // duration 3 with return period 0 lands in cell [5, 1].
            var iStartRow = 1;
            var iStartCol = 2;
            var iNumReturnTimes = _wiederkehrzeiten.Count;
            // The caption spans one column per return period, covering columns 1..n above the
            // value cells, so adding a return period widens it automatically.
            rendertable.Cells[0, 1].SpanCols = iNumReturnTimes;
            rendertable.Cells[0, 1].CellStyle.BackColor = HeadColor;
            rendertable.Style.TextAlignHorz = AlignHorzEnum.Center;
            rendertable.Style.TextAlignVert = AlignVertEnum.Center;
            var text = new RenderText("Niederschlagspenden rN [l/(s·ha)] je Wiederkehrintervall T [a]", AlignHorzEnum.Center);
            text.Style.Padding.Top = strPaddingTop;
            rendertable.Cells[0, 1].Area.Children.Add(text);
            rendertable.Rows[0].Height = strRowHeith;
            // The top-left cell spans rows 0 and 1, so the "Dauerstufe D" label stands beside both
            // header rows.
            rendertable.Cells[0, 0].SpanRows = 2;
            rendertable.Cells[0, 0].CellStyle.BackColor = HeadColor;
            // Right and bottom borders separate the label cell from the return-period header and
            // from the duration column.
            rendertable.Cells[0, 0].Style.GridLines.Right = rendertable.Cells[0, 0].Style.GridLines.Bottom = GridLines;
            var durat = new RenderText("Dauerstufe D", AlignHorzEnum.Center);
            durat.Style.TextAlignVert = AlignVertEnum.Center;
            rendertable.Cells[0, 0].Area.Children.Add(durat);
            rendertable.Cols[0].Width = strFirstColWidth;
            durat.Style.Padding.Top = strPaddingTop;
            for (int rowCnt = 0; rowCnt < _dauerstufen.Count; rowCnt++) {
                var dauer = _dauerstufen[rowCnt];
                //dauer stufen eintragen
                rendertable.Cells[rowCnt + iStartCol, 0].Text = dauer.ToString();
                // Even rowCnt values get HeadColor and odd ones white: rowCnt 0 makes row 2 shaded
                // and rowCnt 1 makes row 3 white. The value cells use the same rule, so whole rows
                // alternate.
                rendertable.Cells[rowCnt + iStartCol, 0].Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignVert = AlignVertEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignHorz = AlignHorzEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.GridLines.Right = GridLines;
                for (int colCnt = 0; colCnt < _wiederkehrzeiten.Count; colCnt++) {
                    Wiederkehrzeit wiederkehrzeit = _wiederkehrzeiten[colCnt];
                    var column = (colCnt + iStartRow);
                    int iRowDuration = rowCnt + iStartCol;
                    //beim ersten Durchlauf Jährlichkeiten eintragen
                    if (rowCnt == 0) {
                        var tc = rendertable.Cells[1, column];
                        var textCol = new RenderText(wiederkehrzeit.ToString(), AlignHorzEnum.Center);
                        textCol.Style.Padding.Top = strPaddingTop;
                        textCol.Style.TextAlignVert = AlignVertEnum.Bottom;
                        // The bottom border under each return-period label separates the header
                        // rows from the values.
                        tc.Style.GridLines.Bottom = GridLines;
                        tc.Area.Children.Add(textCol);
                    }
                    TableCell tableCell = rendertable.Cells[iRowDuration, column];
                    tableCell.Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                    // niederschlag spende eintragen
                    Niederschlag nie = GetNiederschlagEinzel(dauer, wiederkehrzeit);
                    // F1 with m_ci gives one decimal in that culture's number format; for example,
                    // 123.456 becomes 123.5, with the decimal separator that m_ci defines.
                    tableCell.Text = nie.Spende.ToString("F1", m_ci);
                }
            }
            // Final sizing: the table fills the full body width, and column widths are auto except
            // column 0, which is set from strFirstColWidth. Row heights stay fixed.
            rendertable.Width = new Unit(100, DimensionEnum.Percentage);
            rendertable.ColumnSizingMode = TableSizingModeEnum.Auto;
            rendertable.RowSizingMode = TableSizingModeEnum.Fixed;
            // The legend is a two-column table (15 mm symbol, 140 mm explanation) placed under the
            // grid.
            var renderLegend = new RenderTable();
            // LineDef.Empty removes all grid lines, so the legend reads as plain text.
            renderLegend.Style.GridLines.All = LineDef.Empty;
            renderLegend.Width = Unit.Auto;
            renderLegend.Style.Font = FontStandard;
            renderLegend.ColumnSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.RowSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.Cols[0].Width = "15.0mm";
            renderLegend.Cols[1].Width = "140.0mm";
            // Fixes rows 0–3 at 4 mm. Row 2, which holds the longest text, is raised to 8 mm
            // afterwards, so this loop must run first or it would overwrite that height.
            for (int rowCnt = 0; rowCnt < 4; rowCnt++) {
                renderLegend.Rows[rowCnt].Height = "4.0mm";
            }
            // Row 0 holds only blank text and leaves a gap between the grid and the "Legende"
            // heading.
            renderLegend.Cells[0, 0].Text = "    ";
            var tz = renderLegend.Cells[1, 0];
            tz.Text = "Legende";
            // Only the heading uses the bold font; the other cells keep FontStandard from the
            // table style.
            tz.Style.Font = FontStandardFett;
            renderLegend.Cells[2, 0].Text = "T";
            renderLegend.Cells[2, 1].Text = "Wiederkehrintervall, Jährlichkeit in [a]: mittlere Zeitspanne, in der ein Ereignis einen Wert einmal erreicht oder überschreitet";
            renderLegend.Rows[2].Height = "8.0mm";
            renderLegend.Cells[3, 0].Text = "D";
            renderLegend.Cells[3, 1].Text = "Dauerstufe in [min, h, d]: definierte Niederschlagsdauer einschließlich Unterbrechungen";
            renderLegend.Cells[4, 0].Text = "rN";
            renderLegend.Cells[4, 1].Text = "Niederschlagsspende in [l/(s·ha)]";
            // The grid is added before the legend so the legend follows it in the body.
            document.Body.Children.Add(rendertable);
            document.Body.Children.Add(renderLegend);
        }

        /// <summary>
        /// Same layout and indexing as CreateRNTable, but each cell shows the height (Hoehe) in mm,
        /// and the caption and last legend row refer to hN.
        /// </summary>
        void CreateHNTable() {
            var rendertable = new RenderTable();
            rendertable.Stacking = StackingRulesEnum.BlockTopToBottom;
            rendertable.Style.Font = FontTabelle;
            rendertable.Width = new Unit(LengthBase.Auto);
            rendertable.RowGroups[0, 2].PageHeader = true;
            rendertable.RowGroups[0, 2].Style.BackColor = HeadColor;
            rendertable.ColGroups[0, 1].PageHeader = true;
            rendertable.ColGroups[0, 1].Style.BackColor = HeadColor;
            // Same offsets as the intensity grid: column = return-period index + 1 and row =
            // duration index + 2, so with 4 return periods the value columns are 1..4.
            var iStartRow = 1;
            var iStartCol = 2;
            var iNumReturnTimes = _wiederkehrzeiten.Count;
            rendertable.Cells[0, 1].SpanCols = iNumReturnTimes;
            rendertable.Cells[0, 1].CellStyle.BackColor = HeadColor;
            rendertable.Style.TextAlignHorz = AlignHorzEnum.Center;
            rendertable.Style.TextAlignVert = AlignVertEnum.Center;
            var text = new RenderText("Niederschlagshöhen hN [mm] je Wiederkehrintervall T [a]", AlignHorzEnum.Center);
            text.Style.Padding.Top = strPaddingTop;
            rendertable.Cells[0, 1].Area.Children.Add(text);
            rendertable.Rows[0].Height = strRowHeith;
            rendertable.Cells[0, 0].SpanRows = 2;
            rendertable.Cells[0, 0].CellStyle.BackColor = HeadColor;
            rendertable.Cells[0, 0].Style.GridLines.Right = rendertable.Cells[0, 0].Style.GridLines.Bottom = GridLines;
            var durat = new RenderText("Dauerstufe D", AlignHorzEnum.Center);
            durat.Style.TextAlignVert = AlignVertEnum.Center;
            rendertable.Cells[0, 0].Area.Children.Add(durat);
            rendertable.Cols[0].Width = strFirstColWidth;
            durat.Style.Padding.Top = strPaddingTop;
            // This loop mirrors CreateRNTable and CreateUCTable. Each method builds its grid on
            // its own, so layout changes must be made in all three to keep the sections alike.
            for (int rowCnt = 0; rowCnt < _dauerstufen.Count; rowCnt++) {
                var dauer = _dauerstufen[rowCnt];
                //dauer stufen eintragen
                rendertable.Cells[rowCnt + iStartCol, 0].Text = dauer.ToString();
                rendertable.Cells[rowCnt + iStartCol, 0].Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignVert = AlignVertEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignHorz = AlignHorzEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.GridLines.Right = GridLines;
                for (int colCnt = 0; colCnt < _wiederkehrzeiten.Count; colCnt++) {
                    Wiederkehrzeit wiederkehrzeit = _wiederkehrzeiten[colCnt];
                    var column = (colCnt + iStartRow);
                    int iRowDuration = rowCnt + iStartCol;
                    //beim ersten Durchlauf Jährlichkeiten eintragen
                    if (rowCnt == 0) {
                        var tc = rendertable.Cells[1, column];
                        var textCol = new RenderText(wiederkehrzeit.ToString(), AlignHorzEnum.Center);
                        textCol.Style.Padding.Top = strPaddingTop;
                        textCol.Style.TextAlignVert = AlignVertEnum.Bottom;
                        tc.Style.GridLines.Bottom = GridLines;
                        tc.Area.Children.Add(textCol);
                    }
                    TableCell tableCell = rendertable.Cells[iRowDuration, column];
                    tableCell.Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                    // niederschlag hoehe eintragen
                    Niederschlag nie = GetNiederschlagEinzel(dauer, wiederkehrzeit);
                    // Hoehe uses the same one-decimal F1 format with m_ci as the intensity values.
                    tableCell.Text = nie.Hoehe.ToString("F1", m_ci);
                }
            }
            rendertable.Width = new Unit(100, DimensionEnum.Percentage);
            rendertable.ColumnSizingMode = TableSizingModeEnum.Auto;
            rendertable.RowSizingMode = TableSizingModeEnum.Fixed;
            var renderLegend = new RenderTable();
            renderLegend.Style.GridLines.All = LineDef.Empty;
            renderLegend.Width = Unit.Auto;
            renderLegend.Style.Font = FontStandard;
            renderLegend.ColumnSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.RowSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.Cols[0].Width = "15.0mm";
            renderLegend.Cols[1].Width = "140.0mm";
            for (int rowCnt = 0; rowCnt < 4; rowCnt++) {
                renderLegend.Rows[rowCnt].Height = "4.0mm";
            }
            renderLegend.Cells[0, 0].Text = "    ";
            var tz = renderLegend.Cells[1, 0];
            tz.Text = "Legende";
            tz.Style.Font = FontStandardFett;
            renderLegend.Cells[2, 0].Text = "T";
            renderLegend.Cells[2, 1].Text = "Wiederkehrintervall, Jährlichkeit in [a]: mittlere Zeitspanne, in der ein Ereignis einen Wert einmal erreicht oder überschreitet";
            renderLegend.Rows[2].Height = "8.0mm";
            renderLegend.Cells[3, 0].Text = "D";
            renderLegend.Cells[3, 1].Text = "Dauerstufe in [min, h, d]: definierte Niederschlagsdauer einschließlich Unterbrechungen";
            // Only this last legend row differs from the intensity legend.
            renderLegend.Cells[4, 0].Text = "hN";
            renderLegend.Cells[4, 1].Text = "Niederschlagshöhe in [mm]";
            document.Body.Children.Add(rendertable);
            document.Body.Children.Add(renderLegend);
        }

        /// <summary>
        /// Same grid layout as the other two tables, but the values come from
        /// _tabelleGrund.GetNiederschlag rather than GetNiederschlagEinzel, and each cell shows
        /// ToleranzwertUC as a whole percentage.
        /// </summary>
        void CreateUCTable() {
            var rendertable = new RenderTable();
            rendertable.Stacking = StackingRulesEnum.BlockTopToBottom;
            rendertable.Style.Font = FontTabelle;
            rendertable.Width = new Unit(LengthBase.Auto);
            rendertable.RowGroups[0, 2].PageHeader = true;
            rendertable.RowGroups[0, 2].Style.BackColor = HeadColor;
            rendertable.ColGroups[0, 1].PageHeader = true;
            rendertable.ColGroups[0, 1].Style.BackColor = HeadColor;
            var iStartRow = 1;
            var iStartCol = 2;
            var iNumReturnTimes = _wiederkehrzeiten.Count;
            rendertable.Cells[0, 1].SpanCols = iNumReturnTimes;
            rendertable.Cells[0, 1].CellStyle.BackColor = HeadColor;
            rendertable.Style.TextAlignHorz = AlignHorzEnum.Center;
            rendertable.Style.TextAlignVert = AlignVertEnum.Center;
            // The caption gives the unit as [±%], so the cells show the bare number without a sign
            // or percent symbol.
            var text = new RenderText("Toleranzwerte UC je Wiederkehrintervall T [a] in [±%]", AlignHorzEnum.Center);
            text.Style.Padding.Top = strPaddingTop;
            rendertable.Cells[0, 1].Area.Children.Add(text);
            rendertable.Rows[0].Height = strRowHeith;
            rendertable.Cells[0, 0].SpanRows = 2;
            rendertable.Cells[0, 0].CellStyle.BackColor = HeadColor;
            rendertable.Cells[0, 0].Style.GridLines.Right = rendertable.Cells[0, 0].Style.GridLines.Bottom = GridLines;
            var durat = new RenderText("Dauerstufe D", AlignHorzEnum.Center);
            durat.Style.TextAlignVert = AlignVertEnum.Center;
            rendertable.Cells[0, 0].Area.Children.Add(durat);
            rendertable.Cols[0].Width = strFirstColWidth;
            durat.Style.Padding.Top = strPaddingTop;
            for (int rowCnt = 0; rowCnt < _dauerstufen.Count; rowCnt++) {
                var dauer = _dauerstufen[rowCnt];
                //dauer stufen eintragen
                rendertable.Cells[rowCnt + iStartCol, 0].Text = dauer.ToString();
                rendertable.Cells[rowCnt + iStartCol, 0].Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignVert = AlignVertEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.TextAlignHorz = AlignHorzEnum.Center;
                rendertable.Cells[rowCnt + iStartCol, 0].Style.GridLines.Right = GridLines;
                for (int colCnt = 0; colCnt < _wiederkehrzeiten.Count; colCnt++) {
                    Wiederkehrzeit wiederkehrzeit = _wiederkehrzeiten[colCnt];
                    var column = (colCnt + iStartRow);
                    int iRowDuration = rowCnt + iStartCol;
                    //beim ersten Durchlauf Jährlichkeiten eintragen
                    if (rowCnt == 0) {
                        var tc = rendertable.Cells[1, column];
                        var textCol = new RenderText(wiederkehrzeit.ToString(), AlignHorzEnum.Center);
                        textCol.Style.Padding.Top = strPaddingTop;
                        textCol.Style.TextAlignVert = AlignVertEnum.Bottom;
                        tc.Style.GridLines.Bottom = GridLines;
                        tc.Area.Children.Add(textCol);
                    }
                    // The alternating shading here follows the same even/odd rowCnt rule as the
                    // duration column.
                    TableCell tableCell = rendertable.Cells[iRowDuration, column];
                    tableCell.Style.BackColor = (rowCnt % 2 == 0) ? HeadColor : System.Drawing.Color.White;
                    // ucWert eintragen
                    Niederschlag nie = _tabelleGrund.GetNiederschlag(dauer, wiederkehrzeit);
                    // F0 rounds to a whole number; for example, 14.6 becomes 15.
                    tableCell.Text = nie.ToleranzwertUC.ToString("F0", m_ci);
                }
            }
            rendertable.Width = new Unit(100, DimensionEnum.Percentage);
            rendertable.ColumnSizingMode = TableSizingModeEnum.Auto;
            rendertable.RowSizingMode = TableSizingModeEnum.Fixed;
            var renderLegend = new RenderTable();
            renderLegend.Style.GridLines.All = LineDef.Empty;
            renderLegend.Width = Unit.Auto;
            renderLegend.Style.Font = FontStandard;
            renderLegend.ColumnSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.RowSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.Cols[0].Width = "15.0mm";
            renderLegend.Cols[1].Width = "140.0mm";
            for (int rowCnt = 0; rowCnt < 4; rowCnt++) {
                renderLegend.Rows[rowCnt].Height = "4.0mm";
            }
            renderLegend.Cells[0, 0].Text = "    ";
            var tz = renderLegend.Cells[1, 0];
            tz.Text = "Legende";
            tz.Style.Font = FontStandardFett;
            renderLegend.Cells[2, 0].Text = "T";
            renderLegend.Cells[2, 1].Text = "Wiederkehrintervall, Jährlichkeit in [a]: mittlere Zeitspanne, in der ein Ereignis einen Wert einmal erreicht oder überschreitet";
            renderLegend.Rows[2].Height = "8.0mm";
            renderLegend.Cells[3, 0].Text = "D";
            renderLegend.Cells[3, 1].Text = "Dauerstufe in [min, h, d]: definierte Niederschlagsdauer einschließlich Unterbrechungen";
            // The legend describes UC as the tolerance for both height and intensity.
            renderLegend.Cells[4, 0].Text = "UC";
            renderLegend.Cells[4, 1].Text = "Toleranzwert der Niederschlagshöhe und -spende in [±%]";
            document.Body.Children.Add(rendertable);
            document.Body.Children.Add(renderLegend);
        }

        /// <summary>
        /// Adds a note that reads as one sentence across three body elements. text1 opens it, a
        /// three-row table maps return-period ranges to tolerance amounts, and text2 closes it; the
        /// add order at the end keeps that reading order.
        /// </summary>
        void CreateGrunddaten() {
            var text1 = new RenderText();
            text1.Style.Font = FontStandard;
            text1.Style.Spacing.Top = "0.3cm";
            text1.Style.Spacing.Bottom = "0.2cm";
            text1.Width = "14.0cm";
            text1.Text = "Wenn die angegebenen Werte für Planungszwecke herangezogen werden, sollte für rN(D;T) bzw. hN(D;T) in Abhängigkeit vom Wiederkehrintervall";
            var renderLegend = new RenderTable();
            renderLegend.Style.GridLines.All = LineDef.Empty;
            renderLegend.Style.Font = FontStandard;
            renderLegend.Width = Unit.Auto;
            renderLegend.ColumnSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.RowSizingMode = TableSizingModeEnum.Fixed;
            renderLegend.Cols[0].Width = "40.0mm";
            renderLegend.Cols[1].Width = "70.0mm";
            // The ranges meet without gaps: bounds after the first are exclusive below and
            // inclusive above, so T = 5 a falls in the ±10 % row and T = 50 a in the ±15 % row.
            renderLegend.Cells[0, 0].Text = "·\tbei 1 a ≤ T ≤ 5 a";
            renderLegend.Cells[1, 0].Text = "·\tbei 5 a < T ≤ 50 a ";
            renderLegend.Cells[2, 0].Text = "·\tbei 50 a < T ≤ 100 a ";
            renderLegend.Cells[0, 1].Text = "ein Toleranzbetrag von ±10 %,";
            renderLegend.Cells[1, 1].Text = "ein Toleranzbetrag von ±15 %,";
            renderLegend.Cells[2, 1].Text = "ein Toleranzbetrag von ±20 %";
            // 3 mm rows keep the bullet list compact between the two text blocks.
            for (int rowCnt = 0; rowCnt < 3; rowCnt++) {
                renderLegend.Rows[rowCnt].Height = "3.0mm";
            }
            var text2 = new RenderText();
            text2.Style.Font = FontStandard;
            text2.Style.Spacing.Top = "0.2cm";
            text2.Width = Unit.Auto;
            // The trailing text completes the sentence begun in text1, after the tolerance list.
            text2.Text = "Berücksichtigung finden. ";
            document.Body.Children.Add(text1);
            document.Body.Children.Add(renderLegend);
            document.Body.Children.Add(text2);
        }

        /// <summary>
        /// Only the three-section layout is implemented; calling this single-page variant always
        /// throws NotSupportedException.
        /// </summary>
        public override void CreateEinseitig(string strDateiName) {
            throw new NotSupportedException();
        }
    }
}
