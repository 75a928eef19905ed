/*
 * Base view models that pass the Prism event aggregator to their base classes. Both check once, at
 * construction, whether they are running inside the WPF designer. The generic variant is tied to
 * one PubSubEvent type and its argument type.
 */
using System.ComponentModel;
using Prism.Events;
using Belrador.MVVM.Models.Base;
using System;

namespace Belrador.MVVM.ViewModels.Base
{
    public abstract class SubViewModelBase : SubBindableBase
    {
        public SubViewModelBase(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // A new, unattached DependencyObject serves only as the element to query. IsDesignTime
            // is get-only, so this constructor is the only place it can become true.
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                IsDesignTime = true;
            }
        }


        /// <summary>
        /// default value will always be false
        /// </summary>
        public bool IsDesignTime { get; }
    }

    /// <summary>
    /// The SubViewModelBase.
    /// </summary>
    /// <typeparam name="TEvent">Event Type.</typeparam>
    /// <typeparam name="TEventArgs">Event Argument Type.</typeparam>
    public abstract class SubViewModelBase<TEvent, TEventArgs> : SubBindableBase<TEvent, TEventArgs>
        where TEvent : PubSubEvent<TEventArgs>, new()
        where TEventArgs : EventArgs, new()
    {
        /// <summary>
        /// Chains to the three-argument constructor, passing ThreadOption.BackgroundThread to the
        /// base whenever the caller gives no thread option.
        /// </summary>
        public SubViewModelBase(IEventAggregator eventAggregator, bool isAutoSubscribe = true)
            : this(eventAggregator, ThreadOption.BackgroundThread, isAutoSubscribe)
        {
        }

        public SubViewModelBase(IEventAggregator eventAggregator, ThreadOption threadOption, bool isAutoSubscribe = true)
            : base(eventAggregator, threadOption, isAutoSubscribe)
        {
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                IsDesignTime = true;
            }
        }

        /// <summary>
        /// default value will always be false
        /// </summary>
        public bool IsDesignTime { get; }
    }
}
