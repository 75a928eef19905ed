/*
 * One selectable entry in the leak test tree, taking its Id, Name, Date and Filter from a
 * LeakTestData record. Only IsSelected can change, and each real change is published as a
 * TreeItemSelectedEvent.
 */
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using Norlanex.Modules.LeakTest.Events;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Modules.LeakTest.Models
{
    public class TreeItem : EventAggregatorBindableBase
    {
        #region Constructor/Destructor

        public TreeItem() : base()
        {
        }

        internal TreeItem(IEventAggregator eventAggregator, LeakTestData leakTestData) : base(eventAggregator)
        {
            this.Id = leakTestData.TestId;
            this.Name = leakTestData.TestName;
            this.Date = leakTestData.TestStartTime;
            // Filter holds the channel's display name, which the selection event carries in its
            // property-name slot.
            this.Filter = leakTestData.Channel.GetDisplayName();
        }

        #endregion

        #region Properties

        private bool _IsSelected;

        public DateTime Date { get; }

        public string Filter { get; }

        public Guid Id { get; }

        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                // SetProperty returns true only when the value actually changes, so setting the
                // same value again publishes nothing.
                if (SetProperty(ref _IsSelected, value))
                {
                    RaiseIsSelectedChanged(value);
                }
            }
        }

        public string Name { get; }

        #endregion

        #region Methods

        private void RaiseIsSelectedChanged(bool value)
        {
            // Without an event aggregator the change is raised only as PropertyChanged.
            if (this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<TreeItemSelectedEvent>().Publish(new TreeItemSelectedEventArgs(value
                                                                                                             , this.Id
                                                                                                             , this.Filter));
            }
        }

        public override string ToString()
        {
            // The text is the Guid in its default hyphenated form.
            return this.Id.ToString();
        }

        #endregion
    }
}
