/*
 * Base view model that raises property-change notifications, records whether any property has
 * changed, and validates properties by name with registered WPF ValidationRule objects. Subclasses
 * register one rule per property with AddValidation. IsValid then walks the registered rules,
 * reads each property's current value by reflection and runs its rule under German culture. Data
 * binding gets its error text from the IDataErrorInfo indexer, which calls GetErrorForProperty;
 * that returns an empty string here unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;

namespace Evdania.Kostra.Common
{

    public class EvdaniaViewModel : INotifyPropertyChanged, IDataErrorInfo
    {

        public event PropertyChangedEventHandler PropertyChanged;

        private bool changed;
        /// <summary>
        /// Maps a property name to the one rule checked for it; calling AddValidation again with
        /// the same name replaces the earlier rule.
        /// </summary>
        private Dictionary<string, ValidationRule> dictValidations = new Dictionary<string, ValidationRule>();

        public EvdaniaViewModel()
        {
        }
        
        public virtual bool IsValid()
        {
            return ValidateAllFields();
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Marks the model dirty before notifying; the flag stays true until a caller sets
            // Changed back to false.
            Changed = true;
            // Copying the delegate to a local makes the null check and the call use the same
            // delegate, even if subscribers change in between.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        protected void AddValidation(string fieldName, ValidationRule validationRule)
        {
            dictValidations[fieldName] = validationRule;
        }

        private bool ValidateAllFields()
        {
            bool valid = true;

            string message = null;
            // Stops at the first failing rule, so later rules are not run; the error text written
            // into message is dropped and only the overall result is returned.
            foreach(var kv in dictValidations)
            {
                if (!ValidateField(kv.Key, kv.Value, ref message))
                {
                    valid = false;
                    break;
                }
            }
            return valid;
        }

        private bool ValidateField(string fieldName, ValidationRule validationRule, ref string message)
        {
            bool valid = false;
            Type type = GetType();
            
            try
            {
                // GetProperty searches the runtime type, so public properties declared in
                // subclasses are found.
                PropertyInfo property = type.GetProperty(fieldName);

                if(property != null)
                {
                    // Rules always get the de-DE culture, whatever the current UI culture is.
                    var result = validationRule.Validate(property.GetValue(this, null), CultureInfo.GetCultureInfo("de-DE"));
                    if (!result.IsValid)
                    {
                        message = result.ErrorContent.ToString();
                    }
                    else
                    {
                        valid = true;
                    }
                }
                else
                {
                    // A name with no matching public property counts as invalid, as does any
                    // exception from the getter or the rule.
                    Logger.Log.Error("ValidateField: " + fieldName + " not found !!!");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Fatal("ValidateField", ex);
            }

            return valid;
        }

        private bool ValidateField(string fieldName, ref string message)
        {
            bool valid = true;

            ValidationRule validationRule;
            // Unlike the three-argument overload, this one treats a field with no registered rule
            // as valid and only writes a log entry.
            if (dictValidations.TryGetValue(fieldName, out validationRule))
            {
                valid = ValidateField(fieldName, validationRule, ref message);
            }
            else
            {
                Logger.Log.Error("ValidateField: Validation for " + fieldName + " not found !!!");
            }

            return valid;
        }
        
        #region IDataErrorInfo Members

        public string Error { get; set; }

        public string this[string propertyName]
        {
            get { return GetErrorForProperty(propertyName); }
        }

        /// <summary>
        /// An empty string means the binding shows no error; subclasses override this to return
        /// messages for individual properties.
        /// </summary>
        public virtual string GetErrorForProperty(string propertyName)
        {
            return string.Empty;
        }
        #endregion
    }
}
