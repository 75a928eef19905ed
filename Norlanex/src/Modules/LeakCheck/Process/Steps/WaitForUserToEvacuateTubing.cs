/*
 * A leak check step that shows evacuation instructions, shows the skip control, and then does
 * nothing on each tick until the user continues or the timeout enabled in the constructor elapses.
 */
namespace Norlanex.Modules.LeakCheck.Process.Steps
{
	using Norlanex.Models.Core.Base;
	using Norlanex.Modules.LeakCheck.Process.Parameters;
	using Norlanex.Modules.LeakCheck.Process.Steps.Base;

	/// <summary>
	/// Requests User to Evacuate the Tubing before proceeding
	/// </summary>
	internal sealed class WaitForUserToEvacuateTubing : LeakCheckStepBase
	{
		#region Constructors

		internal WaitForUserToEvacuateTubing(CoreChannelBase core, LeakCheckParameters parameters)
			: base(core, parameters)
		{
			IsTimeOutEnabled = true;
			TimeOutMinutes = 60;
		}

		#endregion Constructors

		#region Methods

		protected override bool Finish()
		{
			// Hides the skip control again so it does not stay visible into the next step.
			SetIsSkipVisible(false);

			return true;
		}

		protected override bool Start()
		{
			// Init current step
			DisplayMessage();
			SetIsSkipVisible(true);

			return true;
		}

		#region Ticks

		protected override void Tick()
		{
			// Wait for User input to continue
		}

		#endregion Ticks

		#region Helper Methods

		private void DisplayMessage()
		{
			SetStatus("Open canister valve briefly to evacuate tubing, then close canister valve");
			// Detail is written on the leak check item itself, separate from the step status text
			// set above.
			Parameters.LeakCheckItem.Detail = "Press continue when ready";
		}

		#endregion Helper Methods

		#endregion Methods
	}
}
