// Stand-in for DotSpatial.Controls (not served here). The map control is a renderer and is not rebuilt: this
// Windows Forms control keeps its layers, extents, function mode and selection, answers the program's calls,
// forwards mouse input to the active map function, and draws the visible layers plainly (images, outlines,
// category fills, the selection and labels) so the program can run. A layer in a map's layers redraws that map
// when its visibility or symbology is set.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DotSpatial.Data;
using DotSpatial.Projections;
using DotSpatial.Symbology;
using NetTopologySuite.Geometries;
using Point = NetTopologySuite.Geometries.Point;

namespace DotSpatial.Controls
{
    /// <summary>
    /// Keeps the map's layers and view in memory and paints them with GDI+. Map hands each paint to
    /// its MapFrame, which scales projected coordinates linearly onto the client area and has each
    /// shown layer draw itself. Changes to a joined layer's visibility or symbology reach
    /// Map.Invalidate through the chained Changed delegates. Mouse input goes to the one active map
    /// function, except in Pan mode, where the view shifts by the drag when the button is released.
    /// FunctionMode and ActionMode here have fewer values than DotSpatial's enums, which also
    /// include modes such as ZoomIn, Info and Never.
    /// </summary>
    public enum FunctionMode { Select, Pan }
    public enum ActionMode { Always }

    public class GeoMouseArgs : MouseEventArgs
    {
        public GeoMouseArgs(MouseEventArgs e, Map map) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Map = map;
            GeographicLocation = map.PixelToProj(e.Location);
        }

