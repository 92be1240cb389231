/*
 * Builds printable reports on an A4 portrait print document that the constructor sets up with
 * margins, a base font and a German culture. Derived classes implement CreateEinseitig and use the
 * protected helpers: each one appends render objects to the shared document body in the order it
 * is called, or replaces the page header, footer or watermark. The overview map path needs
 * KostraRaster and KostraRasterZelle to be set. It first renders an off-screen bitmap from an
 * online background map with the raster cell outlines and the chosen cell highlighted. Only then
 * does it add a new page with a header, a title and that image.
 */
using System;
using Evdania.Libs.KOSTRA2020.Core;
using Evdania.Libs.KOSTRA2020.Core.Enums;
using Evdania.Libs.KOSTRA2020.Core.Location;
using AlvoRio.Data;
using Evdania.Kostra.AlvoRio;
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using C1.C1Preview;
using System.Reflection;
using Evdania.Gis.WebMaps;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Symbology;

namespace Evdania.Kostra.Bericht
{
    /// <summary>
    /// Holds the shared print document and the formatting values used by every report page;
    /// subclasses supply the page content through CreateEinseitig.
    /// </summary>
    public abstract class C1ReportBase
    {
        protected static string FontString = "Arial";

        /// <summary>
        /// Number of rings of neighbouring raster cells shown around the selected cell on the
        /// overview map. It also selects the label font size in GetSymbologyFontSize.
        /// </summary>
        public int UmrandungRasterfelder { get; set; } = 1;

        #region protected fields

        /// <summary>
        /// Remark text printed in the Bemerkung row of the metadata table; it is printed as given,
        /// even when empty.
        /// </summary>
        protected string MBemerkung;

        /// <summary>
        /// German culture created in the constructor, available to subclasses for number and date
        /// formatting.
        /// </summary>
        protected System.Globalization.CultureInfo m_ci;

        /// <summary>
        /// The single document all helpers write into; content order in the body follows the order
        /// of helper calls.
        /// </summary>
        protected C1PrintDocument document;

        protected string m_location;

        protected KOSTRATabelle TabelleStandard;

        // ReSharper disable once InconsistentNaming
        protected KOSTRALocationProvider kostraLocationProvider;

        /// <summary>
        /// Copy of the constructor's sequence, or null when null was passed, so later changes to
        /// the caller's collection do not affect the report.
        /// </summary>
        protected List<Dauer> _dauerstufen;

        protected List<Wiederkehrzeit> _wiederkehrzeiten;

        // Alle Schriftarten anlegen
        protected Font FontUeberschrift1 = new Font(FontString, 13);

        /// <summary>
        /// Font sizes given as plain floats are in points, the default unit of this Font
        /// constructor.
        /// </summary>
        protected Font FontUeberschrift2 = new Font(FontString, 9.5f);

        protected Font FontUeberschrift2Bold = new Font(FontString, 11, FontStyle.Bold);

        protected Font FontUeberschrift3 = new Font(FontString, 9);

        protected Font FontStandard = new Font(FontString, 7.5f);

        protected Font FontTabelle = new Font(FontString, 6.5f);

        protected Font FontFuss = new Font(FontString, 6.5f);

        protected Font FontStandardFett = new Font(FontString, 7, FontStyle.Bold);

        /// <summary>
        /// Light grey, fully opaque header background colour.
        /// </summary>
        protected Color HeadColor = Color.FromArgb(255, 239, 239, 239);

        /// <summary>
        /// White 2pt lines, so grid lines blend into a white page background.
        /// </summary>
        protected LineDef GridLines = new LineDef("2pt", Color.White);

        /// <summary>
        /// Layout sizes are kept as unit strings because the print library parses them directly as
        /// measurements.
        /// </summary>
        protected string strColWidth = "9.0mm";

        protected string strRowHeith = "4.0mm";

        protected string strRowHeightJaehr = "8.0mm";

        protected string strFirstColWidth = "15.5mm";

        protected string strPaddingTop = "0.6mm";

        protected string strPaddingValueCell = "0.65mm";

        // Abstände oben in Überschriften
        protected string textSpaceTop = "0.05cm";

        #endregion protected fields

        private Image _kartenausschnitt;

