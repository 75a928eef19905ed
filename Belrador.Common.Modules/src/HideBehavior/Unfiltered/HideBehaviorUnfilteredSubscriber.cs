using Belrador.MVVM.ViewModels.Base;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Unfiltered
{
	/// <summary>
	/// Keeps the latest value published under its identifier name.
	/// </summary>
	public sealed class HideBehaviorUnfilteredSubscriber<TValue> : SubViewModelBase<HideBehaviorUnfilteredEvent<TValue>, HideBehaviorUnfilteredEventArgs<TValue>>, IHideBehaviorSubscriber<TValue>
	{
		private string _IdName;
		private TValue _Value;
		/// <summary>
		/// Makes the first value count as a change even when it equals default(TValue), so a
		/// monitor is evaluated at least once.
		/// </summary>
		private bool _IsFirstSet = true;


		public HideBehaviorUnfilteredSubscriber(IEventAggregator eventAggregator, string idName) : base(eventAggregator, true)
		{
			this._IdName = idName;
		}


		public TValue Value
		{
			get { return this._Value; }
			private set
			{
				// Check for value change, or first set
				if (!(this.SetProperty(ref this._Value, value, nameof(this.Value))) && (this._IsFirstSet))
				{
					// Set the First Set to false
					this._IsFirstSet = false;

					// Notify that the event has changed
					this.RaisePropertyChanged(nameof(this.Value));
				}
			}
		}


		/// <summary>
		/// Events published under other identifier names are ignored.
		/// </summary>
		protected override void OnChangeCallBack(HideBehaviorUnfilteredEventArgs<TValue> e)
		{
			if (this._IdName != e.PropertyName) { return; }

			// Set the value
			this.Value = e.Value;
		}
	}
}
