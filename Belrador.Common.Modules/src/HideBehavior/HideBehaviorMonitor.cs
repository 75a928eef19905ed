using System;
using System.Linq;
using Belrador.MVVM.Models.Base;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior
{
	/// <summary>
	/// Tracks one published identifier value and turns it into a hidden flag, raising
	/// IsHiddenChanged only when the flag actually flips.
	/// </summary>
	internal sealed class HideBehaviorMonitor<TValue> : EventAggregatorBindableBase , IHideBehaviorMonitor
	{
		private IHideBehaviorSubscriber<TValue> _HideSubscriber;
		private bool _IsHidden;
		private IHideBehaviorParameters<TValue> _Parameters;
		private bool _Disposed;


		#region CONSTRUCTORS

		/// <summary>
		/// This constructor creates no subscriber; the monitor stays inert until an event
		/// aggregator is set through the interface.
		/// </summary>
		internal HideBehaviorMonitor(IHideBehaviorParameters<TValue> parameters)
		{
			// Set the parameters
			this._Parameters = parameters;


			// Set the name
			this.Name = parameters.IdName + "Monitor";


			// If we are in show if equal behavior, we need to initialize the IsHidden to true, so it eventually shows
			if (this._Parameters.IdMatchBehavior == IdMatchBehavior.ShowIfEqual)
			{
				// Initialize the IsHidden to True
				this.IsHidden = true;
			}
		}

		/// <summary>
		/// Setting the aggregator before creating the subscriber matters, because the subscriber is
		/// built from this.EventAggregator.
		/// </summary>
		internal HideBehaviorMonitor(IEventAggregator eventAggregator, IHideBehaviorParameters<TValue> parameters) : this(parameters)
		{
			// Set the Event Aggregator
			this.SetEventAggregator(eventAggregator);

			// Initialize the hide subscriber
			this.InitializeHideSubscriber();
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

		// Interface inheritance
		void IHideBehaviorMonitor.SetEventAggregator(IEventAggregator eventAggregator)
		{
			// Set the Event Aggregator
			this.SetEventAggregator(eventAggregator);

			// Initialize the hide subscriber
			this.InitializeHideSubscriber();
		}

		/// <summary>
		/// Hide-if-equal rule: hidden exactly when the current value is one of the ids, for example
		/// ids {2,5} and value 5 gives hidden.
		/// </summary>
		private void CheckHideIdBehavior()
		{
			// Check the Ids
			if (this._Parameters.Ids.Contains(this._HideSubscriber.Value))
			{
				// Hide the STEP number
				this.IsHidden = true;
			}
			else
			{
				this.IsHidden = false;
			}
		}

		/// <summary>
		/// Show-if-equal rule, the inverse: ids {2,5} and value 3 gives hidden, value 2 gives
		/// shown.
		/// </summary>
		private void CheckShowIdBehavior()
		{
			// Check the Ids
			if (this._Parameters.Ids.Contains(this._HideSubscriber.Value))
			{
				// Show the STEP number
				this.IsHidden = false;
			}
			else
			{
				// Hide the STEP number
				this.IsHidden = true;
			}
		}

		/// <summary>
		/// Any property change on the subscriber re-evaluates the flag; the setter suppresses
		/// repeats, so no event is raised unless the result changes.
		/// </summary>
		private void HideSubscriber_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Update the show state
			this.UpdateIsHidden();
		}

		/// <summary>
		/// Calling this twice would replace the subscriber without unsubscribing or disposing the
		/// previous one.
		/// </summary>
		private void InitializeHideSubscriber()
		{
			// Create the subscriber
			this._HideSubscriber = this._Parameters.CreateSubscriber(this.EventAggregator);

			// Subscribe to hide subscriber property changed
			this.SubscribeToHideSubscriberPropertyChanged();
		}

		private void RaiseIsHiddenChanged(bool value)
		{
			// Raise the IsHidden changed event
			this.IsHiddenChanged?.Invoke(this, value);
		}

		private void SubscribeToHideSubscriberPropertyChanged()
		{
			if (this._HideSubscriber != null)
			{
				this._HideSubscriber.PropertyChanged += this.HideSubscriber_PropertyChanged;
			}
		}

		private void UnsubscribeFromHideSubscriberPropertyChanged()
		{
			if (this._HideSubscriber != null)
			{
				this._HideSubscriber.PropertyChanged -= this.HideSubscriber_PropertyChanged;
			}
		}

		/// <summary>
		/// Any match behavior other than ShowIfEqual, including unknown values, falls back to
		/// hide-if-equal.
		/// </summary>
		private void UpdateIsHidden()
		{
			// Switch based on the hide behavior
			switch (this._Parameters.IdMatchBehavior)
			{
				// Check for the show behavior
				case IdMatchBehavior.ShowIfEqual:
					this.CheckShowIdBehavior();
					break;
				case IdMatchBehavior.HideIfEqual:
				default:
					this.CheckHideIdBehavior();
					break;
			}
		}

		#endregion


		#region IDISPOSABLE SUPPORT
		// IDISPOSABLE

		~HideBehaviorMonitor()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The subscriber is only touched when disposing explicitly; from the finalizer just the
		/// references are dropped.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check for disposal
			if (this._Disposed) { return; }

			if (disposing)
			{
				// Unsubscribe from the hide subscriber
				this.UnsubscribeFromHideSubscriberPropertyChanged();

				// Dispose the hide subscriber
				this._HideSubscriber?.Dispose();
			}

			// Dereference event aggregator
			this.SetEventAggregator(null);

			// Dereference the parameters
			this._Parameters = null;

			// Mark as disposed
			this._Disposed = true;
		}

		#endregion
	}
}
