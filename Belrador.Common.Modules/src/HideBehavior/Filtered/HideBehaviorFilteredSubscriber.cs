/*
 * Receives filtered hide-behavior events and keeps the latest value whose id name and filter both
 * match its own. A change to Value raises PropertyChanged, which the monitor uses to recompute its
 * hidden state.
 */
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Filtered
{
	public sealed class HideBehaviorFilteredSubscriber<TValue, TFilter> : SubViewModelBase<HideBehaviorFilteredEvent<TValue, TFilter>, HideBehaviorFilteredEventArgs<TValue, TFilter>> , IHideBehaviorSubscriber<TValue>
	{
		private TFilter _Filter;
		private string _IdName;
		private TValue _Value;


		public HideBehaviorFilteredSubscriber(IEventAggregator eventAggregator, string idName, TFilter filter) : base(eventAggregator, true)
		{
			this._IdName = idName;
			this._Filter = filter;
		}


		public TValue Value
		{
			get { return this._Value; }
			private set { this.SetProperty(ref this._Value, value, nameof(this.Value)); }
		}


		protected override void OnChangeCallBack(HideBehaviorFilteredEventArgs<TValue, TFilter> e)
		{
			// Value changes only when both the id name and the filter match. SetProperty then
			// raises PropertyChanged only if the new value differs from the old one.
			if (e.PropertyName != this._IdName) { return; }

			if (e.Filter.Equals(this._Filter))
			{
				// Set the value
				this.Value = e.Value;
			}
		}
	}
}
