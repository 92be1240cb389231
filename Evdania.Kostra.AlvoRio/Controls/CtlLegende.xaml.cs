/*
 * Draws a legend for a colour-classed map. All four dependency properties send changes through one
 * static callback to a virtual instance handler, but only a change of the interval list rebuilds
 * anything, and only once Dauer and Wiederkehrzeit are both set. A rebuild writes the two header
 * labels, hides every legend cell found under grid, then fills and shows one cell per interval, in
 * list order. KostraRaster is stored but not read by the code here.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evdania.Kostra.Common;
using Evdania.Libs.KOSTRA2020.Core;
using AlvoRio.Data;

namespace Evdania.Kostra.AlvoRio.Controls
{
    /// <summary>
    /// Interaktionslogik für CtlLegende.xaml
    /// </summary>
    public partial class CtlLegende : UserControl
    {
        /// <summary>
        /// The KOSTRAKartenIntervals property
        /// </summary>
        public static readonly DependencyProperty KOSTRAKartenIntervalsProperty = DependencyProperty.Register("KOSTRAKartenIntervals",
        typeof(System.Collections.Generic.List<KOSTRAFarbIntervall>),
        typeof(CtlLegende),
        new PropertyMetadata(new System.Collections.Generic.List<KOSTRAFarbIntervall>(), new PropertyChangedCallback(PropertyChangedDep)));

        /// <summary>
        /// The Dauer property
        /// </summary>
        public static readonly DependencyProperty DauerProperty = DependencyProperty.Register("Dauer",
        typeof(Dauer),
        typeof(CtlLegende),
        new PropertyMetadata(null, new PropertyChangedCallback(PropertyChangedDep)));

        /// <summary>
        /// The Wiederkehrzeit property
        /// </summary>
        public static readonly DependencyProperty WiederkehrzeitProperty = DependencyProperty.Register("Wiederkehrzeit",
            typeof(Wiederkehrzeit),
            typeof(CtlLegende),
            new PropertyMetadata(null, new PropertyChangedCallback(PropertyChangedDep)));

        /// <summary>
        /// The KostraRasterProperty
        /// </summary>
        public static readonly DependencyProperty KostraRasterProperty = DependencyProperty.Register("KostraRaster",
            typeof(KostraRaster),
            typeof(CtlLegende),
            new PropertyMetadata(null, new PropertyChangedCallback(PropertyChangedDep)));

        /// <summary>
        /// Initializes a new instance of the <see cref="CtlLegende"/> class.
        /// </summary>
        public CtlLegende()
        {
            // Loads the XAML, so grid, lblDauerstufe and lblWKZ exist before the handler touches
            // them.
            InitializeComponent();
        }

        /// <summary>
        /// Handles Property Changed event
        /// </summary>
        /// <param name="args">The args.</param>
        protected virtual void PropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Only the interval list has a case, so a later change to Dauer, Wiederkehrzeit or
            // KostraRaster alone leaves the labels and cells as they were.
            switch (args.Property.Name)
            {
                case "KOSTRAKartenIntervals":
                    // If any of the three inputs is missing, the previous legend stays on screen
                    // unchanged.
                    if (KOSTRAKartenIntervals == null || Dauer == null || Wiederkehrzeit == null)
                    {
                        break;
                    }

                    lblDauerstufe.Content = Dauer.ToString();
                    lblWKZ.Content = Wiederkehrzeit.ToString();

                    // Interval i is drawn into the i-th cell in the order this helper returns
                    // them, so the cell order in the XAML sets the legend order.
                    var legendenZellen = TreeHelper.FindChildren<CtlZelleLegende>(grid);

                    foreach (var cell in legendenZellen)
                    {
                        // Hiding everything first means a shorter list leaves no old entries
                        // visible; with 10 cells and 6 intervals, cells 6 to 9 stay hidden.
                        cell.Visibility = Visibility.Hidden;
                    }

                    var tmpLegendenList = legendenZellen.ToList();

                    var backgroundColor = new SolidColorBrush(Colors.WhiteSmoke);

                    // More intervals than cells makes tmpLegendenList[index] throw
                    // ArgumentOutOfRangeException.
                    for (var index = 0; index < KOSTRAKartenIntervals.Count; index++)
                    {
                        var intervall = KOSTRAKartenIntervals[index];

                        // With bounds 5 and 10 the text reads "> 5 bis ≤ 10 mm".
                        tmpLegendenList[index].LegendenText = $"> {intervall.UntereIntervallgrenze} bis ≤ {intervall.ObereIntervallgrenze} {"mm"}";
                        tmpLegendenList[index].Visibility = Visibility.Visible;
                        // Color.FromRgb sets alpha to 255, so the swatch is always opaque,
                        // whatever alpha the interval colour carries.
                        tmpLegendenList[index].RectangleColor = new SolidColorBrush(Color.FromRgb(intervall.Farbe.R, intervall.Farbe.G, intervall.Farbe.B));
                        // A pure red interval shows the tooltip "rgb(255,0,0)".
                        tmpLegendenList[index].ToolTipText = $"rgb({intervall.Farbe.R},{intervall.Farbe.G},{intervall.Farbe.B})";

#pragma warning disable SA1118 // Parameter must not span multiple lines
                        // Both branches give the same brush, so every cell shares one WhiteSmoke
                        // instance.
                        tmpLegendenList[index].Background = (index % 2 == 0) ? backgroundColor : backgroundColor;
#pragma warning restore SA1118 // Parameter must not span multiple lines
                    }

                    break;
            }
        }

        /// <summary>
        /// Propertyies the changed dep.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="args">The args.</param>
        protected static void PropertyChangedDep(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Sendet property Changed mit args
            (obj as CtlLegende).PropertyChanged(args);
        }

        /// <summary>
        /// Gets or sets the KOSTRA map intervals.
        /// </summary>
        public System.Collections.Generic.List<KOSTRAFarbIntervall> KOSTRAKartenIntervals
        {
            get
            {
                return (System.Collections.Generic.List<KOSTRAFarbIntervall>)GetValue(KOSTRAKartenIntervalsProperty);
            }

            set
            {
                // WPF raises the change callback only when the new value differs, so changing the
                // existing list in place and assigning the same instance again does not rebuild
                // the legend; assign a new list.
                SetValue(KOSTRAKartenIntervalsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Dauer.
        /// </summary>
        /// <value>
        /// The Dauer.
        /// </value>
        public Dauer Dauer
        {
            get
            {
                return (Dauer)GetValue(DauerProperty);
            }

            set
            {
                // Setting Dauer fires the callback, but the handler ignores it, so the label
                // changes only with the next interval list.
                SetValue(DauerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Wiederkehrzeit.
        /// </summary>
        /// <value>
        /// The Wiederkehrzeit.
        /// </value>
        public Wiederkehrzeit Wiederkehrzeit
        {
            get
            {
                return (Wiederkehrzeit)GetValue(WiederkehrzeitProperty);
            }

            set
            {
                SetValue(WiederkehrzeitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected Kostraraute.
        /// </summary>
        public KostraRaster KostraRaster
        {
            get
            {
                return (KostraRaster)GetValue(KostraRasterProperty);
            }

            set
            {
                // The callback runs here too, but no case in the handler reacts to this property.
                SetValue(KostraRasterProperty, value);
            }
        }
    }
}
