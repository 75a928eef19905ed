using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;

using Belrador.MVVM.Utils.Reflection;

using Prism.Mvvm;

namespace Belrador.MVVM.Models.Base
{
    /// <summary>
    /// Object to be used as a composition model for INotifyDataErrorInfo support on WPF objects. Eliminates the need for multiple inheritance 
    /// repeated code in objects that already inherit from a base class.
    /// </summary>
    public class BindableValidator : BindableBase
    {
        #region Fields

        /// <summary>
        /// Read and written only through reflection and validation here. It is assigned last in the
        /// constructor, after both property caches are built from its runtime type.
        /// </summary>
        private readonly INotifyPropertyChanged _EntityToValidate;
        /// <summary>
        /// Defaults to false, so out-of-range values are only reported, not changed, until
        /// PreventInvalidRangeValues is called.
        /// </summary>
        private bool _PreventInvalidRangeValues;

        /// <summary>
        /// If a property has any validation attribute, the property and its metadata is stored here for validation.
        /// </summary>
        private Dictionary<string, PropertyInfo> _PropertiesToValidate = new Dictionary<string, PropertyInfo>();

        /// <summary>
        /// If a property has a range validation attribute, the property and its metadata is stored here for validation.
        /// </summary>
        private Dictionary<string, PropertyInfo> _PropertiesWithRangeValidation = new Dictionary<string, PropertyInfo>();

        #endregion

        #region Properties

        /// <summary>
        /// The error list, keyed by property name, which will be set by the validator.
        /// </summary>
        public IDictionary<string, ReadOnlyCollection<string>> Errors { get; } = new Dictionary<string, ReadOnlyCollection<string>>();

        #endregion

        #region Events

        /// <summary>
        /// Raised when the collection of errors changes.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableValidator" /> class.
        /// </summary>
        /// <param name="entityToValidate">The entity to validate.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public BindableValidator(INotifyPropertyChanged entityToValidate)
        {
            // Ensure the entity to validate is not null.
            if (entityToValidate == null)
            {
                throw new ArgumentNullException(nameof(entityToValidate));
            }

            // Both caches are built once from the entity's runtime type. The set of validated and
            // range-corrected properties is therefore fixed for the life of this validator.
            LoadPropertiesToValidate(entityToValidate);
            LoadPropertiesWithRangeValidation(entityToValidate);

            _EntityToValidate = entityToValidate;
            IsValidationEnabled = true;
        }

        #endregion

        #region INotifyDataErrorInfo Implementation

        /// <summary>
        /// Gets or sets a value indicating whether validation is enabled.
        /// </summary>
        public bool IsValidationEnabled { get; set; }

        /// <summary>
        /// Gets the errors contained by the Errors dictionary for the specified property name.
        /// </summary>
        /// <value>
        /// The errors contained by the Errors dictionary for the specified property name.
        /// </value>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>
        /// The <see cref="System.Collections.ObjectModel.ReadOnlyCollection{String}"/>.
        /// </returns>
        public ReadOnlyCollection<string> this[string propertyName]
        {
            get
            {
                // Always returns a non-null collection, so bindings can enumerate the result
                // without a null check. Unknown or empty names get a new empty collection on each
                // call.
                if (string.IsNullOrEmpty(propertyName))
                {
                    return new ReadOnlyCollection<string>(new List<string>());
                }

                // If no errors exist for the specified column then return an empty
                // read only collection; otherwise return the errors for the specified
                // column name.
                if (!Errors.ContainsKey(propertyName))
                {
                    return new ReadOnlyCollection<string>(new List<string>());
                }

                return Errors[propertyName];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prevents values from being modified to a valid state if it is greater/less than its allowed range.
        /// </summary>
        public void AllowInvalidRangeValues()
        {
            _PreventInvalidRangeValues = false;
        }

        /// <summary>
        /// Gets all the errors that are associated with the entity.
        /// </summary>
        /// <returns>
        /// The <see cref="ReadOnlyDictionary{String, ReadOnlyCollection}" /> of errors that are associated with the entity.
        /// </returns>
        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            // ReadOnlyDictionary wraps Errors without copying it, so later validation changes show
            // through the returned view.
            return new ReadOnlyDictionary<string, ReadOnlyCollection<string>>(Errors);
        }

        /// <summary>
        /// Prevents valid values from exceeding their min/max range. If a property value is out of its respective range, it will
        /// be assigned the closest valid value. (E.G. [Range(1, 10)] for value of 11 will assign 10).
        /// </summary>
        public void PreventInvalidRangeValues()
        {
            _PreventInvalidRangeValues = true;
        }

        /// <summary>
        /// Sets all the errors that are associated with the entity.
        /// </summary>
        /// <param name="entityErrors">The dictionary of errors that are associated with the entity.</param>
        /// <exception cref="ArgumentNullException">entityErrors cannot be null.</exception>
        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            if (entityErrors == null)
            {
                throw new ArgumentNullException(nameof(entityErrors));
            }

            // Clear the errors currently associated with the entity.
            Errors.Clear();

            // Set the errors for each entity.
            foreach (KeyValuePair<string, ReadOnlyCollection<string>> propertyError in entityErrors)
            {
                // Each entry goes through SetPropertyErrors, so an entry with an empty list is
                // dropped rather than stored.
                SetPropertyErrors(propertyError.Key, propertyError.Value);
            }

            // Notify that the indexer and the error state of the entity changed.
            RaisePropertyChanged("Item[]");
            // "Item[]" makes WPF re-read every indexer binding. The empty name tells error
            // listeners the whole entity changed, instead of raising one event per property.
            OnErrorsChanged(string.Empty);
        }

