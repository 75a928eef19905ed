using Prism.Mvvm;

namespace Belrador.IMS.Models.DropDownOptions.OptionModels.Base
{
    /// <summary>
    /// An immutable display/value pair. Both fields are readonly with no setters, so the
    /// BindableBase change notification is never raised for them.
    /// </summary>
    public abstract class OptionModelBase<TValue> : BindableBase
    {
        #region Private fields
        /// <summary>
        /// The name that is displayed in the UI
        /// </summary>
        private readonly string _DisplayName;
        /// <summary>
        /// The underlying value of this option
        /// </summary>
        private readonly TValue _Value;
        #endregion Private fields

        /// <summary>
        /// Yields "Default" and default(TValue), i.e. null for reference types and zero for numeric
        /// ones.
        /// </summary>
        public OptionModelBase()
        {
            _DisplayName = "Default";
            _Value = default( TValue );
        }

        /// <summary>
        /// Creates a new OptionModelBase instance.
        /// </summary>
        /// <param name="displayName">The name that is displayed in the UI</param>
        /// <param name="value">The underlying value of this option</param>
        public OptionModelBase( string displayName, TValue value )
        {
            _DisplayName = displayName;
            _Value = value;
        }

        #region Public Properties
        /// <summary>
        /// Gets the display name of this option
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
        }

        /// <summary>
        /// Gets the underlying value of this option
        /// </summary>
        public TValue Value
        {
            get { return _Value; }
        }
        #endregion Public Properties
    }
}