        protected C1ReportBase(KOSTRATabelle tabelleStandard, KOSTRALocationProvider kostraLocationProvider,
            IEnumerable<Dauer> dauerstufen, IEnumerable<Wiederkehrzeit> wiederkehrzeiten, string location,
            string bemerkung, DIN1986Params din1986Params)
        {
            // A new document is created per report instance, so each instance produces exactly one
            // output document.
            document = new C1PrintDocument()
            {
                FontHandling = FontHandling.Ignore
            };

            // Starts from an empty body, so the first helper call places the first content
            // element.
            document.Body.Children.Clear();

            // Hochformat ist Default
            document.PageLayout.PageSettings.Landscape = false;

            // A4 ist Default
            document.PageLayout.PageSettings.PaperKind = PaperKind.A4;

            // Margins feed into CreateMetaData, which derives the usable table width from page
            // width minus the left and right margins.
            document.PageLayout.PageSettings.BottomMargin = "1.0cm";
            document.PageLayout.PageSettings.TopMargin = "1.5cm";
            document.PageLayout.PageSettings.RightMargin = "2.5cm";
            document.PageLayout.PageSettings.LeftMargin = "2.5cm";

            // Base document font, used for any render object that does not set its own font.
            document.Style.Font = new Font(FontString, 7.0f);

            // Great PDF Quality
            document.EmfType = System.Drawing.Imaging.EmfType.EmfOnly;

            TabelleStandard = tabelleStandard;
            this.kostraLocationProvider = kostraLocationProvider;
            // A null sequence stays null instead of becoming an empty list, so code reading these
            // lists must handle null.
            _dauerstufen = dauerstufen != null ? new List<Dauer>(dauerstufen) : null;
            _wiederkehrzeiten = wiederkehrzeiten != null ? new List<Wiederkehrzeit>(wiederkehrzeiten) : null;
            DIN1986Params = din1986Params;

            // Fixed "de-de" culture, independent of the machine's regional settings.
            m_ci = System.Globalization.CultureInfo.CreateSpecificCulture("de-de");
            MBemerkung = bemerkung;
            m_location = location;
        }

        protected DIN1986Params DIN1986Params { get; }

        public abstract void CreateEinseitig(string strDateiName);

        /// <summary>
        /// Loads an embedded image resource and installs it as the page watermark above other
        /// content (ZOrder 9999). A missing resource leaves the watermark unchanged, and any
        /// exception is only logged, so report creation continues without a watermark.
        /// </summary>
        protected void SetWatermark()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();

                Stream stream = null;

                stream = assembly.GetManifestResourceStream("Evdania.Kostra.Bericht.Images.Schulversion.gif");