        /// <summary>
        /// Validates all properties that have validation attributes.
        /// </summary>
        /// <returns>
        /// True if the entity has no errors; otherwise - false.
        /// </returns>
        public bool ValidateProperties()
        {
            // Create list of properties with error updates
            var propertiesWithNewErrors = new List<string>();

            // Validate all properties that have validation attributes.
            foreach (PropertyInfo propertyInfo in _PropertiesToValidate.Values)
            {
                // Validate the property and track its errors.
                var currentPropertyErrors = new List<string>();
                // The new list is compared with the stored one. Only properties whose errors
                // actually changed are collected for notification.
                TryValidateProperty(propertyInfo, currentPropertyErrors);

                if (SetPropertyErrors(propertyInfo.Name, currentPropertyErrors))
                {
                    // Check to see if this property needs an UI update.
                    if (propertiesWithNewErrors.Contains(propertyInfo.Name))
                    {
                        continue;
                    }

                    propertiesWithNewErrors.Add(propertyInfo.Name);
                }
            }

            // Update the UI of any properties with errors that should reflect the current validation state.
            foreach (string propertyWithError in propertiesWithNewErrors)
            {
                // Notifications start only after every property is validated, so handlers see the
                // complete Errors dictionary. The returned result counts every entry in Errors,
                // including ones stored by ValidateClass or SetAllErrors.
                OnErrorsChanged(propertyWithError);
                RaisePropertyChanged($@"Item[{propertyWithError}]");
            }

            // Return true if the whole entity is valid.
            return Errors.Values.Count == 0;
        }

        /// <summary>
        /// Validates one cached property and raises notifications only if its error list changed.
        /// False is returned both for an invalid value and for a name with no validation attribute,
        /// so false alone does not mean the value is invalid.
        /// </summary>
        public bool ValidateProperty(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // An empty name is also rejected with ArgumentNullException.
                throw new ArgumentNullException(nameof(propertyName));
            }

            if (!_PropertiesToValidate.ContainsKey(propertyName))
            {
                return false;
            }

            PropertyInfo propertyInfo = _PropertiesToValidate[propertyName];
            if (propertyInfo == null)
            {
                return false;
            }

            var validationErrors = new List<string>();

            // Validate the property.
            bool isValid = TryValidateProperty(propertyInfo, validationErrors);

            if (SetPropertyErrors(propertyInfo.Name, validationErrors))
            {
                OnErrorsChanged(propertyName);
                RaisePropertyChanged($@"Item[{propertyName}]");
            }

            return isValid;
        }

