/*
 * A view-model base that turns the public properties of one or more interfaces into bindable
 * items, kept in a dictionary keyed by property name and updated from a Prism event. Incoming
 * event arguments are matched by PropertyName and can be filtered by board number. Each item's
 * change is raised again as PropertyChanged on the view model under the same name. Derived classes
 * read items by calling GetComponent from a property getter, whose name becomes the key. Disposing
 * unhooks the items, clears the dictionary and drops the subscription.
 */
using Belrador.Common.Functions;
using Belrador.MVVM.Events;
using Belrador.MVVM.Utils.Reflection;
using Belrador.MVVM.ViewModels.Base;
using Belrador.SL2.Models;
using Belrador.SLX.Events.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Belrador.SL2.ViewModels.Base
{
	public abstract class ComponentsViewModelBase<TEvent, TEventArgs, TValue> : BelradorViewModelBase, IDisposable
		where TEvent : PubSubEvent<TEventArgs>, new()
		where TEventArgs : Belrador.MVVM.Events.PropertyChangedEventArgs, IGenericChangedEventArgs<TValue>, IComponentEventArgs<TValue>, new()
	{
		#region Fields

		private readonly byte _BoardNumber;
		private readonly Dictionary<string, BindableItem<TValue>> _Dictionary = new Dictionary<string, BindableItem<TValue>>();
		private readonly bool _FilterByBoardNumber;
		private readonly List<Type> _InterfaceTypes = new List<Type>();
		private bool _Disposed;

		private SubscriptionToken _SubscriptionToken;

		#endregion Fields

		#region Constructors

		public ComponentsViewModelBase()
			: base()
		{
		}

		public ComponentsViewModelBase(IEventAggregator eventAggregator, Type interfaceType, bool filterByBoardNumber = false, byte boardNumber = 0)
			: this(eventAggregator, new List<Type>() { interfaceType }, filterByBoardNumber, boardNumber)
		{
		}

		public ComponentsViewModelBase(IEventAggregator eventAggregator, IEnumerable<Type> interfaceTypes, bool filterByBoardNumber = false, byte boardNumber = 0)
			: base(eventAggregator)
		{
			// At design time no subscription or dictionary is built, and GetComponent hands out
			// fresh placeholder items instead.
			if (IsDesignTime)
			{
				return;
			}

			if (interfaceTypes == null || !interfaceTypes.Any())
			{
				throw new ArgumentException("interfaceTypes cannot be null or empty");
			}

			foreach (Type type in interfaceTypes)
			{
				Information.IsTypeInterface(type);
			}
			_InterfaceTypes.AddRange(interfaceTypes);
			_FilterByBoardNumber = filterByBoardNumber;
			_BoardNumber = boardNumber;
			SubscribeToEvents();
		}

		#endregion Constructors

		#region Methods

		protected bool ContainsKey(string key)
		{
			return _Dictionary.Keys.Contains(key);
		}

		protected BindableItem<TValue> GetComponent([CallerMemberName] string name = "")
		{
			string fullName = name;

			if (IsDesignTime)
			{
				return new BindableItem<TValue>(fullName);
			}

			// Throws KeyNotFoundException when the name is not a property of any listed interface,
			// for example a getter whose name appears on none of them.
			return _Dictionary[fullName];
		}

		protected bool MatchesFilter<TOfEventArgs>(TOfEventArgs obj) where TOfEventArgs : Belrador.MVVM.Events.PropertyChangedEventArgs, IGenericChangedEventArgs<TValue>, IComponentEventArgs<TValue>, new()
		{
			// With filtering off, every argument matches; with it on, only arguments from the
			// configured board match.
			if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
			{
				return false;
			}
			return true;
		}

		protected void SetPropertyValue(string key, TValue value)
		{
				_Dictionary[key].Value = value;
		}

		private void GenerateDictionary()
		{
			foreach (Type interfaceType in _InterfaceTypes)
			{
				foreach (System.Reflection.PropertyInfo property in ReflectionHelper.GetPublicProperties(interfaceType))
				{
					BindableItem<TValue> item = new BindableItem<TValue>(property.Name);
					item.PropertyChanged += T_PropertyChanged;
					// If two interfaces declare the same property name, Add throws
					// ArgumentException while the dictionary is being built.
					_Dictionary.Add(property.Name, item);
				}
			}
		}

		private void OnChangeCallBack(TEventArgs obj)
		{
			if (_FilterByBoardNumber && _BoardNumber != obj.BoardNumber)
			{
				return;
			}

			// Arguments for property names outside the listed interfaces are ignored.
			if (_Dictionary.Keys.Contains(obj.PropertyName))
			{
				_Dictionary[obj.PropertyName].Value = obj.Value;
			}
		}

		private void SubscribeToEvents()
		{
			if (EventAggregator != null)
			{
				// Without an event aggregator the items are still built, but no event ever updates
				// them.
				_SubscriptionToken = EventAggregator.GetEvent<TEvent>().Subscribe(OnChangeCallBack);
			}

			GenerateDictionary();
		}

		private void T_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Forwarding the item's name lets bindings to the view-model property of the same name
			// refresh.
			RaisePropertyChanged(e.PropertyName);
		}

		private void UnsubscribeFromEvents()
		{
			foreach (KeyValuePair<string, BindableItem<TValue>> x in _Dictionary)
			{
				x.Value.PropertyChanged -= T_PropertyChanged;
			}
			_Dictionary.Clear();
			if (EventAggregator != null && _SubscriptionToken != null)
			{
				EventAggregator.GetEvent<TEvent>().Unsubscribe(_SubscriptionToken);
			}
		}

		#endregion Methods

		#region IDisposable

		~ComponentsViewModelBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing)
				{
					UnsubscribeFromEvents();
				}
			}
			// The flag is set on the finalizer path too, where the managed unhooking is skipped.
			_Disposed = true;
		}

		#endregion IDisposable
	}
}
