/*
 * Serializable model for one item in a sequence, holding its identity, timing, status, notes and
 * messages. Every setter goes through SetProperty. The start, end, status and selection setters
 * also call change hooks that derived classes can override, and the base hooks raise notifications
 * for the computed text properties so bound views refresh.
 */
using Belrador.Common.Modules.Sequence.Enums;
using Belrador.MVVM.Models.Base;
using System;
using System.Xml.Serialization;

namespace Belrador.Common.Modules.Sequence.Models
{
	[Serializable()]
	public abstract class SequenceItemBase : CollectionItemBase, ISequenceItem
	{
        private DateTime? _EndTime;
        public DateTime? EndTime
        {
            get { return _EndTime; }
            set { SetProperty(ref _EndTime, value, OnEndTimeChanged); }
        }

        protected virtual void OnEndTimeChanged()
        {
            // TotalRunTime is refreshed as well, since it depends on both times.
            RaisePropertyChanged(nameof(EndTimeString));
            RaisePropertyChanged(nameof(TotalRunTime));
        }

        protected virtual void OnIsSelectedChanged() { }

        public string EndTimeString
        {
            // Formatted with the current culture; empty when no end time is set.
            get { return EndTime?.ToString() ?? string.Empty; }
        }

        private string _Error;
        public string Error
        {
            get { return _Error; }
            set { SetProperty(ref _Error, value); }
        }

        private string _Id;
        public string ID
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        private bool _IsSelected;
        /// <summary>
        /// XmlSerializer skips this property, so selection is not stored and an item read back from
        /// XML starts unselected.
        /// </summary>
        [XmlIgnore()]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetProperty(ref _IsSelected, value, OnIsSelectedChanged); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }

        private string _Notes;
        public string Notes
        {
            get { return _Notes; }
            set { SetProperty(ref _Notes, value); }
        }

        private string _SequenceId;
        public string SequenceID
        {
            get { return _SequenceId; }
            set { SetProperty(ref _SequenceId, value); }
        }

        private DateTime? _StartTime;
        public DateTime? StartTime
        {
            get { return _StartTime; }
            set { SetProperty(ref _StartTime, value, OnStartTimeChanged); }
        }

        protected virtual void OnStartTimeChanged()
        {
            RaisePropertyChanged(nameof(StartTimeString));
        }

        public virtual string StartTimeString
        {
            get { return StartTime?.ToString() ?? string.Empty; }
        }

        private SequenceStatus _Status;
        public SequenceStatus Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value, OnStatusChanged); }
        }

        protected virtual void OnStatusChanged()
        {
            RaisePropertyChanged(nameof(StatusString));
        }

        public string StatusString
        {
            // The Blank status shows as empty text; any other status shows its enum name.
            get { return _Status == SequenceStatus.Blank ? string.Empty : _Status.ToString(); }
        }

        public string TotalRunTime
        {
            get
            {
                // Minutes with two decimals: a start of 10:00:00 and an end of 10:01:30 give
                // "1.50". The text is empty until both times are set, and an end earlier than the
                // start gives a negative value.
                if (StartTime.HasValue && EndTime.HasValue)
                {
                    return EndTime.GetValueOrDefault().Subtract(StartTime.GetValueOrDefault()).TotalMinutes.ToString("N2");
                }
                return string.Empty;
            }
        }

        private string _Warnings;
        public string Warnings
        {
            get { return _Warnings; }
            set { SetProperty(ref _Warnings, value); }
        }

        public SequenceItemBase ShallowClone()
        {
            // Copies fields one by one into a new object of the same runtime type; reference-type
            // fields are shared with the original.
            return (SequenceItemBase)MemberwiseClone();
        }

        public override string ToString()
        {
            // Uses the backing fields, so a null ID or name prints as empty text.
            return $"ID: {_Id} Name: {_Name}";
        }
    }
}
