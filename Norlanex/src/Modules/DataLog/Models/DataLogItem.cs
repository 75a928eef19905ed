/*
 * Holds one sampling run's values as nullable fields, so a value never recorded stays null rather
 * than zero. Each public property reads its field and writes through SetProperty. The three time
 * values are marked XmlIgnore, and each is paired with a hidden string property that XmlSerializer
 * reads and writes in its place. Those string setters assign through the typed properties, so
 * loading a file changes values the same way an edit does. ConvertToCSVString turns the same
 * values into one export row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using BelradorFP.Enums;

namespace Norlanex.Modules.DataLog.Models
{
    /// <summary>
    /// One sampling run in the data log. Every setter raises PropertyChanged, which autosaves the
    /// log. The time spans and the adjustment time are written to XML as text, as XmlSerializer
    /// cannot write TimeSpan or DateTimeOffset.
    /// </summary>
    [Serializable, XmlType(TypeName = "DataLogItem")]
    public sealed class DataLogItem : CollectionItemBase, IDataLogItem
    {
        private int? _AdjustCount;
        private double? _AvgFlowRate;
        private Channel? _Channel;
        private ChannelStatus? _ChannelState;
        private string _CanisterId;
        private TimeSpan? _Duration;
        private double? _EndPsia;
        private DateTime? _EndTime;
        private double? _LastAdjustmentCurrentFlowRate;
        private string _LastAdjustmentDirection;
        private string _LastAdjustmentSteps;
        private double? _LastAdjustmentTargetFlowRate;
        private DateTimeOffset? _LastAdjustmentTime;
        private TimeSpan? _LastAdjustmentTimeBetweenAdjustments;
        private double? _MaxFlowRate;
        private double? _MidPsia;
        private double? _MinFlowRate;
        private string _Name;
        private ChannelPosition? _Position;
        private RestrictorTypes? _Restrictor;
        private double? _SampleCalibratedFlowRate;
        private double? _SampleDurationMinutes;
        private double? _SampleTargetEndPsia;
        private double? _SampleVolumeML;
        private double? _StartPsia;
        private DateTime? _StartTime;

        public int? AdjustCount { get { return _AdjustCount; } set { SetProperty(ref _AdjustCount, value); } }

        public double? AvgFlowRate { get { return _AvgFlowRate; } set { SetProperty(ref _AvgFlowRate, value); } }

        public Channel? Channel { get { return _Channel; } set { SetProperty(ref _Channel, value); } }

        public ChannelStatus? ChannelState { get { return _ChannelState; } set { SetProperty(ref _ChannelState, value); } }

        public string CanisterId { get { return _CanisterId; } set { SetProperty(ref _CanisterId, value); } }

        /// <summary>
        /// XmlSerializer skips this property. DurationString carries its value in the file.
        /// </summary>
        [XmlIgnore]
        public TimeSpan? Duration { get { return _Duration; } set { SetProperty(ref _Duration, value); } }

        /// <summary>
        /// Browsable(false) keeps the text form out of tools that honor BrowsableAttribute, so the
        /// run's length is shown once, as Duration.
        /// </summary>
        [Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "Duration")]
        public string DurationString
        {
            // XmlConvert writes an xs:duration, for example 90 minutes becomes "PT1H30M".
            get { return ToXml(Duration); }
            // The setter assigns Duration rather than the field, so a value read from a file
            // raises the same change notification as an edit.
            set { Duration = ToTimeSpan(value); }
        }

        public double? EndPsia { get { return _EndPsia; } set { SetProperty(ref _EndPsia, value); } }

        public DateTime? EndTime { get { return _EndTime; } set { SetProperty(ref _EndTime, value); } }

        public double? LastAdjustmentCurrentFlowRate { get { return _LastAdjustmentCurrentFlowRate; } set { SetProperty(ref _LastAdjustmentCurrentFlowRate, value); } }

        public string LastAdjustmentDirection { get { return _LastAdjustmentDirection; } set { SetProperty(ref _LastAdjustmentDirection, value); } }

        public string LastAdjustmentSteps { get { return _LastAdjustmentSteps; } set { SetProperty(ref _LastAdjustmentSteps, value); } }

        public double? LastAdjustmentTargetFlowRate { get { return _LastAdjustmentTargetFlowRate; } set { SetProperty(ref _LastAdjustmentTargetFlowRate, value); } }

        [XmlIgnore]
        public DateTimeOffset? LastAdjustmentTime { get { return _LastAdjustmentTime; } set { SetProperty(ref _LastAdjustmentTime, value); } }

        [Browsable(false)]
        [XmlElement(ElementName = "LastAdjustmentTime")]
        public string LastAdjustmentTimeString
        {
            // XmlConvert writes ISO 8601 text that includes the offset, so the adjustment time
            // reads back with the offset it was recorded with. This element has no DataType
            // because xs:duration does not apply here.
            get { return LastAdjustmentTime.HasValue ? XmlConvert.ToString(LastAdjustmentTime.Value) : null; }
            // Missing or empty text gives null. Text XmlConvert cannot parse throws
            // FormatException and does not fall back to null.
            set { LastAdjustmentTime = string.IsNullOrEmpty(value) ? (DateTimeOffset?)null : XmlConvert.ToDateTimeOffset(value); }
        }

        [XmlIgnore]
        public TimeSpan? LastAdjustmentTimeBetweenAdjustments { get { return _LastAdjustmentTimeBetweenAdjustments; } set { SetProperty(ref _LastAdjustmentTimeBetweenAdjustments, value); } }

        /// <summary>
        /// This works like DurationString: hidden from tools and written as an xs:duration.
        /// </summary>
        [Browsable(false)]
        [XmlElement(DataType = "duration", ElementName = "LastAdjustmentTimeBetweenAdjustments")]
        public string LastAdjustmentTimeBetweenAdjustmentsString
        {
            get { return ToXml(LastAdjustmentTimeBetweenAdjustments); }
            set { LastAdjustmentTimeBetweenAdjustments = ToTimeSpan(value); }
        }

        public double? MaxFlowRate { get { return _MaxFlowRate; } set { SetProperty(ref _MaxFlowRate, value); } }

        public double? MidPsia { get { return _MidPsia; } set { SetProperty(ref _MidPsia, value); } }

        public double? MinFlowRate { get { return _MinFlowRate; } set { SetProperty(ref _MinFlowRate, value); } }

        public string Name { get { return _Name; } set { SetProperty(ref _Name, value); } }

        public ChannelPosition? Position { get { return _Position; } set { SetProperty(ref _Position, value); } }

        public RestrictorTypes? Restrictor { get { return _Restrictor; } set { SetProperty(ref _Restrictor, value); } }

        public double? SampleCalibratedFlowRate { get { return _SampleCalibratedFlowRate; } set { SetProperty(ref _SampleCalibratedFlowRate, value); } }

        public double? SampleDurationMinutes { get { return _SampleDurationMinutes; } set { SetProperty(ref _SampleDurationMinutes, value); } }

        public double? SampleTargetEndPsia { get { return _SampleTargetEndPsia; } set { SetProperty(ref _SampleTargetEndPsia, value); } }

        public double? SampleVolumeML { get { return _SampleVolumeML; } set { SetProperty(ref _SampleVolumeML, value); } }

        public double? StartPsia { get { return _StartPsia; } set { SetProperty(ref _StartPsia, value); } }

        public DateTime? StartTime { get { return _StartTime; } set { SetProperty(ref _StartTime, value); } }

        /// <summary>
        /// One CSV row in the column order of the export header: Channel, Position, Canister Id,
        /// Name, Channel State, Start Time, End Time, Duration, Start/Mid/End Psia and
        /// Avg/Min/Max Flow Rate. Every value is quoted; an absent value is an empty field.
        /// </summary>
        public string ConvertToCSVString()
        {
            // The order of this array is the column order. Adding or moving a value means changing
            // the export header the same way. Position goes through GetDisplayName, so Three is
            // written as "3". The dates, the time span and the doubles are formatted by
            // Convert.ToString in the current culture. A culture that writes 1.5 as "1,5" still
            // gives one field, because every value is quoted.
            var values = new object[]
            {
                Channel?.GetDisplayName(), Position?.GetDisplayName(), CanisterId, Name, ChannelState,
                StartTime, EndTime, Duration, StartPsia, MidPsia, EndPsia, AvgFlowRate, MinFlowRate, MaxFlowRate
            };

            // Convert.ToString turns null into an empty string, so an unset value becomes "".
            // Inner quotes are doubled, so a canister id of a"b is written as "a""b".
            return string.Join(",", values.Select(q => "\"" + Convert.ToString(q).Replace("\"", "\"\"") + "\""));
        }

        /// <summary>
        /// Returning null leaves the element out of the file, because XmlSerializer skips null
        /// string elements unless they are marked nullable.
        /// </summary>
        private static string ToXml(TimeSpan? value)
        {
            return value.HasValue ? XmlConvert.ToString(value.Value) : null;
        }

        private static TimeSpan? ToTimeSpan(string value)
        {
            // An empty string is read the same as a missing element. Malformed duration text
            // throws FormatException from XmlConvert.
            return string.IsNullOrEmpty(value) ? (TimeSpan?)null : XmlConvert.ToTimeSpan(value);
        }
    }
}
