/*
 * WPF validation rule that accepts a value only if its text parses as a number in the given
 * culture and lies within an inclusive range; otherwise it returns a message prefixed with the
 * field name.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// Prüft, ob ein Wert eine Zahl zwischen Minimum und Maximum (einschließlich) ist.
    /// </summary>
    public class DoubleValidationRule : ValidationRule
    {
        private readonly string _name;
        private readonly double _min;
        private readonly double _max;

        public DoubleValidationRule(string name, double min, double max)
        {
            _name = name;
            _min = min;
            _max = max;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value is turned into text first, so a double and a string are handled alike.
            // NumberStyles.Float allows a sign, a decimal point and an exponent, but no thousands
            // separator.
            if (!double.TryParse(System.Convert.ToString(value, cultureInfo), NumberStyles.Float, cultureInfo, out var zahl))
                return new ValidationResult(false, $"{_name}: Bitte geben Sie eine Zahl ein.");
            // Bounds are inclusive: with 0 and 100, the value 100 passes and 100.5 fails.
            if (zahl < _min || zahl > _max)
                return new ValidationResult(false, $"{_name}: Bitte geben Sie einen Wert zwischen {_min} und {_max} ein.");
            return ValidationResult.ValidResult;
        }
    }
}
