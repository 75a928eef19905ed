/*
 * A boolean board component that publishes through MPOSBitEvent and takes all of its behaviour
 * from UnicardComponent. DebuggerStepThrough keeps the debugger from stepping into it.
 */
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
	[DebuggerStepThrough]
	internal class MPOSBit : UnicardComponent<MPOSBitEvent, MPOSBitEventArgs, bool>
	{
		#region Constructors

		public MPOSBit(IEventAggregator eventAggregator, byte boardNumber, string key, string name)
						: base(eventAggregator, boardNumber, key, name)
		{
		}

		#endregion Constructors
	}
}
