/*
 * Publishes filtered hide-behavior values. SetValue stores the value and raises it through the
 * base class, and the event args carry the filter and id name fixed at construction.
 */
using System.Runtime.CompilerServices;

using Belrador.MVVM.Models.Base;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Filtered
{
	public sealed class HideBehaviorFilteredPublisher<TValue, TFilter> : GenericPubBindableBase<HideBehaviorFilteredEvent<TValue, TFilter>, HideBehaviorFilteredEventArgs<TValue, TFilter>, TValue, TFilter>
	{
		private TFilter _Filter;
		private string _IdName;
		private TValue _Value;


		public HideBehaviorFilteredPublisher(IEventAggregator eventAggregator, string idName, TFilter filter) : base(eventAggregator)
		{
			this._IdName = idName;
			this._Filter = filter;
		}


		public TValue Value { get { return this._Value; } }


		public void SetValue(TValue value)
		{
			this._Value = value;

			// Raise the On Property Changed
			this.RaiseOnPropertyChanged(value);
		}


		/// <summary>
		/// The filter and property name passed in are ignored. The stored ones are used instead, so
		/// PropertyName in the args is the id name that subscribers compare against.
		/// </summary>
		protected override HideBehaviorFilteredEventArgs<TValue, TFilter> CreateEventArgs(TValue value, TFilter filter, [CallerMemberName] string propertyName = null, object sender = null)
		{
			return new HideBehaviorFilteredEventArgs<TValue, TFilter>(value, this._Filter, this._IdName, sender);
		}
	}
}
