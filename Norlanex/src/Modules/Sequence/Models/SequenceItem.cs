/*
 * Holds one sequence entry: its channel, position, canister, status, error, duration, pressure and
 * elapsed time, with property change notification and XML serialization. Display strings for
 * channel and position are derived and raise their own notifications when their source changes.
 * Elapsed is serialized through a string property in XML duration form. Pressure updates can be
 * suppressed, and ShallowClone gives a memberwise copy.
 */
using Belrador.Common.Modules.Sequence.Models;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Norlanex.Modules.Sequence.Models
{
    /// <summary>
    /// Sampling reads and updates an item's position, start time, duration, diagnostic log path and
    /// abort state.
    /// </summary>
    public class SequenceItem : SequenceItemBase, IFileModel<SequenceItem>, IShallowCloneable<SequenceItem>
    {
        #region FIELDS

        private Channel _Channel;
        private ChannelError _ChannelError;
        private ChannelStatus _ChannelStatus;
        private string _CanisterId;
        private double _DurationMinutes;
        private TimeSpan? _Elapsed;
        private bool _IsAutoSampleRun;
        private bool _IsStartItem;
        private ChannelPosition _Position;
        private double _Pressure;
        private string _DiagnosticLogFilePath;

        #endregion FIELDS

        #region PROPERTIES

        public Channel Channel
        {
            get { return _Channel; }
            set
            {
                // The display string is notified only when SetProperty reports that the channel
                // value changed.
                if (SetProperty(ref _Channel, value))
                {
                    RaisePropertyChanged(nameof(ChannelAsString));
                }
            }
        }

        /// <summary>
        /// Computed from Channel on each read and not serialized; Channel carries the value into
        /// XML.
        /// </summary>
        [XmlIgnore]
        public string ChannelAsString => Channel.GetDisplayName();

        public ChannelError ChannelError
        {
            get { return _ChannelError; }
            set { SetProperty(ref _ChannelError, value); }
        }

        /// <summary>
        /// This flag denotes if this sequence item should be the starting item for a sequence run.
        /// </summary>
        public bool IsStartItem
        {
            get { return _IsStartItem; }
            set { SetProperty(ref _IsStartItem, value); }
        }

        public string DiagnosticLogFilePath
        {
            get { return _DiagnosticLogFilePath; }
            set { SetProperty(ref _DiagnosticLogFilePath, value); }
        }

        public string CanisterId
        {
            get { return _CanisterId; }
            set { SetProperty(ref _CanisterId, value); }
        }

        public ChannelStatus ChannelStatus
        {
            get { return _ChannelStatus; }
            set { SetProperty(ref _ChannelStatus, value); }
        }

        /// <summary>
        /// The data-logger path overwrites this value and then validates it against the channel's
        /// default duration.
        /// </summary>
        public double DurationMinutes
        {
            get { return _DurationMinutes; }
            set { SetProperty(ref _DurationMinutes, value); }
        }

        /// <summary>
        /// This is the time it has been sampling.
        /// </summary>
        [XmlIgnore]
        public TimeSpan? Elapsed
        {
            get { return _Elapsed; }
            set { SetProperty(ref _Elapsed, value); }
        }

        /// <summary>
        /// Stands in for Elapsed in XML. A null Elapsed is written as zero, and an empty value
        /// reads back as zero, so null does not survive a round trip. Example: 90 minutes is
        /// written as PT1H30M.
        /// </summary>
        [Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "Elapsed")]
        public string ElapsedString
        {
            get { return XmlConvert.ToString(Elapsed.GetValueOrDefault()); }
            set { Elapsed = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value); }
        }

        /// <summary>
        /// Not serialized. While it is true, Pressure setters are ignored and the last value is
        /// kept.
        /// </summary>
        [XmlIgnore]
        public bool IgnorePressureUpdates { get; set; }

        public bool IsAutoSampleRun
        {
            get => _IsAutoSampleRun;
            set => SetProperty(ref _IsAutoSampleRun, value);
        }

        public ChannelPosition Position
        {
            get { return _Position; }
            set
            {
                if (SetProperty(ref _Position, value))
                {
                    RaisePropertyChanged(nameof(PositionAsString));
                }
            }
        }

        [XmlIgnore]
        public string PositionAsString => Position.GetDisplayName();

        public double Pressure
        {
            get { return _Pressure; }
            set
            {
                if (IgnorePressureUpdates)
                {
                    return;
                }

                SetProperty(ref _Pressure, value);
            }
        }

        public override string StartTimeString
        {
            get
            {
                string startTimeString = base.StartTimeString;

                // An empty base string is replaced with a readable placeholder; any other value
                // passes through.
                if (startTimeString == string.Empty)
                {
                    return "No Start Time";
                }

                return startTimeString;
            }
        }

        #endregion PROPERTIES

        #region METHODS

        public void SetDefaultValues()
        {
            SequenceItemExtensions.SetDefaultValues(this);
        }

        /// <summary>
        /// MemberwiseClone copies field values, so reference-typed fields are shared with the
        /// original.
        /// </summary>
        public SequenceItem ShallowClone()
        {
            return MemberwiseClone() as SequenceItem;
        }

        #endregion METHODS
    }
}