        public Map Map { get; }
        public Coordinate GeographicLocation { get; }
    }

    public class ExtentArgs : EventArgs
    {
        public ExtentArgs(Extent extent)
        {
            Extent = extent;
        }

        public Extent Extent { get; }
    }

    /// <summary>
    /// A tool of the map that receives its mouse input while active.
    /// </summary>
    public abstract class MapFunction
    {
        protected MapFunction(Map map)
        {
            Map = map;
        }

        public Map Map { get; }

        public virtual void OnMouseDown(GeoMouseArgs e)
        {
        }

        public virtual void OnMouseMove(GeoMouseArgs e)
        {
        }

        public virtual void OnMouseUp(GeoMouseArgs e)
        {
        }

        public virtual void OnDraw(Graphics graphics)
        {
        }
    }

    public interface IMapLayer
    {
        bool IsVisible { get; set; }
        ProjectionInfo Projection { get; set; }
        Extent Extent { get; }
    }

    public abstract class MapLayer : IMapLayer, IDynamicVisibility
    {
        private bool isVisible = true;

        /// <summary>
        /// Redraws what holds the layer; set when the layer is added to layers.
        /// </summary>
        internal Action Changed;

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                Changed?.Invoke();
            }
        }

        public ProjectionInfo Projection { get; set; }
        public abstract Extent Extent { get; }
        public bool UseDynamicVisibility { get; set; }
        public DynamicVisibilityMode DynamicVisibilityMode { get; set; }
        public double DynamicVisibilityWidth { get; set; }

        /// <summary>
        /// Hidden when dynamic visibility says so for the current view width.
        /// </summary>
        internal bool IsShownAt(Extent view) => IsVisible && (!UseDynamicVisibility || view == null || view.Width <= DynamicVisibilityWidth);

        internal abstract void Draw(Graphics g, Func<double, double, PointF> toPixel, Extent view);
    }

    public class MapImageLayer : MapLayer
    {
        public MapImageLayer()
        {
        }

        public MapImageLayer(IImageData image)
        {
            Image = image;
        }

        public IImageData Image { get; set; }

        public override Extent Extent => Image?.Extent;

        internal override void Draw(Graphics g, Func<double, double, PointF> toPixel, Extent view)
        {
            var e = Image?.Bounds?.Extent;
            if (e == null)
                return;
            var topLeft = toPixel(e.MinX, e.MaxY);
            var bottomRight = toPixel(e.MaxX, e.MinY);
            g.DrawImage(Image.Image, RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y));
        }
    }

    public class MapLabelLayer : MapLayer
    {
        public MapLabelLayer(IFeatureSet featureSet)
        {
            FeatureSet = featureSet;
        }

        public IFeatureSet FeatureSet { get; }
        public ILabelScheme Symbology { get; set; }
        public override Extent Extent => FeatureSet.Extent;

        /// <summary>
        /// Only the first label category is used, and each label is centred on its feature's
        /// centroid with no halo, collision check or priority, so most LabelSymbolizer settings
        /// have no effect here, unlike DotSpatial's label layer.
        /// </summary>
        internal override void Draw(Graphics g, Func<double, double, PointF> toPixel, Extent view)
        {
            var category = Symbology?.Categories.FirstOrDefault();
            if (category?.Expression == null)
                return;
            var s = category.Symbolizer ?? new LabelSymbolizer();
            using (var font = new Font(s.FontFamily, s.FontSize))
            using (var brush = new SolidBrush(s.FontColor))
            {
                foreach (var feature in FeatureSet.Features)
                {
                    var text = Regex.Replace(category.Expression, @"\[([^\]]+)\]", m => Convert.ToString(feature.DataRow[m.Groups[1].Value]));
                    var c = feature.Geometry.Centroid;
                    var p = toPixel(c.X, c.Y);
                    var size = g.MeasureString(text, font);
                    g.DrawString(text, font, brush, p.X - size.Width / 2, p.Y - size.Height / 2 + s.OffsetY);
                }
            }
        }
    }

    public interface IFeatureLayer : IMapLayer, IDynamicVisibility
    {
        IFeatureScheme Symbology { get; set; }
        IFeatureSet DataSet { get; }
        MapLabelLayer LabelLayer { get; set; }
        bool ShowLabels { get; set; }
        void ClearSelection();
        void SelectByAttribute(string filterExpression, ModifySelectionMode mode = ModifySelectionMode.Replace);
        void AssignFastDrawnStates();
    }

    public interface IMapFeatureLayer : IFeatureLayer
    {
    }

    public class MapFeatureLayer : MapLayer, IMapFeatureLayer
    {
        private readonly HashSet<IFeature> _selection = new HashSet<IFeature>();
        private IFeatureScheme symbology;

        public MapFeatureLayer(IFeatureSet featureSet)
        {
            DataSet = featureSet;
            Projection = featureSet.Projection;
        }

        public IFeatureScheme Symbology
        {
            get => symbology;
            set
            {
                symbology = value;
                Changed?.Invoke();
            }
        }

        public IFeatureSet DataSet { get; }
        public MapLabelLayer LabelLayer { get; set; }
        public bool ShowLabels { get; set; }
        public override Extent Extent => DataSet.Extent;

        public void ClearSelection() => _selection.Clear();

        /// <summary>
        /// Selects the features whose attributes meet the DataTable filter expression.
        /// </summary>
        public void SelectByAttribute(string filterExpression, ModifySelectionMode mode = ModifySelectionMode.Replace)
        {
            var rows = new HashSet<DataRow>(DataSet.DataTable.Select(filterExpression));
            var features = DataSet.Features.Where(f => rows.Contains(f.DataRow)).ToList();
            if (mode == ModifySelectionMode.Replace)
                _selection.Clear();
            foreach (var feature in features)
                _selection.Add(feature);
        }

        public void AssignFastDrawnStates()
        {
        }

        internal override void Draw(Graphics g, Func<double, double, PointF> toPixel, Extent view)
        {
            var categories = Symbology?.Categories ?? new List<ICategory>();
            foreach (var feature in DataSet.Features)
            {
                var category = categories.FirstOrDefault(c => c.FilterExpression == null || DataSet.DataTable.Select(c.FilterExpression).Contains(feature.DataRow));
                if (category == null && categories.Count > 0)
                    continue;
                var selected = _selection.Contains(feature);
                DrawGeometry(g, toPixel, feature.Geometry, category, selected);
            }
            if (ShowLabels && LabelLayer != null && LabelLayer.IsShownAt(view))
                LabelLayer.Draw(g, toPixel, view);
        }

        private static void DrawGeometry(Graphics g, Func<double, double, PointF> toPixel, Geometry geometry, ICategory category, bool selected)
        {
            for (var i = 0; i < geometry.NumGeometries; i++)
            {
                var part = geometry.GetGeometryN(i);
                if (part is Point point)
                {
                    var p = toPixel(point.X, point.Y);
                    var symbolizer = (category as PointCategory)?.Symbolizer;
                    var size = (float)(symbolizer?.Size.Width ?? 6);
                    if (symbolizer?.Image != null)
                        g.DrawImage(symbolizer.Image, p.X - size / 2, p.Y - (float)symbolizer.Size.Height, size, (float)symbolizer.Size.Height);
                    else
                    {
                        using (var brush = new SolidBrush(symbolizer?.Color ?? Color.Black))
                            g.FillEllipse(brush, p.X - size / 2, p.Y - size / 2, size, size);
                        if (symbolizer?.Outline != null)
                            g.DrawEllipse(symbolizer.Outline, p.X - size / 2, p.Y - size / 2, size, size);
                    }
                    continue;
                }
                var rings = part is Polygon polygon ? new[] { polygon.ExteriorRing }.Concat(polygon.InteriorRings) : new[] { (LineString)part };
                foreach (var ring in rings)
                {
                    var pixels = ring.Coordinates.Select(c => toPixel(c.X, c.Y)).ToArray();
                    if (pixels.Length < 2)
                        continue;
                    var polygonCategory = category as PolygonCategory;
                    var symbolizer = selected ? polygonCategory?.SelectionSymbolizer ?? polygonCategory?.Symbolizer : polygonCategory?.Symbolizer;
                    if (symbolizer != null && part is Polygon && symbolizer.FillColor.A > 0)
                        using (var brush = new SolidBrush(symbolizer.FillColor))
                            g.FillPolygon(brush, pixels);
                    var line = symbolizer != null ? symbolizer.OutlineSymbolizer : (category as LineCategory)?.Symbolizer;
                    if (line == null && symbolizer != null)
                        continue;
                    using (var pen = new Pen(line?.Color ?? Color.DimGray, (float)(line?.Width ?? 1)) { DashStyle = line?.DashStyle ?? System.Drawing.Drawing2D.DashStyle.Solid })
                        g.DrawLines(pen, pixels);
                }
            }
        }
    }

    public class LayerCollection : List<IMapLayer>
    {
        internal Action Changed;
        public IMapFeatureLayer Add(IFeatureSet featureSet)
        {
            var layer = new MapFeatureLayer(featureSet);
            Add(layer);
            return layer;
        }

        /// <summary>
        /// Opens a shapefile as a feature layer.
        /// </summary>
        public IMapLayer Add(string fileName) => Add((IFeatureSet)DataManager.DefaultDataManager.OpenFile(fileName));

        public new IMapLayer Add(IMapLayer layer)
        {
            base.Add(layer);
            Join(layer);
            return layer;
        }

        public new void Insert(int index, IMapLayer layer)
        {
            base.Insert(index, layer);
            Join(layer);
        }

        private void Join(IMapLayer layer)
        {
            if (layer is MapLayer mapLayer)
                mapLayer.Changed = () => Changed?.Invoke();
        }
    }

    public class MapGroup : MapLayer
    {
        public MapGroup()
        {
            Layers.Changed = () => Changed?.Invoke();
        }

        public LayerCollection Layers { get; } = new LayerCollection();

        public override Extent Extent => null;

        internal override void Draw(Graphics g, Func<double, double, PointF> toPixel, Extent view)
        {
            foreach (var layer in Layers.OfType<MapLayer>().Where(l => l.IsShownAt(view)))
                layer.Draw(g, toPixel, view);
        }
    }

    /// <summary>
    /// The layers and the view of a map; Draw paints them into any graphics.
    /// </summary>
    public class MapFrame : MapGroup
    {
        private Extent viewExtents = new Extent(0, 0, 1, 1);
        private int suspended;

        public MapFrame(Map map)
        {
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public Rectangle View { get; set; }

        public Extent ViewExtents
        {
            get => viewExtents;
            set
            {
                viewExtents = value.Copy();
                if (suspended == 0)
                    ViewExtentsChanged?.Invoke(this, new ExtentArgs(viewExtents));
            }
        }

        public event EventHandler<ExtentArgs> ViewExtentsChanged;

        public void SuspendEvents() => suspended++;

        public void ResumeEvents() => suspended = Math.Max(0, suspended - 1);

        public void Draw(PaintEventArgs e)
        {
            var area = View.Width > 0 ? View : new Rectangle(0, 0, Width, Height);
            Draw(e.Graphics, (x, y) => new PointF(
                (float)(area.X + (x - viewExtents.MinX) / viewExtents.Width * area.Width),
                (float)(area.Y + (viewExtents.MaxY - y) / viewExtents.Height * area.Height)), viewExtents);
        }
    }

    public class Map : UserControl
    {
        private FunctionMode functionMode;
        private MapFunction activeFunction;
        private System.Drawing.Point? panStart;

        public Map()
        {
            MapFrame = new MapFrame(this);
            MapFrame.ViewExtentsChanged += (s, e) =>
            {
                ViewExtentsChanged?.Invoke(this, e);
                Invalidate();
            };
            MapFrame.Changed = Invalidate;
            DoubleBuffered = true;
        }

        public MapFrame MapFrame { get; }
        public LayerCollection Layers => MapFrame.Layers;
        public ProjectionInfo Projection { get; set; }
        /// <summary>
        /// Stored but without effect here: layers in another projection are drawn as they are,
        /// whereas DotSpatial reprojects added layers when this is Always.
        /// </summary>
        public ActionMode ProjectionModeReproject { get; set; }
        public Extent MaxExtent { get; set; }

        public Extent ViewExtents
        {
            get => MapFrame.ViewExtents;
            set => MapFrame.ViewExtents = value;
        }

        public FunctionMode FunctionMode
        {
            get => functionMode;
            // Only stores the mode in this stub; DotSpatial's setter also activates its built-in
            // map function for that mode.
            set => functionMode = value;
        }

        public event EventHandler<GeoMouseArgs> GeoMouseMove;
        public event EventHandler<ExtentArgs> ViewExtentsChanged;

        public void ActivateMapFunction(MapFunction function) => activeFunction = function;

        public void ZoomToUserDefinedMaxExtent()
        {
            if (MaxExtent != null)
                ViewExtents = MaxExtent;
        }

        public void ZoomIn() => Zoom(0.5);

        public void ZoomOut() => Zoom(2);

        private void Zoom(double factor)
        {
            var c = ViewExtents.Center;
            var w = ViewExtents.Width * factor / 2;
            var h = ViewExtents.Height * factor / 2;
            ViewExtents = new Extent(c.X - w, c.Y - h, c.X + w, c.Y + h);
        }

        public Coordinate PixelToProj(System.Drawing.Point point)
        {
            var e = ViewExtents;
            return new Coordinate(e.MinX + point.X * e.Width / Math.Max(1, Width), e.MaxY - point.Y * e.Height / Math.Max(1, Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            MapFrame.View = ClientRectangle;
            MapFrame.Draw(e);
            activeFunction?.OnDraw(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (FunctionMode == FunctionMode.Pan)
                panStart = e.Location;
            else
                activeFunction?.OnMouseDown(new GeoMouseArgs(e, this));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var args = new GeoMouseArgs(e, this);
            GeoMouseMove?.Invoke(this, args);
            if (FunctionMode != FunctionMode.Pan)
                activeFunction?.OnMouseMove(args);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (FunctionMode == FunctionMode.Pan && panStart.HasValue)
            {
                var from = PixelToProj(panStart.Value);
                var to = PixelToProj(e.Location);
                var v = ViewExtents;
                ViewExtents = new Extent(v.MinX + from.X - to.X, v.MinY + from.Y - to.Y, v.MaxX + from.X - to.X, v.MaxY + from.Y - to.Y);
                panStart = null;
            }
            else
                activeFunction?.OnMouseUp(new GeoMouseArgs(e, this));
        }
    }
}
