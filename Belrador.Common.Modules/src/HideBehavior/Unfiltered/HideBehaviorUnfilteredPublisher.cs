/*
 * Publishes unfiltered hide-behavior values. SetValue stores the value and raises it through the
 * base class, with event args labelled by the id name.
 */
using System.Runtime.CompilerServices;

using Belrador.MVVM.Models.Base;
using Prism.Events;


namespace Belrador.Common.Modules.HideBehavior.Unfiltered
{
	public sealed class HideBehaviorUnfilteredPublisher<TValue> : GenericPubBindableBase<HideBehaviorUnfilteredEvent<TValue>, HideBehaviorUnfilteredEventArgs<TValue>, TValue>
	{
		private string _IdName;
		private TValue _Value;


		public HideBehaviorUnfilteredPublisher(IEventAggregator eventAggregator, string idName) : base(eventAggregator)
		{
			this._IdName = idName;
		}


		public TValue Value { get { return this._Value; } }


		public void SetValue(TValue value)
		{
			this._Value = value;

			// Raise the On Property Changed
			this.RaiseOnPropertyChanged(value);
		}


		/// <summary>
		/// The incoming property name and sender are dropped. The args carry only the value and the
		/// stored id name, which HideBehaviorUnfilteredSubscriber compares against, and the sender
		/// stays null.
		/// </summary>
		protected override HideBehaviorUnfilteredEventArgs<TValue> CreateEventArgs(TValue value, [CallerMemberName] string propertyName = null, object sender = null)
		{
			return new HideBehaviorUnfilteredEventArgs<TValue>(value, this._IdName);
		}
	}
}
