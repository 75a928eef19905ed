namespace Norlanex.Modules.LeakCheck.Process.Steps
{
	using Norlanex.Models.Core.Base;
	using Norlanex.Modules.LeakCheck.Process.Parameters;
	using Norlanex.Modules.LeakCheck.Process.Steps.Base;

	/// <summary>
	/// Requests that the User open the Canister at the end of the Leak Check
	/// </summary>
	internal sealed class WaitForUserToOpenCanisterValve : LeakCheckStepBase
	{
		#region Constructors

		internal WaitForUserToOpenCanisterValve(CoreChannelBase core, LeakCheckParameters parameters)
			: base(core, parameters)
		{
			IsTimeOutEnabled = true;
			// The operator gets up to 60 minutes to open the valve before the step's time-out
			// applies.
			TimeOutMinutes = 60;
		}

		#endregion Constructors

		#region Methods

		protected override bool Finish()
		{
			// Hide skip before stopping the timer, so the button is gone whichever way this step
			// ends.
			SetIsSkipVisible(false);

			// Stop timer
			StopTimer();

			return true;
		}

		protected override bool Start()
		{
			// Init current step
			DisplayMessage();
			SetIsSkipVisible(true);

			return true;
		}

		#region Helper Methods

		private void DisplayMessage()
		{
			SetStatus("Leak Check Completed - Open Canister Valve, then press Continue to proceed");
		}

		#endregion Helper Methods

		#region Ticks

		/// <summary>
		/// Nothing is polled here. The step waits for the operator or the time-out.
		/// </summary>
		protected override void Tick()
		{
			// Wait for User input to continue
		}

		#endregion Ticks

		#endregion Methods
	}
}
