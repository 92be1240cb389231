using System;
using System.Globalization;
using System.Windows.Data;

namespace Evdania.Kostra.AlvoRio.Common
{
    /// <summary>
    /// Bindet Optionsfelder an eine Aufzählung: true, wenn der Wert dem Namen im ConverterParameter entspricht.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
