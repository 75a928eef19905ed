/*
 * Bindable base that validates through a BindableValidator built around this object and exposes
 * the results through INotifyDataErrorInfo. While validation is enabled, every SetProperty that
 * changes a value revalidates that property. Each time the validator reports changed errors, the
 * messages of all properties are flattened into the read-only Errors list. The public Validate
 * methods return true without running the validator when validation is off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Belrador.MVVM.Attributes;
using Prism.Mvvm;

namespace Belrador.MVVM.Models.Base
{
    public abstract class ValidatableBindableBase : BindableBase, IValidatableBindableBase, INotifyDataErrorInfo
    {
        #region Public Events

        /// <summary>
        /// Handlers are attached to the validator's own event, so they fire whenever it reports a
        /// change.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add
            {
                _BindableValidator.ErrorsChanged += value;
            }
            remove
            {
                _BindableValidator.ErrorsChanged -= value;
            }
        }

        #endregion Public Events

        #region "Private Variables"

        private readonly BindableValidator _BindableValidator;

        /// <summary>
        /// Flat copy of every property's messages, rebuilt whenever the validator's errors change.
        /// </summary>
        private IList<string> _Errors;

        private bool _IsDesignTime;

        #endregion

        #region Constructor

        public ValidatableBindableBase()
        {
            _BindableValidator = new BindableValidator(this);
            // Subscribed in the constructor so Errors tracks the validator from its first change
            // on.
            _BindableValidator.ErrorsChanged += BindableValidator_ErrorsChanged;

            // Evaluated once here; the setter is private and used only in this constructor, so the
            // value never changes afterwards.
            IsDesignTime = DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
            // Bindings start from an empty list rather than null.
            Errors = new ReadOnlyCollection<string>(new List<string>());
        }

        #endregion

        #region IValidatableTrackingObject Members

        [XmlIgnore]
        [PublishIgnore]
        public IList<string> Errors
        {
            get
            {
                return _Errors;
            }
            set
            {
                SetProperty(ref _Errors, value);
            }
        }

        [XmlIgnore]
        [PublishIgnore]
        public bool HasErrors
        {
            get
            {
                // Reads the validator's own store, not the flattened Errors list.
                return _BindableValidator.Errors.Count > 0;
            }
        }

        [XmlIgnore]
        [PublishIgnore]
        public bool IsDesignTime
        {
            get
            {
                return _IsDesignTime;
            }
            private set
            {
                _IsDesignTime = value;
            }
        }

        [XmlIgnore]
        [PublishIgnore]
        public bool IsValidationEnabled
        {
            get
            {
                return _BindableValidator.IsValidationEnabled;
            }
            set
            {
                _BindableValidator.IsValidationEnabled = value;
            }
        }

        #endregion IValidatableTrackingObject Members

        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            // Map from property name to messages; BindableValidator_ErrorsChanged flattens it into
            // Errors.
            return _BindableValidator.GetAllErrors();
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            return _BindableValidator[propertyName];
        }

        public IReadOnlyCollection<string> GetErrorsByPropertyName(string propertyName)
        {
            return _BindableValidator[propertyName];
        }

        /// <summary>
        /// Use this function when adding entity error messages
        /// </summary>
        /// <param name="entityErrors"></param>
        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            _BindableValidator.SetAllErrors(entityErrors);
        }

        public bool ValidateProperties()
        {
            // Short-circuits: with validation off the validator is not called and the result is
            // true.
            return !_BindableValidator.IsValidationEnabled || _BindableValidator.ValidateProperties();
        }

        public bool ValidateProperty(string propertyName)
        {
            return !_BindableValidator.IsValidationEnabled || _BindableValidator.ValidateProperty(propertyName);
        }

        public bool ValidateClass()
        {
            return !_BindableValidator.IsValidationEnabled || _BindableValidator.ValidateClass();
        }

        protected void PreventInvalidRangeValues()
        {
            _BindableValidator.PreventInvalidRangeValues();
        }

        protected void AllowInvalidRangeValues()
        {
            _BindableValidator.AllowInvalidRangeValues();
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Prism's base only stores and notifies when the value differs, so reassigning an
            // equal value returns false and skips validation.
            bool changed = base.SetProperty<T>(ref storage, value, propertyName);

            if (changed
                && !string.IsNullOrEmpty(propertyName)
                && _BindableValidator.IsValidationEnabled)
            {
                _BindableValidator.ValidateProperty(propertyName);
            }

            return changed;
        }

        private void BindableValidator_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            List<string> errors = new List<string>();

            foreach (ReadOnlyCollection<string> errorValue in GetAllErrors().Values)
            {
                foreach (string entityError in errorValue)
                {
                    errors.Add(entityError);
                }
            }

            // Each rebuild is a new ReadOnlyCollection, which compares by reference, so
            // SetProperty always sees a change and raises PropertyChanged for Errors even when the
            // messages are the same.
            Errors = new ReadOnlyCollection<string>(errors);
        }
    }
}
