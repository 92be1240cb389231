/*
 * Accepts a number from 0 to 1, both ends included.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Evdania.Kostra.AlvoRio.ValidationRules
{
    class KlassenfaktorValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Parsing uses the culture that the binding supplies, so with a German culture "0,5"
            // reads as 0.5. Null or unparsable text gives the first error.
            if(!double.TryParse((string)value, NumberStyles.Any, cultureInfo, out double result))
                return new ValidationResult(false, "Der eingegebene Wert ist kein zulässiger Klassenfaktor.");
            if (result < 0 || result > 1)
                return new ValidationResult(false, "Der eingegebene Wert muss größer gleich 0 und kleiner gleich 1 sein.");
            return new ValidationResult(true, null);
        }
    }
}