                if (stream != null)
                {
                    RenderImage ri = new RenderImage();
                    ri.ZOrder = 9999;
                    ri.Image = Image.FromStream(stream);
                    document.PageLayout.Watermark = ri;
                }
            }
            catch (Exception ex)
            {
                Evdania.IO.Logger.Log.Message("Fehler in SetWatermark: " + ex.Message);
            }
        }

        public KostraRaster KostraRaster { get; set; }

        public RasterZelle KostraRasterZelle { get; set; }

        /// <summary>
        /// Virtual so a subclass can change where a single precipitation value comes from; the base
        /// version reads it from the standard table passed to the constructor.
        /// </summary>
        protected virtual Niederschlag GetNiederschlagEinzel(Dauer dauer, Wiederkehrzeit wiederkehrzeit)
        {
            return TabelleStandard.GetNiederschlag(dauer, wiederkehrzeit);
        }

        /// <summary>
        /// Builds the page header and assigns it to the document, replacing any header set earlier.
        /// A left block 13 cm wide stacks a spacer, the heading, a thin grey rule and a subtitle. A
        /// 1.27 cm gap and a 5 × 2.8 cm logo follow to its right.
        /// </summary>
        protected void CreatePageHeader()
        {
            string textSpaceTop = "0.05cm";

            // Kopfzeile
            RenderArea raKopf = new RenderArea();
            raKopf.Style.Spacing.Bottom = "3mm";
            raKopf.Stacking = StackingRulesEnum.BlockLeftToRight;

            RenderArea rae = new RenderArea();
            rae.Stacking = StackingRulesEnum.BlockTopToBottom;
            rae.Style.Spacing.Bottom = "5mm";
            rae.Width = "13.0cm";

            RenderEmpty re = new RenderEmpty();
            re.Width = "0.5cm";
            re.Height = "1.0cm";

            rae.Children.Add(re);

            RenderText rt1 = new RenderText();
            rt1.Style.Font = FontUeberschrift1;
            rt1.Style.Spacing.Top = textSpaceTop;
            rt1.Width = "parent";
            rt1.Text = "ALVORIO 2020 ";

            rae.Children.Add(rt1);

            RenderLine rl = new RenderLine();
            rl.Style.ShapeLine = new LineDef("0.1mm", Color.Gray);
            rl.Width = "15.5cm";
            rl.Line.Y1 = "0.2mm";
            rl.Line.Y2 = "0.2mm";
            rl.Style.Spacing.Top = textSpaceTop;

            rae.Children.Add(rl);

            raKopf.Children.Add(rae);

            RenderText rt = new RenderText();
            rt.Style.Font = FontUeberschrift2;
            rt.Style.Spacing.Top = textSpaceTop;
            rt.Width = "parent";
            rt.Text = "Nach den Vorgaben des Deutschen Wetterdienstes - Hydrometeorologie -";

            // Added after rae was attached to raKopf; this still shows because raKopf holds a
            // reference to the same area.
            rae.Children.Add(rt);

            // Im Header wird ein Leerzeichen eingefügt, damit das Logo einigermaßen mit den Zwischenüberschriften ("Berechnung ...") verträgt
            re = new RenderEmpty();
            re.Width = "2.1cm";
            re.Height = "0.4cm";

            rae.Children.Add(re);

            re = new RenderEmpty();
            re.Width = "1.27cm";
            re.Height = "0.4cm";

            raKopf.Children.Add(re);

            RenderImage logoImage = new RenderImage();
            logoImage.Width = "5cm";
            logoImage.Height = "2.8cm";
            logoImage.Image = Properties.Resources.solnerexLogo;

            raKopf.Children.Add(logoImage);

            document.PageLayout.PageHeader = raKopf;
        }

        /// <summary>
        /// Appends a centred one- or two-line title block to the body. When secondPage is true the
        /// block forces a page break before itself, so it starts a new page. A null strTitel2 omits
        /// the second line, while an empty string still adds an empty line.
        /// </summary>
        protected void CreateTitle(string strTitel1, string strTitel2, bool secondPage = false)
        {
            RenderArea raBereichtTitel = new RenderArea();
            raBereichtTitel.Stacking = StackingRulesEnum.BlockTopToBottom;
            raBereichtTitel.Style.Spacing.Bottom = "5mm";
            raBereichtTitel.Width = "parent";

            if (secondPage)
            {
                raBereichtTitel.BreakBefore = BreakEnum.Page;
            }

            RenderText rt1 = new RenderText();
            rt1.Style.Font = FontUeberschrift1;
            rt1.Style.TextAlignHorz = AlignHorzEnum.Center;
            rt1.Style.Spacing.Top = textSpaceTop;
            rt1.Width = "parent";
            rt1.Text = strTitel1;

            raBereichtTitel.Children.Add(rt1);

            // 2. Titelzeile
            if (strTitel2 != null)
            {
                RenderText rt2 = new RenderText();
                rt2.Style.Font = FontUeberschrift1;
                rt2.Style.TextAlignHorz = AlignHorzEnum.Center;
                rt2.Style.Spacing.Top = textSpaceTop;
                rt2.Width = "parent";
                rt2.Text = strTitel2;

                raBereichtTitel.Children.Add(rt2);
            }

            document.Body.Children.Add(raBereichtTitel);

            // Runs on every title call while the school licence flag is set; repeated calls only
            // reinstall the same watermark.
            if (LizenzManager.Instance.IsSchullizenz)
                SetWatermark();
        }

        /// <summary>
        /// Appends a borderless key/value table in two column groups (label, colon, value). Rows
        /// are filled top to bottom with a running index, so optional rows shift the rows below
        /// them. Example without location and without surcharge: row 0 raster cell and INDEX_RC,
        /// row 1 Bemerkung, row 2 a blank spacer.
        /// </summary>
        protected virtual void CreateMetaData(bool isToleranzPage = false)
        {
            RenderTable rt = new RenderTable();
            rt.Style.Font = FontUeberschrift3;
            rt.Style.GridLines.All = LineDef.Empty;
            rt.Width = Unit.Auto;
            rt.ColumnSizingMode = TableSizingModeEnum.Auto;
            rt.RowSizingMode = TableSizingModeEnum.Auto;

            // Größen der Spalten
            double widthLeftValue = document.PageLayout.PageSettings.Width.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Mm) - document.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Mm);

            double colFirstWidth = 35.5;
            double colSecondWidth = 2;
            // Each half of the table gets half the usable width minus its label and colon columns:
            // 160 / 2 − 2 − 35.5 = 42.5 mm.
            double colMainWidth = widthLeftValue / 2 - colSecondWidth - colFirstWidth;

            // Spalten
            rt.Cols[0].Width = "35.5mm";
            rt.Cols[3].Width = "35.5mm";
            rt.Cols[1].Width = "2.0mm";
            rt.Cols[4].Width = "2.0mm";
            rt.Cols[2].Width = string.Format("{0}mm", colMainWidth);
            rt.Cols[5].Width = string.Format("{0}mm", colMainWidth);

            bool locationExists = !string.IsNullOrEmpty(m_location);
            rt.Cells[0, 0].Text = "Rasterfeld";
            rt.Cells[0, 1].Text = ":";
            rt.Cells[0, 2].Text = string.Format("Zeile {0}, Spalte {1}", kostraLocationProvider.ZeilenIndex,
                kostraLocationProvider.SpaltenIndex);

            rt.Cells[0, 3].Text = "INDEX_RC";
            rt.Cells[0, 4].Text = ":";
            // Null INDEX_RC prints as an empty cell.
            rt.Cells[0, 5].Text = kostraLocationProvider.IndexRC ?? string.Empty;

            int i = 1;
            if (locationExists)
            {
                rt.Cells[i, 0].Text = "Ortsname";
                rt.Cells[i, 1].Text = ":";
                rt.Cells[i, 2].Text = m_location;
                i++;
            }
            rt.Cells[i, 0].Text = "Bemerkung";
            rt.Cells[i, 1].Text = ":";
            rt.Cells[i, 2].Text = MBemerkung;
            i++;
            // The surcharge row and its explanatory note appear only when parameters exist, a
            // surcharge other than KeinZuschlag is selected, and this is not the tolerance page.
            // Both blocks test the same condition so the row and the note always appear together.
            if (DIN1986Params is not null &&
                DIN1986Params.Zuschlag !=
                EDIN1986Zuschlag.KeinZuschlag && !isToleranzPage)
            {
                rt.Cells[i, 0].Text = "Zuschlag";
                rt.Cells[i, 1].Text = ":";
                rt.Cells[i, 2].Text = DIN1986Params.ToString();
                i++;
            }
            
            // Blank spacer cell in the last row, giving the table extra space below its final data
            // row.
            rt.Cells[i, 0].Text = "      ";

            document.Body.Children.Add(rt);

            if (DIN1986Params is not null &&
                DIN1986Params.Zuschlag !=
                EDIN1986Zuschlag.KeinZuschlag && !isToleranzPage)
            {
                RenderText rtZuschlag = new RenderText
                {
                    Style = { Font = FontUeberschrift3, Spacing = { Top = "0.3cm", Bottom = "0.2cm" } },
                    Width = "14.0cm",
                    Text = "Die angezeigten Werte enthalten den gewählten Zuschlag auf die SOLNEREX-Ausgangswerte."
                };
                document.Body.Children.Add(rtZuschlag);
                // An extra blank text line separates the note from the following content.
                document.Body.Children.Add(new RenderText {Text = " "});
            }
        }

        /// <summary>
        /// Renders the overview map into a 1889 × 1889 bitmap without a visible control. Events
        /// stay suspended while layers are added; the view is set to the square extent around the
        /// selected cell. A fetched background image goes in as the bottom layer, the raster cells
        /// are drawn above it with outline symbology and row/column labels, and the selected cell
        /// is chosen by attribute so it is drawn with the thicker selection outline.
        /// </summary>
        private Image DrawMap()
        {
            Map map = new Map {Height = 1889, Width = 1889};
            var mf = new MapFrame(map) {Height = 1889, Width = 1889};
            mf.View = new Rectangle(0, 0, map.Width, map.Height);
            mf.SuspendEvents();

            // Add Layers
            IFeatureSet kostraRFS = KostraRaster.AsFeatureSet();
            MapGroup mapBackgroundGroup = new MapGroup();
            mf.Layers.Add(mapBackgroundGroup);

            // Get Bitmap from OnlineMapService
            Bitmap b = new Bitmap(1889, 1889);
            // The same extent is used for the view and for the background image bounds, so the
            // fetched image lines up with the cell polygons.
            mf.ViewExtents = ExtentKartenausschnitt;

            Bitmap mapBitmap = GdalHelper.FetchWMS(EOnlinedienst.OpenTopOpenMap_100m, ExtentKartenausschnitt.ToEnvelope(), new Size(1889, 1889));
            MapImageLayer mapBackgroundLayer = new MapImageLayer() { Image = new DotSpatial.Data.InRamImageData(mapBitmap) { Bounds = new DotSpatial.Data.RasterBounds(1889, 1889, ExtentKartenausschnitt) } };
            mapBackgroundGroup.Layers.Add(mapBackgroundLayer);

            // Get Raster Features            
            IMapFeatureLayer mfl = mapBackgroundGroup.Layers.Add(kostraRFS);
            mfl.Symbology = GetKOSTRARasterSymbology();
            mfl.UseDynamicVisibility = false;
            mfl.ShowLabels = true;

            var lbl = new MapLabelLayer(kostraRFS);
            mapBackgroundGroup.Layers.Add(lbl);
            lbl.UseDynamicVisibility = false;
            // Label expression prints "Z" with the row and, on a second line, "S" with the column
            // of each cell.
            lbl.Symbology = GeKOSTRARasterLabelSymbology("Z[ZeileStr]\nS[SpalteStr]");
            lbl.IsVisible = true;

            mfl.LabelLayer = lbl;
            mf.ResumeEvents();

            // Selecting the cell by its row and column makes the layer draw it with the selection
            // symbolizer from GetKOSTRARasterSymbology.
            mfl.SelectByAttribute($"Zeile = {KostraRasterZelle.Zeile} and Spalte = {KostraRasterZelle.Spalte}");

            using (Graphics graphics = Graphics.FromImage(b))
            {
                mf.Draw(new System.Windows.Forms.PaintEventArgs(graphics, Rectangle.Empty));
            }

            return b;
        }

        /// <summary>
        /// Adds the overview map page only when both raster and cell are set; otherwise it does
        /// nothing. The map is drawn first, so a failure while drawing adds no header or title. Any
        /// exception is logged and shown to the user in a message box, and the rest of the report
        /// is still built without this page.
        /// </summary>
        protected void CreateUebersichtskarte()
        {
            if (KostraRaster is not null && KostraRasterZelle is not null)
            {
                try
                {
                    PrepareKartenausschnitt();

                    CreatePageHeader();
                    CreateTitle("Übersichtskarte für das Rasterfeld",
                        string.Format("Zeile {0}, Spalte {1}", KostraRasterZelle.Zeile, KostraRasterZelle.Spalte), true);

                    CreateKartenausschnitt();
                }
                catch (Exception ex)
                {
                    Evdania.IO.Logger.Log.Message(ex);
                    System.Windows.Forms.MessageBox.Show("Die Berichtsseite mit der Übersichtskarte konnte nicht erzeugt werden.");
                }
            }
        }

        /// <summary>
        /// Square extent centred on the cell's computed centre, reaching BreiteUmrandung in every
        /// direction. Reading it throws if KostraRasterZelle is null.
        /// </summary>
        public Extent ExtentKartenausschnitt
        {
            get
            {
                Coordinate coordinate = KostraRasterZelle.BerechneterMittelpunktLAEA;
                return new Extent(coordinate.X - this.BreiteUmrandung, coordinate.Y - this.BreiteUmrandung, coordinate.X + this.BreiteUmrandung, coordinate.Y + this.BreiteUmrandung);
            }
        }

        /// <summary>
        /// Half the side length of the map square. With UmrandungRasterfelder = 1 it is 1.5 cell
        /// widths + 500, so the full side is 3 cell widths + 1000: the centre cell, one neighbour
        /// on each side and a 500-unit margin. CellWidth / 2 is integer division.
        /// </summary>
        private int BreiteUmrandung => this.UmrandungRasterfelder * RasterZelle.CellWidth + RasterZelle.CellWidth / 2 + 500;

        private void PrepareKartenausschnitt()
        {
            _kartenausschnitt = DrawMap();
        }

        /// <summary>
        /// Appends the map image drawn earlier in PrepareKartenausschnitt, scaled to 160 mm wide,
        /// followed by a centred attribution line filled with the current year.
        /// </summary>
        private void CreateKartenausschnitt()
        {
            RenderArea raMap = new RenderArea() { Name = "raKarte" };
            RenderImage riMap = new RenderImage();
            riMap.Stacking = StackingRulesEnum.BlockLeftToRight;
            riMap.Width = "160mm";
            riMap.Image = this._kartenausschnitt;
            raMap.Children.Add(riMap);
            RenderText rtAttrib = new RenderText();
            rtAttrib.Style.Font = this.FontFuss;
            rtAttrib.Style.TextColor = Color.FromArgb(64, 64, 64);
            rtAttrib.Style.TextAlignHorz = AlignHorzEnum.Center;
            rtAttrib.Style.Spacing.Top = textSpaceTop;
            rtAttrib.Width = "parent";
            rtAttrib.Text = string.Format(Properties.Resources.AttributionTopPlusOpen, DateTime.Now.Year);
            raMap.Children.Add(rtAttrib);
            document.Body.Children.Add(raMap);
        }

        /// <summary>
        /// Builds a single-category label scheme for the given expression. White halos keep labels
        /// readable over the background map, and collisions are not prevented so every cell keeps
        /// its label.
        /// </summary>
        private ILabelScheme GeKOSTRARasterLabelSymbology(string expr)
        {
            var labelScheme = new LabelScheme();
            var sy = new LabelSymbolizer
            {
                HaloEnabled = true,
                HaloSize = 12,
                HaloColor = Color.White,
                FontColor = Color.DarkSlateGray,
                FontFamily = "Segoe UI",
                FontSize = GetSymbologyFontSize(),
                Orientation = ContentAlignment.MiddleCenter,
                LabelPlacementMethod = LabelPlacementMethod.Centroid,
                PreventCollisions = false
            };

            var cs = labelScheme.AddCategory();
            cs.Symbolizer = sy;
            cs.Expression = expr;
            return labelScheme;
        }

        /// <summary>
        /// Larger rings show more cells on the same bitmap, so labels shrink: 2 gives 52, 3 gives
        /// 38, and every other value, including 0, 1 and above 3, gives 80.
        /// </summary>
        private int GetSymbologyFontSize()
        {
            switch (this.UmrandungRasterfelder)
            {
                case 2: return 52;
                case 3: return 38;
                default: return 80;
            }
        }

        /// <summary>
        /// One category for all cells: a transparent fill with a thin dark outline normally, and a
        /// thick semi-transparent blue outline when selected.
        /// </summary>
        private IPolygonScheme GetKOSTRARasterSymbology()
        {
            var psWhole = new PolygonScheme();
            psWhole.Categories.Clear();

            var ps1 = new PolygonSymbolizer(Color.Transparent);
            ps1.OutlineSymbolizer = new LineSymbolizer(Color.DarkSlateGray, 2.0);

            var ps2 = new PolygonSymbolizer(Color.Transparent);
            ps2.OutlineSymbolizer = new LineSymbolizer(Color.FromArgb(240, 49, 88, 146), 8.0);

            var pc = new PolygonCategory
            {
                Symbolizer = ps1,
                SelectionSymbolizer = ps2
            };

            psWhole.AddCategory(pc);

            return psWhole;
        }

        /// <summary>
        /// Builds the footer with a small logo and one text line holding the program's major, minor
        /// and build version from the running assembly, then replaces any previously set page
        /// footer. The first placeholder in the format string is filled with an empty string.
        /// </summary>
        protected void CreatePageFooter(bool mitSeitenanzahl, bool first = false)
        {
            RenderArea raFuss = new RenderArea();
            raFuss.Name = "fuss";
            raFuss.Style.Spacing.Top = "0.2cm";
            raFuss.Stacking = StackingRulesEnum.BlockLeftToRight;

            RenderImage riFuss = new RenderImage();
            riFuss.Width = "1.1cm";
            riFuss.Height = "0.6cm";
            riFuss.Stacking = StackingRulesEnum.BlockLeftToRight;
            riFuss.Style.Spacing.Left = "0.0cm";
            riFuss.Style.Spacing.Right = "0.2cm";
            riFuss.Image = Properties.Resources.logo;

            raFuss.Children.Add(riFuss);

            RenderText rtFusszeile = new RenderText();
            rtFusszeile.Style.Font = FontFuss;
            rtFusszeile.Style.TextColor = Color.FromArgb(64, 64, 64);
            rtFusszeile.Style.Spacing.Top = "0.2cm";
            rtFusszeile.Width = "parent";
            string fussTextFormat = "evdania ALVORIO 2020 {0} {1}.{2}.{3} · Copyright  © evdania GmbH 2023 · Musterweg 1 · 12345 Musterstadt · www.evdania.example";
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            rtFusszeile.Text = string.Format(fussTextFormat, string.Empty, version.Major, version.Minor, version.Build);

            raFuss.Children.Add(rtFusszeile);

            // Add Footer
            document.PageLayout.PageFooter = raFuss;
        }
    }
}