        /// <summary>
        /// Runs object-level validation and stores the messages under the entity's short type name,
        /// in the same dictionary as property errors. They count toward ValidateProperties' result
        /// and can be read through the indexer with that name.
        /// </summary>
        public bool ValidateClass()
        {
            string entityName = _EntityToValidate.GetType().Name;

            var validationContext = new ValidationContext(_EntityToValidate);
            var propertyErrorMessageList = new List<ValidationResult>();
            var propertyErrors = new List<string>();

            // With validateAllProperties left false, TryValidateObject checks only Required among
            // property attributes, along with class-level rules. Range and other property rules
            // are covered by ValidateProperty and ValidateProperties.
            bool isValid = Validator.TryValidateObject(_EntityToValidate, validationContext, propertyErrorMessageList);
            if (propertyErrorMessageList.Any())
            {
                propertyErrors.AddRange(propertyErrorMessageList.Select(c => c.ErrorMessage));
            }

            if (SetPropertyErrors(entityName, propertyErrors))
            {
                OnErrorsChanged(entityName);
                RaisePropertyChanged($@"Item[{entityName}]");
            }

            return isValid;
        }

        /// <summary>
        /// Corrects a range validation error from occurring by assigning the value to its closest valid value.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        private void CorrectInvalidRangeValue(PropertyInfo propertyInfo)
        {
            // Get out, since no range attribute exists.
            if (!_PropertiesWithRangeValidation.ContainsKey(propertyInfo.Name))
            {
                return;
            }

            // Cache multiple values
            var rangeAttribute = propertyInfo.GetCustomAttribute<RangeAttribute>();

            // Check: Is the current value out of range?
            double currentValue = Convert.ToDouble(propertyInfo.GetValue(_EntityToValidate));
            // The value and the bounds go through Convert, so int or double values and bounds
            // both work. Example: with
            // [Range(1, 10)], 11 becomes 10, 0 becomes 1, and 5 is left alone.
            double minimumValue = Convert.ToDouble(rangeAttribute.Minimum);
            double maximumValue = Convert.ToDouble(rangeAttribute.Maximum);

            // Assign new min/max values if required.
            if (currentValue > maximumValue)
            {
                // Set the maximum value without resulting in an invalid state.
                ReflectionHelper.SetValue(propertyInfo, _EntityToValidate, maximumValue);

                // Notify the UI that the current property has a new value - This 
                // will result in another (only) validation attempt being made by
                // the underlying TryValidateProperty method.
                RaisePropertyChanged(propertyInfo.Name);
            }

            // Both checks use the value read before any assignment. With minimum <= maximum, at
            // most one branch runs.
            if (currentValue < minimumValue)
            {
                // Set the minimum value without resulting in an invalid state.
                ReflectionHelper.SetValue(propertyInfo, _EntityToValidate, minimumValue);

                // Notify the UI that the current property has a new value - This 
                // will result in another (only) validation attempt being made by
                // the underlying TryValidateProperty method.
                RaisePropertyChanged(propertyInfo.Name);
            }
        }

        /// <summary>
        /// Loads the properties to validate.
        /// </summary>
        /// <param name="entityToValidate">The entity to validate.</param>
        private void LoadPropertiesToValidate(INotifyPropertyChanged entityToValidate)
        {
            // Get all properties that have validation attributes.
            List<PropertyInfo> propertyInfoList = entityToValidate.GetType().GetRuntimeProperties()
                .Where(c => c.GetCustomAttributes(typeof(ValidationAttribute)).Any()).ToList();

            // Nothing to validate --> skip.
            if (propertyInfoList == null || !propertyInfoList.Any())
            {
                return;
            }

            // Load all validation properties into a locally cached dictionary (speed purposes).
            foreach (PropertyInfo propertyInfo in propertyInfoList)
            {
                // Keyed by name. GetRuntimeProperties includes inherited and non-public
                // properties, and Dictionary.Add throws on a repeated name.
                _PropertiesToValidate.Add(propertyInfo.Name, propertyInfo);
            }
        }

        /// <summary>
        /// Loads the properties with range validation.
        /// </summary>
        /// <param name="entityToValidate">The entity to validate.</param>
        private void LoadPropertiesWithRangeValidation(INotifyPropertyChanged entityToValidate)
        {
            // Get all properties that have range attributes.
            List<PropertyInfo> propertyInfoList = entityToValidate.GetType().GetRuntimeProperties()
                .Where(c => c.GetCustomAttributes(typeof(RangeAttribute)).Any()).ToList();

            // Nothing to validate --> skip.
            if (propertyInfoList == null || !propertyInfoList.Any())
            {
                return;
            }

            // Load all validation properties into a locally cached dictionary (speed purposes).
            foreach (PropertyInfo propertyInfo in propertyInfoList)
            {
                // RangeAttribute is a ValidationAttribute, so this cache is a subset of
                // _PropertiesToValidate. Correction can only reach properties that are already
                // validated.
                _PropertiesWithRangeValidation.Add(propertyInfo.Name, propertyInfo);
            }
        }

