/*
 * Base for the instrument-wide core timer. It registers a status publisher under "Core", passes
 * 500 to TimerBase, and builds one CoreChannel per channel through CoreChannelFactory. The battery
 * and link-active messages are both reached through channel one. Disposal releases both channels
 * once and then drops the references.
 */
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.Timers;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Models;
using Prism.Events;

namespace Norlanex.Models.Core.Base
{
    internal abstract class CoreBase : TimerBase
    {
        private bool _Disposed;

        internal CoreBase(BootUpParameters parameters) : base(new ProcessStatusPublisher(parameters.EventAggregator,
            "Core",
            "Core"), 500)
        {
            EventAggregator = parameters.EventAggregator;
            CoreCH1 = CoreChannelFactory.Create(parameters, Channel.One);
            CoreCH2 = CoreChannelFactory.Create(parameters, Channel.Two);
        }

        /// <summary>
        /// Battery is read through channel one on each access, so it is unavailable once Dispose
        /// has cleared CoreCH1.
        /// </summary>
        internal Battery Battery => CoreCH1.Battery;
        internal CoreChannel CoreCH1 { get; private set; }
        internal CoreChannel CoreCH2 { get; private set; }

        protected IEventAggregator EventAggregator { get; private set; }

        protected virtual void SendLinkActive()
        {
            CoreCH1.SendLinkActive();
        }

        /// <summary>
        /// The _Disposed flag makes repeated calls release the channels only once, while
        /// base.Dispose still runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    CoreCH1?.Dispose();
                    CoreCH2?.Dispose();
                }


                CoreCH1 = null;
                CoreCH2 = null;
                EventAggregator = null;

                _Disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
