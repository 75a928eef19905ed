/*
 * Keeps a running list of battery power-status messages for display, appends each message to a
 * text log, and maps whether the system runs on battery to a status icon and tooltip. Initialize
 * creates a BatteryViewModel and subscribes to its PropertyChanged. The handler sends PowerStatus
 * changes into the in-memory collection and the file. It turns IsOnBatteryPower changes into
 * notifications for the two derived properties. The collection and the file each have their own
 * lock, so UI reads of the list and disk writes do not wait on each other.
 */
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.ViewModels;
using Belrador.Common.Controls.Indicators;
using Belrador.Logging;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    public class BatteryStatusViewModel : BelradorViewModelBase
    {
		private readonly Object _FileWriteLock = new object();
		/// <summary>
		/// The file name is joined to the logs directory by plain concatenation, with no separator
		/// inserted.
		/// </summary>
		private readonly String _LogPath = Paths.Current.Logs + @"PowerStatusLog.txt";
		/// <summary>
		/// Shared with WPF through EnableCollectionSynchronization, so every change to
		/// PowerStatusLog must hold this lock.
		/// </summary>
		private readonly Object _PowerStatusLogLock = new object();

		#region RaisedProperties
		private ObservableCollection<string> _PowerStatusLog;
		#endregion RaisedProperties

		#region Properties
        public BatteryViewModel Battery { get; private set; }
        public StatusIcons ChargingStatusIcon
        {
            get
            {
                // Computed from Battery on each read, so the UI only refreshes it when
                // Battery_PropertyChanged raises the name.
                return ConvertIsPowerLossToChargeStatus(Battery.IsOnBatteryPower);
            }
        }
        public string ChargingStatusIconToolTip
        {
            get
            {
                if(Battery.IsOnBatteryPower)
                {
                    return "Not Charging";
                }
                else
                {
                    return "Charging";
                }
            }
        }

        public ObservableCollection<string> PowerStatusLog
        {
            get
            {
                return _PowerStatusLog;
            }
            private set
            {
                _PowerStatusLog = value;
                // Registering the lock lets a bound view enumerate the collection while the
                // handler adds items from another thread.
                BindingOperations.EnableCollectionSynchronization(_PowerStatusLog, _PowerStatusLogLock);
            }
        }
		#endregion Properties

		#region Constructors
		/// <summary>
		/// At design time Initialize is skipped, so no BatteryViewModel is created and nothing is
		/// subscribed.
		/// </summary>
		public BatteryStatusViewModel() : base() { if (this.IsDesignTime) { return; } Initialize(); }
		internal BatteryStatusViewModel(IEventAggregator eventAggregator) : base(eventAggregator) { Initialize(); }
		#endregion Constructors

		#region Event Handlers
        private void AddPowerStatusToPowerStatusLog()
        {
            lock (_PowerStatusLogLock)
            {
                PowerStatusLog.Add(Battery.PowerStatus);
            }
            // The file write runs after the collection lock is released and is guarded by its own
            // lock.
            WriteToPowerStatusLog(Battery.PowerStatus);
        }
        private void Battery_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are matched as literal strings, so they must stay in step with
            // BatteryViewModel's property names.
            if(e.PropertyName == "PowerStatus")
            {
                AddPowerStatusToPowerStatusLog();
            }
            else if(e.PropertyName == "IsOnBatteryPower")
            {
                RaisePropertyChanged("ChargingStatusIcon");
                RaisePropertyChanged("ChargingStatusIconToolTip");
            }
        }
		#endregion Event Handlers

		#region Functions
		private StatusIcons ConvertIsPowerLossToChargeStatus(bool isOnBatteryPower)
        {
            // On battery power this gives OutSwitch; on mains it gives Online.
            if(isOnBatteryPower)
            {
                return StatusIcons.OutSwitch;
            }
            else
            {
                return StatusIcons.Online;
            }
        }

		private void Initialize()
		{
            // The collection is created before the subscription, so the first PowerStatus change
            // already has a list to go into.
            this.PowerStatusLog = new ObservableCollection<string>();
            this.Battery = new BatteryViewModel(EventAggregator);
			this.Battery.PropertyChanged += new PropertyChangedEventHandler(Battery_PropertyChanged);
		}
		private void WriteToPowerStatusLog(string message)
		{
			lock (_FileWriteLock)
			{
				try
				{
					// The file is opened in append mode and disposed after each line, so the
					// handle is held for one write only.
					using (StreamWriter streamWriter = new System.IO.StreamWriter(_LogPath, true))
					{
						streamWriter.WriteLine(message);
					}
				}
				catch (Exception ex)
				{
					// Failures are logged and traced but not rethrown, so a disk error does not
					// stop status updates.
					DebugLog.WriteToLog(Paths.Current.Logs, ex);
					System.Diagnostics.Trace.WriteLine(ex.Message);
					System.Diagnostics.Trace.WriteLine(ex.StackTrace);
				}
			}
		}
		#endregion Functions
    }
}
