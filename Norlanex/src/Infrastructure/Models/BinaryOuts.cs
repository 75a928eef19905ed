/*
 * Exposes four controller on/off outputs as boolean properties that hold no state of their own.
 * Each get reads, and each set writes, the solenoid component found by its string key at that
 * moment.
 */
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.Interfaces;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class BinaryOuts : IBinaryOuts
  {
    private readonly IUnicardComponents _Controller;

    internal BinaryOuts(IUnicardComponents controller)
    {
      _Controller = controller;
    }

    #region Interface Properties

    public bool CH1ActiveOut
    {
      get
      {
        return _Controller.GetSolenoid("CH1ActiveOut").Value;
      }
      set
      {
        _Controller.GetSolenoid("CH1ActiveOut").SetValue(value);
      }
    }

    public bool CH2ActiveOut
    {
      get
      {
        return _Controller.GetSolenoid("CH2ActiveOut").Value;
      }
      set
      {
        _Controller.GetSolenoid("CH2ActiveOut").SetValue(value);
      }
    }

    /// <summary>
    /// Same read-through and write-through pattern as the other outputs, written in compact form.
    /// </summary>
    public bool IsIntakePumpOn
    {
      get { return _Controller.GetSolenoid("IsIntakePumpOn").Value; }
      set { _Controller.GetSolenoid("IsIntakePumpOn").SetValue(value); }
    }

    public bool IsPowerResetOn
    {
      get
      {
        return _Controller.GetSolenoid("IsPowerResetOn").Value;
      }
      set
      {
        _Controller.GetSolenoid("IsPowerResetOn").SetValue(value);
      }
    }

    #endregion Interface Properties
  }
}
