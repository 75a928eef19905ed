using System;
using System.Collections.Generic;
using System.Linq;

using Prism.Mvvm;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior
{
	/// <summary>
	/// Combines several monitors into one hidden flag using an any or all rule.
	/// </summary>
	internal sealed class AggregateHideBehaviorMonitor : BindableBase, IAggregateHideBehaviorMonitor
	{
		private readonly List<IHideBehaviorMonitor> _HideBehaviorMonitors = new List<IHideBehaviorMonitor>();
		private AggregateHideBehavior _AggregateHideBehavior;
		private bool _IsHidden;
		private bool _Disposed;
		private readonly object _Lock = new object();


		#region CONSTRUCTORS

		internal AggregateHideBehaviorMonitor(string name)
		{
			// Set the Name
			this.Name = name;
		}

		internal AggregateHideBehaviorMonitor(string name, AggregateHideBehavior aggregateHideBehavior) : this(name)
		{
			this._AggregateHideBehavior = aggregateHideBehavior;
		}

		/// <summary>
		/// Subscribes only; IsHidden keeps its default false until a monitor changes or an
		/// aggregator is set.
		/// </summary>
		internal AggregateHideBehaviorMonitor(string name, AggregateHideBehavior aggregateHideBehavior, IEnumerable<IHideBehaviorMonitor> hideBehaviorMonitors) : this(name , aggregateHideBehavior)
		{
			// Set the Monitors
			this._HideBehaviorMonitors.AddRange(hideBehaviorMonitors);

			// Subscribe to the IsHidden Changed
			this.SubscribeToIsHiddenChanged();
		}

		internal AggregateHideBehaviorMonitor(IEventAggregator eventAggregator, string name, AggregateHideBehavior aggregateHideBehavior, IEnumerable<IHideBehaviorMonitor> hideBehaviorMonitors) : this(name , aggregateHideBehavior , hideBehaviorMonitors)
		{
			// Set the Event Aggregator
			this.SetEventAggregator(eventAggregator);
		}

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Event to notify that the IsHidden flag has changed
		/// </summary>
		public event EventHandler<bool> IsHiddenChanged;
		/// <summary>
		/// Boolean to indicate whether the STEP number shoudl be hidden
		/// </summary>
		public bool IsHidden
		{
			get { return this._IsHidden; }
			private set
			{
				// Check for property change
				if (this.SetProperty(ref this._IsHidden, value, nameof(this.IsHidden)))
				{
					// Do something when hidden flag is changed
					this.RaiseIsHiddenChanged(value);
				}
			}
		}

		/// <summary>
		/// Name of this monitoring device
		/// </summary>
		public string Name { get; private set; }

		#endregion


		#region METHODS

		/// <summary>
		/// Add is not done under _Lock, unlike the change handler, so adding while monitors raise
		/// events is not synchronized.
		/// </summary>
		public void AddHideBehaviorMonitor(IHideBehaviorMonitor hideBehaviorMonitor)
		{
			// Add the new hide behavior monitor
			this._HideBehaviorMonitors.Add(hideBehaviorMonitor);

			// Subscribe to the new monitor
			this.SubscribeToIsHiddenChanged(hideBehaviorMonitor);

			// Update the is hidden
			this.UpdateIsHidden();
		}

		public void SetAggregateHideBehavior(AggregateHideBehavior value)
		{
			// Set the Aggregate Hide Behavior
			this._AggregateHideBehavior = value;

			// Update the Hide
			this.UpdateIsHidden();
		}

		/// <summary>
		/// Each monitor builds a new subscriber here, so calling this more than once replaces
		/// subscribers without disposing them.
		/// </summary>
		public void SetEventAggregator(IEventAggregator eventAggregator)
		{
			// Loop through the is hidden monitors
			this._HideBehaviorMonitors.ForEach(q => q?.SetEventAggregator(eventAggregator));

			// Update the Hide
			this.UpdateIsHidden();
		}

		private void HideBehaviorMonitor_IsHiddenChanged(object sender, bool e)
		{
			// Serializes re-evaluation when several monitors raise changes at the same time.
			lock (this._Lock)
			{
				this.UpdateIsHidden();
			}
		}

		private void RaiseIsHiddenChanged(bool value)
		{
			// Handle the Is Hidden Changed event
			this.IsHiddenChanged?.Invoke(this, value);
		}

		private void SubscribeToIsHiddenChanged()
		{
			// Loop through the monitors, and subscribe to the IsHidden property changed
			this._HideBehaviorMonitors.ForEach(q => this.SubscribeToIsHiddenChanged(q));
		}

		private void SubscribeToIsHiddenChanged(IHideBehaviorMonitor hideBehaviorMonitor)
		{
			// Unsubscribe (in case we already subscribed the hide behavior monitor)
			this.UnsubscribeFromIsHiddenChanged(hideBehaviorMonitor);

			if (hideBehaviorMonitor != null)
			{
				// Subscribe to the hide behavior monitor
				hideBehaviorMonitor.IsHiddenChanged += this.HideBehaviorMonitor_IsHiddenChanged;
			}
		}

		private void UnsubscribeFromIsHiddenChanged()
		{
			// Loop through the monitors and Unsubsribe
			this._HideBehaviorMonitors.ForEach(q => this.UnsubscribeFromIsHiddenChanged(q));
		}

		private void UnsubscribeFromIsHiddenChanged(IHideBehaviorMonitor hideBehaviorMonitor)
		{
			if (hideBehaviorMonitor != null)
			{
				// Unsubscribe from the hide behavior monitor
				hideBehaviorMonitor.IsHiddenChanged -= this.HideBehaviorMonitor_IsHiddenChanged;
			}
		}

		/// <summary>
		/// With no monitors, IfAnyTrueHide gives shown and IfAllTrueHide gives hidden, because All
		/// is true on an empty list.
		/// </summary>
		private void UpdateIsHidden()
		{
			// Check the Aggregate Hide Behavior
			switch(this._AggregateHideBehavior)
			{
				case AggregateHideBehavior.IfAnyTrueHide:
					this.IsHidden = this._HideBehaviorMonitors.Any(q => q.IsHidden); // Check whether ANY behaviors are hidden (BOOL ORing)
					break;
				case AggregateHideBehavior.IfAllTrueHide:
					this.IsHidden = this._HideBehaviorMonitors.All(q => q.IsHidden); // Check whether ALL behaviors are hidden (BOOL ANDing)
					break;
				// An unset or unknown aggregate behavior always shows.
				default:
					this.IsHidden = false;
					break;
			}
		}

		#endregion


		#region IDISPOSABLE SUPPORT
		// IDISPOSABLE

		~AggregateHideBehaviorMonitor()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The monitors are owned by this aggregate and are disposed with it, but only on explicit
		/// disposal.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check for disposal
			if (this._Disposed) { return; }

			if (disposing)
			{
				// Unsubscribe from is hidden monitor property changed
				this.UnsubscribeFromIsHiddenChanged();

				// Loop through the monitors and Dispose
				this._HideBehaviorMonitors.ForEach(q => q?.Dispose());
				this._HideBehaviorMonitors.Clear();
			}

			// Mark as disposed
			this._Disposed = true;
		}

		#endregion
	}
}
