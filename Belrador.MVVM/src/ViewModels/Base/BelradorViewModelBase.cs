using System.ComponentModel;
using Belrador.MVVM.Models.Base;
using Prism.Events;

namespace Belrador.MVVM.ViewModels.Base
{
    /// <summary>
    /// View model base holding an optional event aggregator and the design-time flag.
    /// </summary>
    public abstract class BelradorViewModelBase : EventAggregatorBindableBase
    {
        public BelradorViewModelBase()
            : this(null)
        {
        }

        public BelradorViewModelBase(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            // Checked once, as in SubViewModelBase.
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
