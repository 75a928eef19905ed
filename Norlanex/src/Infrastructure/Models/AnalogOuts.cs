/*
 * Wraps the controller's named analog outputs as byte properties, with no cached values. Each
 * getter and setter looks the output up by its string key on every access, then reads Value or
 * calls SetValue. GetPressureOut and GetFlowOut map a Channel to the CH1 or CH2 output object.
 */
using Norlanex.Infrastructure.Enums;
using Belrador.SL2.Interfaces;
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.Models.Base;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class AnalogOuts : IAnalogOuts
  {
    private readonly IUnicardComponents _Controller;

    internal AnalogOuts(IUnicardComponents controller)
    {
      _Controller = controller;
    }

    #region Interface Properties

    /// <summary>
    /// The key must match the name the controller registered, because the lookup happens on each
    /// get and on each set.
    /// </summary>
    public byte CH1FlowOut
    {
      get
      {
        return _Controller.GetAnalogOut("CH1FlowOut").Value;
      }
      set
      {
        _Controller.GetAnalogOut("CH1FlowOut").SetValue(value);
      }
    }

    public byte CH1PressureOut
    {
      get
      {
        return _Controller.GetAnalogOut("CH1PressureOut").Value;
      }
      set
      {
        _Controller.GetAnalogOut("CH1PressureOut").SetValue(value);
      }
    }

    public byte CH2FlowOut
    {
      get
      {
        return _Controller.GetAnalogOut("CH2FlowOut").Value;
      }
      set
      {
        _Controller.GetAnalogOut("CH2FlowOut").SetValue(value);
      }
    }

    public byte CH2PressureOut
    {
      get
      {
        return _Controller.GetAnalogOut("CH2PressureOut").Value;
      }
      set
      {
        _Controller.GetAnalogOut("CH2PressureOut").SetValue(value);
      }
    }

    public byte IntakePumpFlowOut
    {
      get
      {
        return _Controller.GetAnalogOut("IntakePumpFlowOut").Value;
      }
      set
      {
        _Controller.GetAnalogOut("IntakePumpFlowOut").SetValue(value);
      }
    }

    #endregion Interface Properties

    #region Assembly Methods

    /// <summary>
    /// Returns the output object rather than its value, so a caller can keep it and read or write
    /// later without switching on the channel again.
    /// </summary>
    internal IComponentSetValue<byte> GetPressureOut(Channel channel)
    {

      switch (channel)
      {
        case Channel.One:
          return _Controller.GetAnalogOut("CH1PressureOut");
        case Channel.Two:
          return _Controller.GetAnalogOut("CH2PressureOut");
        // Any channel other than One or Two gets channel 1's output instead of an exception.
        default:
          return _Controller.GetAnalogOut("CH1PressureOut");
      }

    }

    internal IComponentSetValue<byte> GetFlowOut(Channel channel)
    {

      switch (channel)
      {
        case Channel.One:
          return _Controller.GetAnalogOut("CH1FlowOut");
        case Channel.Two:
          return _Controller.GetAnalogOut("CH2FlowOut");
        // Same fallback as the pressure lookup: unknown channels use channel 1's flow output.
        default:
          return _Controller.GetAnalogOut("CH1FlowOut");
      }
    }

    #endregion Assembly Methods
  }
}
