using Belrador.Common.Modules.StepStatus.Enums;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Belrador.Common.Modules.StepStatus.Models
{
    /// <summary>
    /// Class that contains the relevant properities for
    /// a step item, a unit of work or an operation that is
    /// to be expressed on the user interface.
    /// </summary>
    /// <seealso cref="BindableBase" />
    public class StepItem : BindableBase, IStepItem
    {
        /// <summary>
        /// Background has no initial value, so it stays null until a Running or other status update
        /// sets it.
        /// </summary>
        private SolidColorBrush _Background;
        private SolidColorBrush _Foreground;
        private StepStatusTypes _Status;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItem"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="columnIndex">Index of the column.</param>
        public StepItem(int id, string description, int columnIndex = 0)
            : this(id.ToString(), description, columnIndex)
        {
        }

        /// <summary>
        /// Gets the sub step items.
        /// </summary>
        /// <value>The sub step items.</value>
        public ObservableCollection<StepItem> SubStepItems { get; } = new ObservableCollection<StepItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItem" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="columnIndex">Index of the column.</param>
        public StepItem(string id, string description, int columnIndex = 0)
        {
            Id = id;
            Description = description;
            ColumnIndex = columnIndex;
            // New items start with black text, the same colour a non-Running status update sets.
            Foreground = Brushes.Black;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepItem"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        internal StepItem(StepItem item)
        {
            // The copy leaves out Background, so a cloned item has no background until the next
            // status update.
            Description = item.Description;
            Foreground = item.Foreground;
            Id = item.Id;
            Status = item.Status;
            ColumnIndex = item.ColumnIndex;

            if (item.SubStepItems.Any())
            {
                // Sub-steps are cloned recursively, so the copy shares no StepItem with the
                // source.
                item.SubStepItems
                    .ToList()
                    .ForEach(q => SubStepItems.Add(q.DeepClone()));
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets the background.
        /// </summary>
        /// <value>The background.</value>
        public SolidColorBrush Background
        {
            get { return _Background; }
            private set { SetProperty(ref _Background, value); }
        }

        /// <summary>
        /// Gets the index of the column.
        /// </summary>
        /// <value>The index of the column.</value>
        public int ColumnIndex { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the foreground.
        /// </summary>
        /// <value>The foreground.</value>
        public SolidColorBrush Foreground
        {
            get { return _Foreground; }
            private set { SetProperty(ref _Foreground, value); }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public StepStatusTypes Status
        {
            get { return _Status; }
            private set { SetProperty(ref _Status, value); }
        }

        #endregion Public Properties

        /// <summary>
        /// Adds the sub step item.
        /// </summary>
        /// <param name="value">The value.</param>
        public void AddSubStepItem(StepItem value)
        {
            SubStepItems.Add(value);
        }

        #region IStepItem Implementation

        /// <summary>
        /// Deeps the clone.
        /// </summary>
        /// <returns>StepItem.</returns>
        public StepItem DeepClone()
        {
            return new StepItem(this);
        }

        /// <summary>
        /// Sets the background.
        /// </summary>
        /// <param name="brush">The brush.</param>
        public void SetBackground(SolidColorBrush brush)
        {
            Background = brush;
        }

        /// <summary>
        /// Sets the foregound.
        /// </summary>
        /// <param name="brush">The brush.</param>
        public void SetForeGround(SolidColorBrush brush)
        {
            Foreground = brush;
        }

        /// <summary>
        /// Sets the status.
        /// </summary>
        /// <param name="status">The status.</param>
        public void SetStatus(StepStatusTypes status)
        {
            Status = status;
        }

        /// <summary>
        /// Returns the description of the Step Item...
        /// </summary>
        /// <returns>A <see cref="System.String" />
        /// that represents this instance.</returns>
        public override string ToString()
        {
            // Example: an id of "3" with description "Load" gives "3. Load".
            return $"{Id}. {Description}";
        }

        #endregion IStepItem Implementation
    }
}