        /// <summary>
        /// Raises the <see cref="ErrorsChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnErrorsChanged(string propertyName)
        {
            // Raised with this validator as sender, not the entity.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the errors for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property to set errors for.</param>
        /// <param name="propertyNewErrors">The property's new errors.</param>
        /// <returns>
        /// Returns true if the existing errors are different than the pre-existing errors
        /// and returns false if the new errors and pre-existing  errors are the same.
        /// </returns>
        private bool SetPropertyErrors(string propertyName, IList<string> propertyNewErrors)
        {
            // Indicates if the property's errors have "changed" or not.
            bool hasPropertyErrorsChanged = false;

            // Check: Does exist existing errors?
            // Result: No Existing Errors - Set the property's errors.
            if (!Errors.ContainsKey(propertyName))
            {
                // An empty list for a property with no entry stores nothing and reports no change,
                // so Errors never holds an empty collection.
                if (propertyNewErrors.Count > 0)
                {
                    // ReadOnlyCollection wraps the given list without copying it.
                    Errors.Add(propertyName, new ReadOnlyCollection<string>(propertyNewErrors));
                    hasPropertyErrorsChanged = true;
                }
            }

            // Result: Existing Errors - Compare the property's errors.
            else
            {
                // Result: New errors are different from existing errors.
                if (propertyNewErrors.Count != Errors[propertyName].Count || Errors[propertyName].Intersect(propertyNewErrors).Count() != propertyNewErrors.Count)
                {
                    // Reached only when count or content differ; order alone does not count.
                    // Example: stored [A, B] and new [B, A] have the same count and an
                    // intersection of 2, so no change is reported.
                    if (propertyNewErrors.Count > 0)
                    {
                        Errors[propertyName] = new ReadOnlyCollection<string>(propertyNewErrors);
                    }
                    else
                    {
                        // Removing the entry instead of storing an empty list keeps Errors.Count
                        // equal to the number of keys with errors. ValidateProperties' result
                        // depends on this.
                        Errors.Remove(propertyName);
                    }
                    hasPropertyErrorsChanged = true;
                }
            }

            return hasPropertyErrorsChanged;
        }

        /// <summary>
        /// Trys the validate property.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <param name="propertyErrors">The property errors.</param>
        /// <returns>
        /// True if the property value is valid; otherwise - false.
        /// </returns>
        private bool TryValidateProperty(PropertyInfo propertyInfo, List<string> propertyErrors)
        {
            var validationMessageList = new List<ValidationResult>();
            var validationContext = new ValidationContext(_EntityToValidate) { MemberName = propertyInfo.Name };
            // MemberName lets Validator find the property's attributes. It throws
            // ArgumentException if the name is not a property of the entity.
            bool isValid = Validator.TryValidateProperty(propertyInfo.GetValue(_EntityToValidate), validationContext, validationMessageList);

            // Correct the property value (if range attribute) then validate once more
            if (!isValid && _PreventInvalidRangeValues)
            {
                // Correction runs only after a failed first pass, whatever attribute failed.
                // CorrectInvalidRangeValue returns early for properties without RangeAttribute.
                // The second pass reuses the same context and replaces the first pass's messages,
                // so only errors left after correction are reported.
                CorrectInvalidRangeValue(propertyInfo);
            
                // Validate the property once more.
                validationMessageList.Clear();
                isValid = Validator.TryValidateProperty(propertyInfo.GetValue(_EntityToValidate), validationContext, validationMessageList);
            }

            // No validation messages found.
            if (!validationMessageList.Any())
            {
                return isValid;
            }

            // Add all validation error messages to the list.
            propertyErrors.AddRange(validationMessageList.Select(c => c.ErrorMessage));

            return isValid;
        }

        #endregion
    }
}
