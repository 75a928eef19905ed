/*
 * Boolean board component that publishes SolenoidEvent on value changes; its only logic is marking
 * itself virtual when asked.
 */
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.MVVM.Utils.Reflection;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal sealed class Solenoid : UnicardComponent<SolenoidEvent, SolenoidEventArgs, bool>, IComponentSetValue<bool>
    {
        #region Constructors

        /// <summary>
        /// virtualComponent defaults to false and is handed to the base class's
        /// SetIsVirtualComponent after base construction.
        /// </summary>
        public Solenoid(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false) : base(eventAggregator, boardNumber, key, name)
        {
            SetIsVirtualComponent(virtualComponent);
        }

        #endregion
    }
}
