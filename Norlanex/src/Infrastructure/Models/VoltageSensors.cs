/*
 * Exposes three calibrated voltage sensors from the controller, each fetched by its string key on
 * every property access. GetRotaryValveVoltage maps a Channel to the Value of the CH1 or CH2
 * rotary valve sensor.
 */
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Enums;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Interfaces;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class VoltageSensors : IVoltageSensors
  {
    private readonly IUnicardComponents _Controller;

    internal VoltageSensors(IUnicardComponents controller)
    {
      _Controller = controller;
    }

    #region Interface Properties

    public ICalibration<double> CH1RotaryValve
    {
      get
      {
        return _Controller.GetVoltageSensor("CH1RotaryValve");
      }
    }

    public ICalibration<double> CH2RotaryValve
    {
      get
      {
        return _Controller.GetVoltageSensor("CH2RotaryValve");
      }
    }

    public ICalibration<double> IntakePumpFlow
    {
      get
      {
        return _Controller.GetVoltageSensor("IntakePumpFlow");
      }
    }

    #endregion Interface Properties

    #region Assembly Methods

    /// <summary>
    /// Reads the current Value through the property, so each call repeats the controller lookup.
    /// </summary>
    internal double GetRotaryValveVoltage(Channel channel)
    {
      switch (channel)
      {
        case Channel.One:
          return CH1RotaryValve.Value;
        case Channel.Two:
          return CH2RotaryValve.Value;
        // Any channel other than One or Two returns channel 1's reading.
        default:
          return CH1RotaryValve.Value;
      }
    }

    #endregion Assembly Methods
  }
}
