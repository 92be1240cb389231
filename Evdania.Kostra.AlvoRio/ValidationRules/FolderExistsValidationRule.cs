/*
 * Accepts only a string naming a folder that exists right now.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;

namespace Evdania.Kostra.AlvoRio.ValidationRules
{
    class FolderExistsValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                var stringValue = value as string;
                // A null or non-string value fails this check.
                if (!(value is string))
                    throw new Exception();
                // Empty text, a malformed path or an inaccessible folder makes Directory.Exists
                // return false. Both failures are thrown on purpose, so they end in the same catch
                // and get one message.
                if (!Directory.Exists(stringValue))
                    throw new Exception();
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Eingabe muss ein gültiger Ordnerpfad sein.");
            }
            return new ValidationResult(true, null);
        }
    }
}
