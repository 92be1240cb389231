/*
 * Checks integer input against the inclusive bounds Min and Max. These are plain settable
 * properties, so they can be set where the rule is declared.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Evdania.Kostra.AlvoRio.ValidationRules
{
    public class MinMaxRangeRule : ValidationRule
    {
        /// <summary>
        /// Both bounds default to 0, so an unconfigured rule accepts only "0". If Min is greater
        /// than Max, no value can pass.
        /// </summary>
        private int _min;
        private int _max;

        public MinMaxRangeRule()
        { }

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int iVal = 0;

            try
            {
                // Parsing ignores the cultureInfo argument. A null or non-string value, or text
                // that is not an integer, throws, and the exception message is returned as the
                // error.
                iVal = Int32.Parse((string)value);
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.Message);
            }

            // With Min 1 and Max 10, "10" passes and "11" fails with a message naming "1 - 10".
            if (iVal < Min || iVal > Max)
            {
                return new ValidationResult(false,
                    "Bitte geben Sie einen Wert innerhalb des Bereichs ein: " + Min + " - " + Max + ".");
            }
            return new ValidationResult(true, null);
        }
    }
}
