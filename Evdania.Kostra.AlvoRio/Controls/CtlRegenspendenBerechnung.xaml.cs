using System.Windows;
using System.Windows.Controls;

namespace Evdania.Kostra.AlvoRio.Controls
{
    /// <summary>
    /// Interaktionslogik für CtlRegenspendenBerechnung.xaml
    /// </summary>
    public partial class CtlRegenspendenBerechnung : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CtlRegenspendenBerechnung"/> class.
        /// </summary>
        public CtlRegenspendenBerechnung()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the resource source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void SetBindSource(object source)
        {
            // Bindings in the XAML resolve against this object, and child elements inherit it
            // unless they set their own DataContext.
            DataContext = source;
        }
    }
}
