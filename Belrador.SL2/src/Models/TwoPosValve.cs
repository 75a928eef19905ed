/*
 * A two-position valve on a board, published as a bool through SolenoidEvent. It can be marked
 * virtual at construction and otherwise relies entirely on UnicardComponent.
 */
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
	[DebuggerStepThrough]
	internal sealed class TwoPosValve : UnicardComponent<SolenoidEvent, SolenoidEventArgs, bool>
	{
		#region Constructors

		public TwoPosValve(IEventAggregator eventAggregator, byte boardNumber, string key, string name, bool virtualComponent = false)
						: base(eventAggregator, boardNumber, key, name)
		{
			SetIsVirtualComponent(virtualComponent);
		}

		#endregion Constructors
	}
}
