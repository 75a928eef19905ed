/*
 * Counts power resets reported through FPPowerResetEvent and keeps the time of the latest one.
 * Both values are bindable properties.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Events;
using Prism.Events;
using System;

namespace Norlanex.Infrastructure.Utils
{
    public sealed class FPPowerResetTracker : EventAggregatorBindableBase
    {
        #region Constructors
        /// <summary>
        /// This constructor does not subscribe, so the count stays at zero and the last reset stays
        /// null.
        /// </summary>
        public FPPowerResetTracker()
        {

        }

        internal FPPowerResetTracker(IEventAggregator eventAggregator) : base(eventAggregator)
            => SubscribeToFPPowerReset();

        #endregion

        #region Public Properties
        public int FPPowerResetCount { get => _FPPowerResetCount; private set => SetProperty(ref _FPPowerResetCount, value); }

        public DateTime? LastFPPowerReset { get => _LastFPPowerReset; private set => SetProperty(ref _LastFPPowerReset, value); }

        #endregion

        #region Methods - Private

        /// <summary>
        /// The reset time is stored before the count is raised, so the trace line shows both
        /// updated values.
        /// </summary>
        private void OnFPPowerResetCallBack(FPPowerResetEventArgs e)
        {
            LastFPPowerReset = e.Value;
            // Incrementing through the property setter raises a change notification for each
            // reset.
            ++FPPowerResetCount;
            System.Diagnostics.Trace.WriteLine($"{LastFPPowerReset.ToString()} - Flow Professor Power was reset. Total Resets: {FPPowerResetCount.ToString()}");

        }

        /// <summary>
        /// The null-conditional call skips subscribing when no event aggregator is set.
        /// </summary>
        private void SubscribeToFPPowerReset() =>

            EventAggregator?.GetEvent<FPPowerResetEvent>().Subscribe(OnFPPowerResetCallBack);

        #endregion Methods - Private

        #region Fields
        private int _FPPowerResetCount;

        private DateTime? _LastFPPowerReset;



        #endregion

    }

}
