/*
 * Holds the live, bindable state of one channel position during a leak test. The channel and
 * position are fixed at construction, and the item also carries a manifold volume plus readings,
 * times, flags and a status text that raise change notifications. Each settable property goes
 * through Prism's SetProperty, which raises PropertyChanged only when the new value differs from
 * the stored one.
 */
using System;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.LeakTest.Models
{
    public sealed class LeakTestSelectionItem : BindableBase
    {
        private double _CurrentLeakRate;
        private TimeSpan _Elapsed;
        private double _EndPsia;
        private DateTime _EndTime;
        private bool _IsEnabled;
        private bool _IsRunning;
        private bool _NeedsReset;
        private double _StartPsia;
        private DateTime _StartTime;
        private string _Status;
        private double _TotalLeakRate;

        /// <summary>
        /// Internal, so only this assembly creates items; the volume goes through SetVolume, the
        /// same way later changes do.
        /// </summary>
        internal LeakTestSelectionItem(Channel channel, ChannelPosition position, double volumeCC)
        {
            Channel = channel;
            Position = position;
            SetVolume(volumeCC);
        }

        public Channel Channel { get; }

        public double CurrentLeakRate
        {
            // Setting 0.0 when the field already holds 0.0 raises no notification, since
            // SetProperty compares before storing.
            set { SetProperty(ref _CurrentLeakRate, value); }
            get { return _CurrentLeakRate; }
        }

        public TimeSpan Elapsed
        {
            set { SetProperty(ref _Elapsed, value); }
            get { return _Elapsed; }
        }

        public double EndPsia
        {
            set { SetProperty(ref _EndPsia, value); }
            get { return _EndPsia; }
        }

        public DateTime EndTime
        {
            set { SetProperty(ref _EndTime, value); }
            get { return _EndTime; }
        }

        public bool IsEnabled
        {
            set { SetProperty(ref _IsEnabled, value); }
            get { return _IsEnabled; }
        }

        public bool IsRunning
        {
            set { SetProperty(ref _IsRunning, value); }
            get { return _IsRunning; }
        }

        public bool NeedsReset
        {
            set { SetProperty(ref _NeedsReset, value); }
            get { return _NeedsReset; }
        }

        public ChannelPosition Position { get; }

        public double StartPsia
        {
            set { SetProperty(ref _StartPsia, value); }
            get { return _StartPsia; }
        }

        public DateTime StartTime
        {
            set { SetProperty(ref _StartTime, value); }
            get { return _StartTime; }
        }

        public string Status
        {
            set { SetProperty(ref _Status, value); }
            get { return _Status; }
        }

        public double TotalLeakRate
        {
            set { SetProperty(ref _TotalLeakRate, value); }
            get { return _TotalLeakRate; }
        }

        /// <summary>
        /// Unlike the other readings, this is a plain auto-property, so changing it raises no
        /// PropertyChanged.
        /// </summary>
        public double VolumeCC { get; private set; }

        /// <summary>
        /// Can be called again after construction; a bound view does not learn of the new value on
        /// its own.
        /// </summary>
        internal void SetVolume(double volumeCC)
        {
            VolumeCC = volumeCC;
        }
    }
}
