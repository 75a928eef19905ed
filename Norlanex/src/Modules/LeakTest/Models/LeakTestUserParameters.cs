/*
 * Bindable settings for a leak test run: the name, the duration in minutes, the retry limit on
 * failure, the valve position used while off, and the channel positions to test. Each scalar
 * setter goes through SetProperty, which raises PropertyChanged only when the value changes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Norlanex.Infrastructure.Enums;
using Belrador.IMS.Enums;
using Prism.Mvvm;
using System.Windows;

namespace Norlanex.Modules.LeakTest.Models
{
    public sealed class LeakTestUserParameters : BindableBase
    {
        #region Constructors

        public LeakTestUserParameters()
        {
            this.LeakTestName = "Leak Test";
            this.LeakTestDurationMins = 5;
            this.MaxAttemptsOnFail = 2;
            this.OffWaitPosition = CommonValvePosition.Zero;
            // The collection is created by its field initializer before the constructor body runs,
            // so it can be subscribed here. Adding or removing positions then raises
            // PropertyChanged for PositionsToTest itself.
            this.PositionsToTest.CollectionChanged += this.PositionsToTest_CollectionChanged;
        }

        #endregion

        #region Properties

        private double _TestDurationMins;
        private string _TestName;
        private int _MaxAttemptsOnFail;
        private CommonValvePosition _OffWaitPosition;
        /// <summary>
        /// Get-only, so the instance subscribed in the constructor is the only one, and callers
        /// change its contents, not the reference.
        /// </summary>
        public ObservableCollection<ChannelPosition> PositionsToTest { get; } = new ObservableCollection<ChannelPosition>();

        public double LeakTestDurationMins
        {
            get { return this._TestDurationMins; }
            set { SetProperty(ref this._TestDurationMins, value); }
        }

        public string LeakTestName
        {
            get { return this._TestName; }
            set { SetProperty(ref this._TestName, value); }
        }

        public int MaxAttemptsOnFail
        {
            get { return this._MaxAttemptsOnFail; }
            set { SetProperty(ref this._MaxAttemptsOnFail, value); }
        }

        public CommonValvePosition OffWaitPosition
        {
            get { return this._OffWaitPosition; }
            set { SetProperty(ref this._OffWaitPosition, value); }
        }
        #endregion

        #region Methods

        private void PositionsToTest_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(LeakTestUserParameters.PositionsToTest));
        }

        #endregion
    }
}
