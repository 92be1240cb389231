// Stand-in for DotSpatial.Data (not served here): feature sets with a real attribute table, extents, in-memory
// images, and shapefile reading handed on to NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DotSpatial.Projections;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace DotSpatial.Data
{
    /// <summary>
    /// Holds feature sets as geometry lists with one DataTable row per feature and an extent worked
    /// out lazily, reads shapefiles, and places images in memory by their bounds. FeatureType lacks
    /// DotSpatial's Line and MultiPoint values.
    /// </summary>
    public enum FeatureType
    {
        Unspecified,
        Point,
        Polygon
    }

    public class Extent
    {
        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public Extent(Envelope envelope) : this(envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY)
        {
        }

        public double MinX { get; set; }
        public double MinY { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double Width => MaxX - MinX;
        public double Height => MaxY - MinY;
        public Coordinate Center => new Coordinate((MinX + MaxX) / 2, (MinY + MaxY) / 2);

        public bool Contains(Envelope envelope) => ToEnvelope().Contains(envelope);

        public Envelope ToEnvelope() => new Envelope(MinX, MaxX, MinY, MaxY);

        public Extent Copy() => new Extent(MinX, MinY, MaxX, MaxY);
    }

    public interface IDataSet
    {
        ProjectionInfo Projection { get; set; }
        Extent Extent { get; }
    }

    public interface IFeature
    {
        Geometry Geometry { get; }
        DataRow DataRow { get; }
    }

    public interface IFeatureSet : IDataSet
    {
        FeatureType FeatureType { get; }
        DataTable DataTable { get; }
        IList<IFeature> Features { get; }
        IFeature AddFeature(Geometry geometry);
        void UpdateExtent();
    }

    public class Feature : IFeature
    {
        public Feature(Geometry geometry, DataRow dataRow)
        {
            Geometry = geometry;
            DataRow = dataRow;
        }

        public Geometry Geometry { get; }
        public DataRow DataRow { get; }
    }

    public class FeatureSet : IFeatureSet
    {
        private Extent extent;

        public FeatureSet() : this(FeatureType.Unspecified)
        {
        }

        public FeatureSet(FeatureType featureType)
        {
            FeatureType = featureType;
        }

        public FeatureType FeatureType { get; }
        public DataTable DataTable { get; } = new DataTable();
        public IList<IFeature> Features { get; } = new List<IFeature>();
        public ProjectionInfo Projection { get; set; }

        public Extent Extent => extent ?? UpdatedExtent();

        /// <summary>
        /// Adds the geometry with a new row in the attribute table.
        /// </summary>
        public IFeature AddFeature(Geometry geometry)
        {
            var row = DataTable.NewRow();
            DataTable.Rows.Add(row);
            var feature = new Feature(geometry, row);
            Features.Add(feature);
            extent = null;
            return feature;
        }

        public void UpdateExtent() => extent = null;

        /// <summary>
        /// Both vertex methods are empty in this stub, while DotSpatial keeps a vertex array that
        /// these rebuild or mark out of date.
        /// </summary>
        public void InvalidateVertices()
        {
        }

        public void InitializeVertices()
        {
        }

        public void RemoveShapeAt(int index)
        {
            if (index >= Features.Count)
                return;
            DataTable.Rows.Remove(Features[index].DataRow);
            Features.RemoveAt(index);
            extent = null;
        }

        private Extent UpdatedExtent()
        {
            var envelope = new Envelope();
            foreach (var feature in Features)
                envelope.ExpandToInclude(feature.Geometry.EnvelopeInternal);
            return extent = envelope.IsNull ? new Extent(0, 0, 0, 0) : new Extent(envelope);
        }
    }

    public class DataManager
    {
        public static DataManager DefaultDataManager { get; } = new DataManager();

        /// <summary>
        /// Opens a shapefile with its geometries and attributes (numeric fields without decimals as Int64).
        /// </summary>
        public IDataSet OpenFile(string fileName)
        {
            // Only shapefiles are read, and the set keeps FeatureType Unspecified and a null
            // Projection, unlike DotSpatial, which sets the shape type and reads the projection
            // file.
            var featureSet = new FeatureSet();
            var features = Shapefile.ReadAllFeatures(fileName).ToList();
            foreach (var name in features.SelectMany(f => f.Attributes.GetNames()).Distinct())
            {
                var value = features.Select(f => f.Attributes[name]).FirstOrDefault(v => v != null);
                featureSet.DataTable.Columns.Add(name, value?.GetType() ?? typeof(string));
            }
            foreach (var f in features)
            {
                var added = featureSet.AddFeature(f.Geometry);
                foreach (var name in f.Attributes.GetNames())
                    added.DataRow[name] = f.Attributes[name] ?? DBNull.Value;
            }
            return featureSet;
        }
    }

    public class RasterBounds
    {
        /// <summary>
        /// The row and column counts are ignored here; DotSpatial's RasterBounds keeps them.
        /// </summary>
        public RasterBounds(int numRows, int numColumns, Extent extent)
        {
            Extent = extent;
        }

        public Extent Extent { get; }
    }

    public interface IImageData : IDataSet
    {
        Bitmap Image { get; }
        RasterBounds Bounds { get; set; }
    }

    /// <summary>
    /// An image held in memory, placed by its bounds.
    /// </summary>
    public class InRamImageData : IImageData
    {
        public InRamImageData(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; }
        public RasterBounds Bounds { get; set; }
        public ProjectionInfo Projection { get; set; }
        public Extent Extent => Bounds?.Extent;
    }

    public class DotNetImageProvider
    {
        /// <summary>
        /// Opens an image file, placed by its world file (pixel width, two rotations, pixel height, centre of
        /// the upper-left pixel) when one lies beside it, else by its own pixel size.
        /// </summary>
        public IImageData Open(string fileName)
        {
            var image = new Bitmap(fileName);
            var extent = new Extent(0, 0, image.Width, image.Height);
            var worldFile = System.IO.Path.ChangeExtension(fileName, ".tfw");
            if (System.IO.File.Exists(worldFile))
            {
                var w = System.IO.File.ReadAllLines(worldFile).Select(l => double.Parse(l, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                var minX = w[4] - w[0] / 2;
                var maxY = w[5] - w[3] / 2;
                extent = new Extent(minX, maxY + w[3] * image.Height, minX + w[0] * image.Width, maxY);
            }
            return new InRamImageData(image) { Bounds = new RasterBounds(image.Height, image.Width, extent) };
        }
    }
}
