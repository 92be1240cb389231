/*
 * Builds DotSpatial polygon, line, point and label schemes for map layers such as Gewaesser,
 * Grenzen, Staatsgrenzen, PLZ-Gebiete, Kreis- and Gemeindegrenzen, Siedlungsflächen, BAB, markers,
 * Orte and the KOSTRA raster. Each public method builds a fresh scheme with new symbolizers on
 * every call; the only state they share is the static read-only colors. The KOSTRA raster scheme
 * has two forms. Without a Dauer it has one outline-only category. With a Dauer it has one colored
 * category per interval from KOSTRAFarben, picked by a filter on the hN attribute. Orte symbols
 * are chosen from an ortsstufe code from 0 to 14, unless the ortslage flag overrides it.
 */
using C1.WPF.FlexChart;
using DotSpatial.Symbology;
using Evdania.Kostra.AlvoRio.Properties;
using Evdania.Libs.KOSTRA2020.Core;
using System;
using System.Drawing;
using System.Globalization;

namespace Evdania.Kostra.AlvoRio.Map
{
    public static class SymbolHelper
    {
        static readonly Color _gewaesserColor = Color.FromArgb(255, 156, 192, 249);
        /// <summary>
        /// The two raster outline colors both use alpha 128, so cell borders are half transparent.
        /// The white one is used when onlineMode is false, the gray one when it is true.
        /// </summary>
        static readonly Color _kostraRasterOutlineColorOfflineMode = Color.FromArgb(128, 255, 255, 255);
        static readonly Color _kostraRasterOutlineColorOnlineMode = Color.FromArgb(128, 68, 68, 68);
        /// <summary>
        /// Alpha 240 keeps the 3 px selection outline nearly opaque, so it stands out against the
        /// half-transparent cell outlines.
        /// </summary>
        static readonly Color _kostraRasterSelectionSymbolizerColor = Color.FromArgb(240, 49, 88, 146);
        static readonly Color _grenzenColor = Color.DarkSlateGray;
        static readonly Color _plzColor = Color.FromArgb(240, 188, 13, 52);
        static readonly Color _kreisColor = Color.DarkGreen;
        static readonly Color _gemeindeColor = Color.SaddleBrown;

        /// <summary>
        /// Builds the uncolored raster scheme used when no Dauer is given. It has a single category
        /// with a transparent fill, so only the cell outlines show: 1 px in the mode color, or 3 px
        /// in the selection color for selected cells.
        /// </summary>
        static IPolygonScheme GetKOSTRARasterSymbologyInternal(bool onlineMode)
        {
            IPolygonScheme kostraRasterSymbology = new PolygonScheme();
            var outlineColor = onlineMode ? _kostraRasterOutlineColorOnlineMode : _kostraRasterOutlineColorOfflineMode;

            var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(outlineColor, 1) };
            var selectionSymbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(_kostraRasterSelectionSymbolizerColor, 3) };
            var category = new PolygonCategory { Symbolizer = symbolizer, SelectionSymbolizer = selectionSymbolizer };
            kostraRasterSymbology.AddCategory(category);

