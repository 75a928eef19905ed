/*
 * Holds battery state and fills it from BatteryEventArgs by reflection. The state covers charge
 * percent, whether the device is on battery power, whether a battery exists, elapsed time on
 * battery and a power status text. Each event names one property of this class and carries its new
 * value. The callback looks the property up by that name and assigns it through its private
 * setter, so SetProperty raises the change notification as usual. Unlike the channel view models,
 * this constructor does not call SubscribeToEventAggregator itself.
 */
using System.Reflection;
using Norlanex.Infrastructure.Directories;
using Belrador.Logging;
using Prism.Events;
using System.Diagnostics;
using Belrador.MVVM.ViewModels.Base;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Infrastructure.ViewModels
{
    /// <summary>
    /// Subscribes to battery related events at the <see cref="Norlanex.Infrastructure.Events.BatteryEvent"/> publish/subscribe event.
    /// </summary>
    public sealed class BatteryViewModel : SubViewModelBase<BatteryEvent, BatteryEventArgs>,IBattery
    {
        #region privateFields
        private byte _BatteryLifePercent;
        private bool _IsOnBatteryPower;

        private string _OnBatteryPowerElapsed;

        private string _PowerStatus;

        private bool _HasBattery;
        #endregion privateFields

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The <see cref="Prism.Events.EventAggregator">instance of type EventAggregator</see>.</param>
        internal BatteryViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, true)
        {
        }
        #endregion Ctors

        #region Properties

        /// <summary>
        /// Gets the remaining battery life, in percent.
        /// </summary>
        public byte BatteryLifePercent
        {
            get { return _BatteryLifePercent; }
            private set { SetProperty(ref _BatteryLifePercent, value); }
        }

        public bool IsOnBatteryPower
        {
            get { return _IsOnBatteryPower; }
            private set { SetProperty(ref _IsOnBatteryPower, value); }
        }

        public bool HasBattery
        {
            get { return _HasBattery; }
            private set { SetProperty(ref _HasBattery, value); }
        }

        public string OnBatteryPowerElapsed
        {
            get { return _OnBatteryPowerElapsed; }
            private set { SetProperty(ref _OnBatteryPowerElapsed, value); }
        }

        public string PowerStatus
        {
            get { return _PowerStatus; }
            private set { SetProperty(ref _PowerStatus, value); }
        }
        #endregion Properties

        #region Methods
        #region publicMethods

        #endregion publicMethods

        #region privateMethods
        protected override void OnChangeCallBack(BatteryEventArgs e)
        {
            try
            {
                // GetProperty with no binding flags finds only public properties. A name that
                // matches none returns null, and the event is ignored.
                var prop = typeof(BatteryViewModel).GetProperty(e.PropertyName);
                if (prop != null)
                {
                    // CanWrite is true for these properties because each has a setter, even though
                    // it is private, and SetValue can invoke that private setter.
                    if (prop.CanWrite)
                    {
                        // The value must already be of the property's exact type. For instance, an
                        // int sent for BatteryLifePercent makes SetValue throw ArgumentException,
                        // which the catch below logs instead of propagating.
                        prop.SetValue(this, e.Value);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures go to the debug log under the current log path and to trace output. The
                // event is then dropped with the state unchanged.
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");
                System.Diagnostics.Trace.WriteLine(ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
        }        
        #endregion privateMethods

        #endregion Methods
    }
}
