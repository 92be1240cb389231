// Stand-in for ComponentOne FlexChart for WPF (C1.WPF.Chart, not served here): a plain WPF control that draws
// the first series of its items as columns and redraws when they or the Y axis maximum change; SaveImage writes
// a PNG of the requested size.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Chart")]

namespace C1.Chart
{
    public enum ElementSizeType
    {
        Percentage
    }

    public class ElementSize
    {
        public ElementSizeType SizeType { get; set; }
        public double Value { get; set; }
    }
}

namespace C1.WPF.FlexChart
{
    public enum ChartType
    {
        Column
    }
}

namespace C1.WPF.Chart
{
    using C1.Chart;
    using C1.WPF.FlexChart;

    public enum ImageFormat
    {
        Png
    }

    public class Series
    {
        public string SeriesName { get; set; }
        public string Binding { get; set; }
    }

    public class Axis
    {
        private double? max;

        internal Action Changed;

        public bool Reversed { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// This stub stores MinorUnit and the whole AxisX but draws no axis lines, ticks or labels,
        /// while FlexChart draws both axes with labels.
        /// </summary>
        public double MinorUnit { get; set; }

        public double? Max
        {
            get => max;
            set
            {
                max = value;
                Changed?.Invoke();
            }
        }
    }

    public class ChartOptions
    {
        public ElementSize ClusterSize { get; set; } = new ElementSize { SizeType = ElementSizeType.Percentage, Value = 70 };
    }

    [ContentProperty(nameof(Series))]
    public class C1FlexChart : FrameworkElement
    {
        private IEnumerable itemsSource;

        public C1FlexChart()
        {
            AxisY.Changed = InvalidateVisual;
        }

        public ChartType ChartType { get; set; }
        public string BindingX { get; set; }
        public Collection<Series> Series { get; } = new Collection<Series>();
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public ChartOptions Options { get; } = new ChartOptions();

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged alt)
                    alt.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged neu)
                    neu.CollectionChanged += ItemsChanged;
                InvalidateVisual();
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

        protected override void OnRender(DrawingContext dc) => Draw(dc, ActualWidth, ActualHeight);

        /// <summary>
        /// Draws one column per item, scaled to AxisY.Max or the largest value; a reversed Y axis hangs the
        /// columns from the top.
        /// </summary>
        private void Draw(DrawingContext dc, double width, double height)
        {
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
            var binding = Series.FirstOrDefault()?.Binding;
            if (itemsSource == null || binding == null || width <= 0 || height <= 0)
                return;
            var values = itemsSource.Cast<object>().Select(item => Convert.ToDouble(item.GetType().GetProperty(binding)?.GetValue(item) ?? 0.0)).ToList();
            var max = AxisY.Max ?? (values.Count > 0 ? values.Max() : 0);
            if (values.Count == 0 || max <= 0)
                return;
            var slot = width / values.Count;
            var barWidth = slot * Options.ClusterSize.Value / 100.0;
            for (var i = 0; i < values.Count; i++)
            {
                var barHeight = height * values[i] / max;
                var top = AxisY.Reversed ? 0 : height - barHeight;
                dc.DrawRectangle(Brushes.SteelBlue, new Pen(Brushes.White, 0.5), new Rect(i * slot + (slot - barWidth) / 2, top, barWidth, barHeight));
            }
            if (!string.IsNullOrEmpty(AxisY.Title))
                dc.DrawText(new FormattedText(AxisY.Title, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black, 1.0), new Point(4, AxisY.Reversed ? height - 16 : 2));
        }

        public void SaveImage(Stream stream, ImageFormat format, int width, int height)
        {
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
                Draw(dc, width, height);
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