            return kostraRasterSymbology;
        }

        /// <summary>
        /// Builds a label scheme with one category whose Expression is the caller's string, so the
        /// caller decides which attribute text appears. Labels are 16 pt black at half opacity with
        /// a white halo and are placed at each polygon's centroid. Because PreventCollisions is
        /// false, overlapping labels are not thinned out.
        /// </summary>
        public static ILabelScheme GeKOSTRARasterLabelSymbology(string expr)
        {
            var result = new LabelScheme();
            var symbolizer = new LabelSymbolizer()
            {
                HaloEnabled = true,
                HaloColor = Color.White,
                FontColor = Color.Black,
                FontFamily = "Segoe UI",
                FontColorOpacity = 0.5f,
                FontSize = 16,
                Orientation = System.Drawing.ContentAlignment.MiddleCenter,
                LabelPlacementMethod = LabelPlacementMethod.Centroid,
                PreventCollisions = false,
            };

            var cat = result.AddCategory();
            cat.Symbolizer = symbolizer;
            cat.Expression = expr;

            return result;
        }

        public static IPolygonScheme GetGewaesserSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();
            // The symbolizer gets no outline symbolizer, so only the opaque fill color is defined.
            var symbolizer = new PolygonSymbolizer(_gewaesserColor) { OutlineSymbolizer = null };
            var category = new PolygonCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        /// <summary>
        /// When dashed is true, the outline uses the five-argument LineSymbolizer: a transparent
        /// first color, the border color as the second, 1 px width, a Dash pattern and NoAnchor
        /// caps. Otherwise the outline is a plain solid 1 px line in the same color.
        /// </summary>
        public static IPolygonScheme GetGrenzenSymbology(bool dashed = false)
        {
            IPolygonScheme scheme = new PolygonScheme();
            var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = dashed ? new LineSymbolizer(Color.Transparent, _grenzenColor, 1, System.Drawing.Drawing2D.DashStyle.Dash, System.Drawing.Drawing2D.LineCap.NoAnchor) : new LineSymbolizer(_grenzenColor, 1) };
            var category = new PolygonCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        /// <summary>
        /// Splits the features into two categories by the MAIN attribute. Features with MAIN = 1
        /// get a solid outline and those with MAIN = 0 get a dashed one. A feature whose MAIN value
        /// is anything else matches neither filter expression.
        /// </summary>
        public static IPolygonScheme GetStaatsgrenzenSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();

            {
                // Hauptsymbol
                var symbolizer = new PolygonSymbolizer(Color.Transparent)
                { OutlineSymbolizer = new LineSymbolizer(_grenzenColor, 1) };
                // The braces around each category give the repeated variable names their own
                // scope, so the two symbolizer and category variables can share names.
                var category = new PolygonCategory
                {
                    Symbolizer = symbolizer,
                    FilterExpression = "[MAIN] = 1"
                };

                scheme.AddCategory(category);
            }

            {
                // Zusätzliche Symbole
                var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(Color.Transparent, _grenzenColor, 1, System.Drawing.Drawing2D.DashStyle.Dash, System.Drawing.Drawing2D.LineCap.NoAnchor) };
                var category = new PolygonCategory
                {
                    Symbolizer = symbolizer,
                    FilterExpression = "[MAIN] = 0",
                };

                scheme.AddCategory(category);
            }

            return scheme;
        }

        /// <summary>
        /// The normal and selection symbolizers share the same dashed style and PLZ color. Only the
        /// width changes, from 1 px to 3 px, so a selected area keeps its look but gets a heavier
        /// line.
        /// </summary>
        public static IPolygonScheme GetPLZGebieteSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();
            var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(Color.Transparent, _plzColor, 1, System.Drawing.Drawing2D.DashStyle.Dash, System.Drawing.Drawing2D.LineCap.NoAnchor) };
            var selectionSymbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(Color.Transparent, _plzColor, 3, System.Drawing.Drawing2D.DashStyle.Dash, System.Drawing.Drawing2D.LineCap.NoAnchor) };
            var category = new PolygonCategory { Symbolizer = symbolizer, SelectionSymbolizer = selectionSymbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        public static IPolygonScheme GetKreisgrenzenSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();
            // Uses the five-argument LineSymbolizer with DashStyle.Solid, so the line is
            // continuous. It differs from GetGemeindegrenzenSymbology only in its color.
            var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(Color.Transparent, _kreisColor, 1, System.Drawing.Drawing2D.DashStyle.Solid, System.Drawing.Drawing2D.LineCap.NoAnchor) };
            var category = new PolygonCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        public static IPolygonScheme GetGemeindegrenzenSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();
            var symbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(Color.Transparent, _gemeindeColor, 1, System.Drawing.Drawing2D.DashStyle.Solid, System.Drawing.Drawing2D.LineCap.NoAnchor) };
            var category = new PolygonCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        public static IPolygonScheme GetSiedlungsflächenSymbology()
        {
            IPolygonScheme scheme = new PolygonScheme();
            // Light pink opaque fill with no outline symbolizer, so neighboring areas blend into
            // one another.
            var symbolizer = new PolygonSymbolizer(Color.FromArgb(255, 255, 194, 194)) { OutlineSymbolizer = null };
            var category = new PolygonCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        public static ILineScheme GetBABSymbology()
        {
            ILineScheme scheme = new LineScheme();
            // A 4 px line with flat caps built from two colors: a pale first color and a stronger
            // second one.
            var symbolizer = new LineSymbolizer(Color.FromArgb(255, 253, 232, 171), Color.FromArgb(255, 251, 199, 80), 4, System.Drawing.Drawing2D.DashStyle.Solid, System.Drawing.Drawing2D.LineCap.Flat);
            var category = new LineCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        /// <summary>
        /// The marker image is created at 32, then resized to 20 × 32. It gets an offset of (1,
        /// 16), where 16 is DEFAULT_MARKER_SIZE / 2, so the image is shifted by half its height.
        /// Geographic ScaleMode measures the size in map units, so the marker grows and shrinks
        /// with zoom instead of keeping a fixed pixel size.
        /// </summary>
        public static IPointScheme GetMarkerLayerSymbology()
        {
            const int DEFAULT_MARKER_SIZE = 32;

            IPointScheme scheme = new PointScheme();
            var symbolizer = new PointSymbolizer(Resources.WorkItem_32xLG, DEFAULT_MARKER_SIZE);
            symbolizer.SetSize(new DotSpatial.Symbology.Size2D(20, 32));
            symbolizer.Symbols[0].Offset = new DotSpatial.Symbology.Position2D(1, DEFAULT_MARKER_SIZE / 2);
            symbolizer.ScaleMode = ScaleMode.Geographic;
            var category = new PointCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        /// <summary>
        /// If dauer is null, the uncolored base scheme is returned and wiederkehrzeit is ignored.
        /// If dauer is given, wiederkehrzeit is required, and a null value throws
        /// ArgumentNullException. Each interval from KOSTRAFarben becomes one category whose fill
        /// uses the interval's RGB with a fixed alpha of 192; the interval color's own alpha is
        /// dropped. Its filter keeps hN values above the lower bound and up to and including the
        /// upper bound. For example, bounds 12.34 and 15 become "[hN] &gt; 12.3 and [hN] &lt;=
        /// 15.0". The F1 format rounds to one decimal, and the invariant culture always writes a
        /// point as the decimal separator.
        /// </summary>
        public static IPolygonScheme GetKOSTRARasterSymbology(bool onlineMode, Dauer dauer = null, Wiederkehrzeit wiederkehrzeit = null)
        {
            if (dauer == null)
                return GetKOSTRARasterSymbologyInternal(onlineMode);
            if (wiederkehrzeit == null)
                throw new ArgumentNullException(nameof(wiederkehrzeit));

            IPolygonScheme kostraRasterSymbology = new PolygonScheme();
            var outlineColor = onlineMode ? _kostraRasterOutlineColorOnlineMode : _kostraRasterOutlineColorOfflineMode;

            var transparency = 192;

            kostraRasterSymbology.Categories.Clear();
            var intervalle = KOSTRAFarben.GetIntervalle(dauer, wiederkehrzeit);
            foreach (var intervall in intervalle)
            {
                var symbolizer = new PolygonSymbolizer(Color.FromArgb(transparency, intervall.Farbe.R, intervall.Farbe.G, intervall.Farbe.B)) { OutlineSymbolizer = new LineSymbolizer(outlineColor, 1) };
                var selectionSymbolizer = new PolygonSymbolizer(Color.Transparent) { OutlineSymbolizer = new LineSymbolizer(_kostraRasterSelectionSymbolizerColor, 3) };
                var category = new PolygonCategory { Symbolizer = symbolizer, SelectionSymbolizer = selectionSymbolizer, FilterExpression = "[hN] > " + intervall.UntereIntervallgrenze.ToString("F1", CultureInfo.InvariantCulture) + " and [hN] <= " + intervall.ObereIntervallgrenze.ToString("F1", CultureInfo.InvariantCulture) };
                kostraRasterSymbology.AddCategory(category);
            }

            return kostraRasterSymbology;
        }

        /// <summary>
        /// Takes the fill, shape and size from GetOrteSymbolizer, then adds a 1 px black outline
        /// and wraps the result in a single-category point scheme. An unsupported ortsstufe throws
        /// from here, before any scheme is returned.
        /// </summary>
        public static IPointScheme GetOrteLayerSymbology(int ortsstufe, bool ortslage)
        {
            IPointScheme scheme = new PointScheme();
            scheme.Categories.Clear();

            var symbolizer = GetOrteSymbolizer(ortsstufe, ortslage);
            symbolizer.SetOutline(Color.Black, 1);
            var category = new PointCategory { Symbolizer = symbolizer };
            scheme.AddCategory(category);

            return scheme;
        }

        /// <summary>
        /// If ortslage is true, it wins over ortsstufe and the result is always a 5 px ForestGreen
        /// ellipse. Otherwise, codes 0–7 give an IndianRed ellipse of size 7, codes 8–9 a white
        /// ellipse of size 7, codes 10–11 a white ellipse of size 9, and codes 12–14 an IndianRed
        /// rectangle of size 11. Any other value, including negative ones, throws
        /// NotImplementedException. For example, ortsstufe 10 with ortslage false gives a white
        /// ellipse of size 9.
        /// </summary>
        private static PointSymbolizer GetOrteSymbolizer(int ortsstufe, bool ortslage)
        {
            if (ortslage)
                return new PointSymbolizer(Color.ForestGreen, DotSpatial.Symbology.PointShape.Ellipse, 5);

            switch (ortsstufe)
            {
                case 0: //0	Millionenstadt
                case 1: //1	Oberzentrum, MittZentr, Großstadt
                case 2:
                case 3:
                case 4: //4	Autobahnkreuz
                case 5:
                case 6: //6	Kreisstadt
                case 7: //7	Ober- Mittelzentrum
                    return new PointSymbolizer(Color.IndianRed, DotSpatial.Symbology.PointShape.Ellipse, 7);
                case 8:
                case 9: //9	Grundzentrum
                    return new PointSymbolizer(Color.White, DotSpatial.Symbology.PointShape.Ellipse, 7);
                case 10: //10	Gemeinde
                case 11: //11	AnschlussstGrund
                    return new PointSymbolizer(Color.White, DotSpatial.Symbology.PointShape.Ellipse, 9);
                case 12: //12	Ort
                case 13: //13	Siedlung
                case 14: //14	PSatz, Bahnhof ohne Personenhalt
                    return new PointSymbolizer(Color.IndianRed, DotSpatial.Symbology.PointShape.Rectangle, 11);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Labels each place with its Name attribute in 10 pt black text with a white halo,
        /// anchored bottom-center and shifted by OffsetY -3. Collision prevention is on, and the
        /// Einwohner field is used to rank labels when they compete for space.
        /// </summary>
        public static ILabelScheme GetOrteLabelSymbology()
        {
            var result = new LabelScheme();
            var symbolizer = new LabelSymbolizer()
            {
                HaloEnabled = true,
                HaloColor = Color.White,
                FontColor = Color.Black,
                FontFamily = "Segoe UI",
                OffsetY = -3,
                FontSize = 10,
                Orientation = System.Drawing.ContentAlignment.BottomCenter,
                PreventCollisions = true,
                PriorityField = "Einwohner"
            };

            var cat = result.AddCategory();
            cat.Symbolizer = symbolizer;
            cat.Expression = "[Name]";

            return result;
        }
    }
}
