using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Belrador.Common.Modules.StepStatus.Models;
using System.Collections.Generic;

namespace Belrador.Common.Modules.StepStatus.Events
{
    /// <summary>
    /// Class StepItemsAddedEventArgs.
    /// Injected class where we edit step item content and status for User.Interface.
    /// </summary>
    /// <seealso cref="ProcessFilteredEventArgsBase{IEnumerable{StepItem}}" />
    public class StepItemsAddedEventArgs : ProcessFilteredEventArgsBase<IEnumerable<StepItem>>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItemsAddedEventArgs" /> class.
        /// </summary>
        public StepItemsAddedEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItemsAddedEventArgs" /> class.
        /// Description for the user interface. ( required)
        /// </summary>
        /// <param name="value">Which list you want to display.</param>
        /// <param name="columnIndex">Index of the column.</param>
        public StepItemsAddedEventArgs(IEnumerable<StepItem> value, int columnIndex)
            : this(value, columnIndex, "Any", "Any")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItemsAddedEventArgs" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processGroup">The process group.</param>
        /// <param name="sender">The sender.</param>
        public StepItemsAddedEventArgs(IEnumerable<StepItem> value, int columnIndex,
             string processName, string processGroup, object sender = null)
             : base(value, processName, processGroup, "StepItemAdded", sender)
        {
            // This selects which StepCollectionViewModel replaces its list. Only 0 and 1 are shown
            // by the two-column view.
            ColumnIndex = columnIndex;
        }

        #endregion Constructors

        /// <summary>
        /// Gets the index of the column.
        /// </summary>
        /// <value>The index of the column.</value>
        public int ColumnIndex { get; }
    }
}
