/*
 * Accepts a whole number from 0 to 20, both ends included.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Evdania.Kostra.AlvoRio.ValidationRules
{
    public class FokusRandRule : ValidationRule
    {
        public FokusRandRule() : base() { }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int iFokusrand = 0;

            try
            {
                // A non-string value, null or non-numeric text throws here, and the exception
                // message becomes the error text.
                iFokusrand = Int32.Parse((string)value);
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.Message);
            }

            // For example "20" passes, while "21" or "-1" gets the range message.
            if (iFokusrand < 0 || iFokusrand > 20)
            {
                return new ValidationResult(false,
                    "Bitte geben Sie einen Wert zwischen 0 und 20 ein.");
            }
            return new ValidationResult(true, null);
        }
    }
}
