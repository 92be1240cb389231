// Stand-in for Syncfusion's UpDown control and licence provider (Syncfusion Essential Studio for WPF is not
// served here): a numeric text box with spin buttons and the properties the program sets.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]

namespace Syncfusion.Windows.Shared
{
    public class UpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDown)d).ShowValue()));

        private readonly TextBox _textBox = new TextBox { MinWidth = 40 };

        public UpDown()
        {
            var plus = new Button { Content = "+", Width = 18 };
            var minus = new Button { Content = "-", Width = 18 };
            // The step is fixed at 1 in this stub, and an empty value counts as 0; Syncfusion's
            // UpDown takes the step from its Step property.
            plus.Click += (s, e) => Value = Math.Min(MaxValue, (Value ?? 0) + 1);
            minus.Click += (s, e) => Value = Math.Max(MinValue, (Value ?? 0) - 1);
            _textBox.LostFocus += (s, e) =>
            {
                if (double.TryParse(_textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var v))
                    Value = Math.Max(MinValue, Math.Min(MaxValue, v));
                ShowValue();
            };
            var panel = new DockPanel();
            DockPanel.SetDock(plus, Dock.Right);
            DockPanel.SetDock(minus, Dock.Right);
            panel.Children.Add(plus);
            panel.Children.Add(minus);
            panel.Children.Add(_textBox);
            Content = panel;
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(UpDown), new PropertyMetadata(double.MinValue));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(UpDown), new PropertyMetadata(double.MaxValue));

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public int NumberDecimalDigits { get; set; } = 2;

        private void ShowValue()
        {
            _textBox.Text = Value?.ToString("F" + NumberDecimalDigits, CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// The stand-in needs no licence; the key is ignored.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
