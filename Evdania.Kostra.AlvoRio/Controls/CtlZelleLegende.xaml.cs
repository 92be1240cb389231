/*
 * A legend row control that exposes its text, fill brush and tooltip as dependency properties so
 * that XAML can bind to them. The CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evdania.Kostra.AlvoRio.Controls
{
    /// <summary>
    /// Eine Zeile der Legende: Farbfeld und Text einer Farbklasse
    /// </summary>
    public partial class CtlZelleLegende : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each value starts as null and has no change callback.
        /// Bindings set the dependency property directly, bypassing the CLR setters, so logic added
        /// to those setters would not run.
        /// </summary>
        public static readonly DependencyProperty LegendenTextProperty = DependencyProperty.Register(nameof(LegendenText), typeof(string), typeof(CtlZelleLegende));
        public static readonly DependencyProperty RectangleColorProperty = DependencyProperty.Register(nameof(RectangleColor), typeof(Brush), typeof(CtlZelleLegende));
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(CtlZelleLegende));

        public CtlZelleLegende()
        {
            InitializeComponent();
        }

        public string LegendenText
        {
            get => (string)GetValue(LegendenTextProperty);
            set => SetValue(LegendenTextProperty, value);
        }

        public Brush RectangleColor
        {
            get => (Brush)GetValue(RectangleColorProperty);
            set => SetValue(RectangleColorProperty, value);
        }

        public string ToolTipText
        {
            get => (string)GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }
    }
}
