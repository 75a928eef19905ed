/*
 * Contract for a bindable model that validates its properties, keeps error messages per property
 * name and raises ErrorsChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Belrador.MVVM.Models
{
    public interface IValidatableBindableBase : INotifyPropertyChanged
    {
        bool IsValidationEnabled { get; set; }
        IList<string> Errors { get; }

        event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Errors are read and replaced as a whole, in collections keyed by property name.
        /// </summary>
        ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors();
        bool ValidateProperties();
        bool ValidateProperty(string propertyName);
        void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors);
    }
}
