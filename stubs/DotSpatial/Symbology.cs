// Stand-in for DotSpatial.Symbology (not served here): schemes, categories and symbolizers kept as plain data
// for the map stand-in; categories select their features with a DataTable filter expression.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DotSpatial.Symbology
{
    /// <summary>
    /// Keeps schemes, categories and symbolizers as plain data for the map's drawing. The enums
    /// have fewer values than DotSpatial's, which include modes such as Subtract and shapes such as
    /// Diamond and Star.
    /// </summary>
    public enum ModifySelectionMode { Replace, Append }
    public enum LabelPlacementMethod { Centroid }
    public enum PointShape { Ellipse, Rectangle }
    public enum ScaleMode { Geographic }
    public enum DynamicVisibilityMode { ZoomedIn }

    public interface IDynamicVisibility
    {
        bool UseDynamicVisibility { get; set; }
        DynamicVisibilityMode DynamicVisibilityMode { get; set; }
        double DynamicVisibilityWidth { get; set; }
    }

    public class Size2D
    {
        public Size2D(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public class Position2D
    {
        public Position2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class LineSymbolizer
    {
        public LineSymbolizer(Color color, double width) : this(Color.Transparent, color, width, DashStyle.Solid, LineCap.Flat)
        {
        }

        public LineSymbolizer(Color outlineColor, Color color, double width, DashStyle dashStyle, LineCap cap)
        {
            // The outline colour and line cap are ignored here, unlike DotSpatial, which builds
            // its line strokes from them.
            Color = color;
            Width = width;
            DashStyle = dashStyle;
        }

        public Color Color { get; }
        public double Width { get; }
        public DashStyle DashStyle { get; }
    }

    public class PolygonSymbolizer
    {
        public PolygonSymbolizer(Color fillColor)
        {
            FillColor = fillColor;
        }

        public Color FillColor { get; }
        public LineSymbolizer OutlineSymbolizer { get; set; }
    }

    public class Symbol
    {
        public Position2D Offset { get; set; } = new Position2D(0, 0);
    }

    public class PointSymbolizer
    {
        public PointSymbolizer(Image image, double size)
        {
            Image = image;
            Size = new Size2D(size, size);
        }

        public PointSymbolizer(Color color, PointShape shape, double size)
        {
            // The shape is ignored here and points are drawn as circles, unlike DotSpatial, which
            // builds a symbol of the given shape.
            Color = color;
            Size = new Size2D(size, size);
        }

        public Image Image { get; }
        public Color Color { get; }
        public Size2D Size { get; private set; }
        public List<Symbol> Symbols { get; } = new List<Symbol> { new Symbol() };
        public ScaleMode ScaleMode { get; set; }
        internal Pen Outline { get; private set; }

        public void SetSize(Size2D size) => Size = size;

        public void SetOutline(Color color, double width) => Outline = new Pen(color, (float)width);
    }

    public class LabelSymbolizer
    {
        public bool HaloEnabled { get; set; }
        public int HaloSize { get; set; }
        public Color HaloColor { get; set; }
        public Color FontColor { get; set; }
        public float FontColorOpacity { get; set; } = 1;
        public string FontFamily { get; set; } = "Arial";
        public float FontSize { get; set; } = 10;
        public float OffsetY { get; set; }
        public ContentAlignment Orientation { get; set; }
        public LabelPlacementMethod LabelPlacementMethod { get; set; }
        public bool PreventCollisions { get; set; }
        public string PriorityField { get; set; }
    }

    public interface ICategory
    {
        string FilterExpression { get; set; }
    }

    public class FeatureCategory<TSymbolizer> : ICategory
    {
        public TSymbolizer Symbolizer { get; set; }
        public TSymbolizer SelectionSymbolizer { get; set; }
        public string FilterExpression { get; set; }
    }

    public class PolygonCategory : FeatureCategory<PolygonSymbolizer>
    {
    }

    public class LineCategory : FeatureCategory<LineSymbolizer>
    {
    }

    public class PointCategory : FeatureCategory<PointSymbolizer>
    {
    }

    public class LabelCategory
    {
        public LabelSymbolizer Symbolizer { get; set; }

        /// <summary>
        /// Label text with field names in brackets, e.g. "Z[ZeileStr]".
        /// </summary>
        public string Expression { get; set; }
    }

    public interface IFeatureScheme
    {
        List<ICategory> Categories { get; }
    }

    public class FeatureScheme : IFeatureScheme
    {
        public List<ICategory> Categories { get; } = new List<ICategory>();

        public void AddCategory(ICategory category) => Categories.Add(category);
    }

    public interface IPolygonScheme : IFeatureScheme
    {
        void AddCategory(ICategory category);
    }

    public interface ILineScheme : IFeatureScheme
    {
        void AddCategory(ICategory category);
    }

    public interface IPointScheme : IFeatureScheme
    {
        void AddCategory(ICategory category);
    }

    public class PolygonScheme : FeatureScheme, IPolygonScheme
    {
    }

    public class LineScheme : FeatureScheme, ILineScheme
    {
    }

    public class PointScheme : FeatureScheme, IPointScheme
    {
    }

    public interface ILabelScheme
    {
        List<LabelCategory> Categories { get; }
    }

    public class LabelScheme : ILabelScheme
    {
        public List<LabelCategory> Categories { get; } = new List<LabelCategory>();

        public LabelCategory AddCategory()
        {
            var category = new LabelCategory();
            Categories.Add(category);
            return category;
        }
    }
}
