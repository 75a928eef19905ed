/*
 * Declares a Prism pub/sub event for temperature zones, whose arguments carry a double value
 * together with a board number, a property name and an optional sender.
 */
using Belrador.MVVM.Events;
using Belrador.SLX.Events.Base;
using Prism.Events;
using System.Runtime.CompilerServices;

namespace Belrador.SL2.Events
{
	public class TemperatureZoneEvent : PubSubEvent<TemperatureZoneEventArgs>
	{
	}

	public class TemperatureZoneEventArgs : ComponentEventArgs<double>
	{
		#region Constructors

		public TemperatureZoneEventArgs() : base()
		{
		}

		/// <summary>
		/// When no propertyName is passed, CallerMemberName fills it with the name of the calling
		/// member.
		/// </summary>
		public TemperatureZoneEventArgs(double value, byte boardNumber, [CallerMemberName] string propertyName = null, object sender = null) : base(value, boardNumber, propertyName, sender)
		{
		}

		#endregion Constructors
	}
}
