using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.StepStatus.Models;
using Prism.Events;
using System.Linq;

namespace Belrador.Common.Modules.StepStatus.ViewModels
{
    /// <summary>
    /// Class StepStatusViewModel.
    /// </summary>
    /// <seealso cref="StepStatusViewModelBase" />
    public class StepStatusViewModel : StepStatusViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModel"/> class.
        /// </summary>
        public StepStatusViewModel()
            : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        public StepStatusViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepStatusViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="useProcessName">if set to <c>true</c> [use process name].</param>
        /// <param name="processGroup">The process group.</param>
        /// <param name="useProcessGroup">if set to <c>true</c> [use process group].</param>
        public StepStatusViewModel(IEventAggregator eventAggregator, string processName, bool useProcessName,
            string processGroup = null, bool useProcessGroup = false)
            : base(eventAggregator, processName, useProcessName, processGroup, useProcessGroup)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Enables the column2.
        /// </summary>
        public new void EnableColumn2()
        {
            // Makes the protected base method public for this class. Column 2 is hidden by
            // default.
            base.EnableColumn2();
        }

        /// <summary>
        /// Disables the column2.
        /// </summary>
        public new void DisableColumn2()
        {
            base.DisableColumn2();
        }

        /// <summary>
        /// Called when [change call back].
        /// </summary>
        /// <param name="e">The <see cref="StepChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnChangeCallBack(StepChangedEventArgs e)
        {
            // Every item in both visible columns is checked, recursively through sub-steps,
            // against the changed id.
            if (GetDoesFilterMatch(e.Filter, e.ProcessGroup) == false) { return; }

            // ToList takes a snapshot, so changes to the collection during the walk do not break
            // the enumeration.
            Column1
                .ToList()
                .ForEach(q => FindItem(q, e));

            // When column 2 is hidden, its items get no status or colour updates, and they stay
            // stale when it is shown.
            if (ShowColumn2)
            {
                Column2
                    .ToList()
                    .ForEach(q => FindItem(q, e));
            }
        }

        /// <summary>
        /// Finds the item.
        /// </summary>
        /// <param name="stepItem">The step item.</param>
        /// <param name="e">The <see cref="StepChangedEventArgs"/> instance containing the event data.</param>
        private void FindItem(StepItem stepItem, StepChangedEventArgs e)
        {
            // Only an exact id match changes the status. A parent whose sub-step matches gets the
            // colours but keeps its own status.
            if (stepItem.Id == e.Id) { stepItem.SetStatus(e.Status); }

            if (stepItem.Id == e.Id || stepItem.SubStepItems.Any(q => q.Id == e.Id))
            {
                // Running gives green on light gray. Any other status resets to black on
                // transparent, even if the item was never highlighted.
                if (e.Status == StepStatus.Enums.StepStatusTypes.Running)
                {
                    stepItem.SetBackground(System.Windows.Media.Brushes.LightGray);
                    stepItem.SetForeGround(System.Windows.Media.Brushes.Green);
                }
                else
                {
                    stepItem.SetBackground(System.Windows.Media.Brushes.Transparent);
                    stepItem.SetForeGround(System.Windows.Media.Brushes.Black);
                }
            }

            // This recursion visits every depth, so one event can recolour a sub-step and each of
            // its ancestors.
            if (stepItem.SubStepItems.Any() == false) { return; }

            stepItem.SubStepItems
                .ToList()
                .ForEach(q =>
                {
                    FindItem(q, e);
                });
        }

        #endregion Methods
    }
}
