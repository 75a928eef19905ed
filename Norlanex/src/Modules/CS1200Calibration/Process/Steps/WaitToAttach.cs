/*
 * Prompts the operator to connect calibration tubing and states which ballast is required. It sets
 * the pressure reading position to One and shows Skip. Tick does no work, Skip always accepts, and
 * Finish hides Skip again.
 */
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Models.Core.Base;
using BelradorFP.Utils;
using System;
using Norlanex.Infrastructure.Enums;
using BelradorFP.Extensions;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
  internal sealed class WaitToAttach : Base.CS1200CalibrationStepBase
  {
    private string _CalibrateChannelStatusMessage;
    private string _CalibrateChannelErrorMessage;
    public WaitToAttach(Norlanex.Models.Core.Base.CoreChannelBase core, CS1200CalibrationParameters parameters)
            : base(core, parameters)
    {
    }

    protected override bool Finish()
    {
      SetIsSkipVisible(false);
      return true;
    }

    protected override bool Skip()
    {
      return true;
    }

    protected override bool Start()
    {
      SetChannelCalibrationMessage();

      SetStepStatus(_CalibrateChannelStatusMessage);
      // The ballast requirement goes through the step error field, so it is shown alongside the
      // tubing instruction rather than replacing it.
      SetStepError(_CalibrateChannelErrorMessage);

      SetIsSkipVisible(true);

      // Position One matches the position the base class reads Pressure and InHgVacuum from.
      ChannelPressure.SetCurrentPosition(ChannelPosition.One);

      return true;
    }

    private void SetChannelCalibrationMessage()
    {
      // Appends " Ballast" unless the display name already contains that word. For example, a name
      // "Standard" becomes "Standard Ballast".
      string ballastName = Parameters.RequiredBallast.GetDisplayName();
      if (!ballastName.Contains("Ballast"))
      {
        ballastName += " Ballast";
      }

      _CalibrateChannelErrorMessage = string.Format("{0} is required for this flow rate, press continue when ready", ballastName);

      // Only channels One and Two set a status message. For any other channel the field keeps its
      // earlier value, null on first use.
      switch (Parameters.Channel)
      {
        case Infrastructure.Enums.Channel.One:
          {
            _CalibrateChannelStatusMessage = string.Format("Connect calibration tubing from CAL 1 to CH1 Position 1");
          }
          break;
        case Infrastructure.Enums.Channel.Two:
          {
            _CalibrateChannelStatusMessage = string.Format("Connect calibration tubing from CAL 2 to CH2");
          }
          break;
      }
    }

    protected override void Tick()
    {
    }
  }
}
