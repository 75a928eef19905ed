/*
 * Shared base for leak check steps; it binds the generic step base to leak check parameters and
 * gives subclasses the pressure for the current item's position.
 */
namespace Norlanex.Modules.LeakCheck.Process.Steps.Base
{
	using Belrador.IMS.Enums;
	using Belrador.IMS.Valves;
	using Norlanex.Infrastructure.Enums;
	using Norlanex.Infrastructure.Events;
	using Norlanex.Infrastructure.Extensions;
	using Norlanex.Infrastructure.Process.Steps.Base;
	using Norlanex.Models.Core.Base;
	using Norlanex.Modules.Configuration.Models;
	using Norlanex.Modules.LeakCheck.Models;
	using Norlanex.Modules.LeakCheck.Process.Parameters;

	using Prism.Events;

	/// <summary>
	/// Represents a the logic of Step for the LeakCheck process
	/// </summary>
	internal abstract class LeakCheckStepBase : StepBase<LeakCheckParameters>
	{
		#region Constructors

		internal LeakCheckStepBase(CoreChannelBase core, LeakCheckParameters parameters)
			: base(core, parameters)
		{
		}

		#endregion Constructors

		#region Properties
		/// <summary>
		/// Evaluated on each access, so each read returns the current pressure for the position of
		/// Parameters.LeakCheckItem.
		/// </summary>
		protected double Pressure => ChannelPressure.GetPressure(Parameters.LeakCheckItem.Position);

		#endregion Properties

		#region Methods

		#endregion Methods
	}
}
