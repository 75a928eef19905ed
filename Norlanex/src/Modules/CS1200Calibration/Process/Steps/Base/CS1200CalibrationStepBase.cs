/*
 * Base class for the calibration steps. It passes the channel core and calibration parameters to
 * the generic step base. It also exposes the channel's pressure and inHg vacuum, both read from
 * channel position One.
 */
using Norlanex.Infrastructure;
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps.Base
{
  internal abstract class CS1200CalibrationStepBase : StepBase<CS1200CalibrationParameters>
  {
    internal CS1200CalibrationStepBase(CoreChannelBase core, CS1200CalibrationParameters parameters)
      : base(core, parameters)
    {
    }

    protected double Pressure
    {
      get
      {
        return ChannelPressure.GetPressure(Infrastructure.Enums.ChannelPosition.One);
      }
    }
    
    protected double InHgVacuum
    {
      get
      {
        return ChannelPressure.GetInHgVacuum(Infrastructure.Enums.ChannelPosition.One);
      }
    }
  }
}
