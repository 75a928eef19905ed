using Belrador.MVVM.Models.Base;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Interfaces;
using Belrador.Logging;
using Prism.Events;
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace Norlanex.Infrastructure.Models
{
  /// <summary>
  /// Tracks the host's battery charge and mains status, times how long it has run on battery, and
  /// republishes each changed property through the event aggregator.
  /// </summary>
  internal sealed class Battery : GenericPubBindableBase<BatteryEvent, BatteryEventArgs, object>, IBattery
  {
    private byte _BatteryLifePercent;
    private bool _IsOnBatteryPower;
    private bool _IsWorking = false;
    private readonly BelradorStopwatch _OnBatteryPowerTimer = new BelradorStopwatch();
    private string _LastOnBatteryPowerElapsed;
    private string _OnBatteryPowerElapsed;
    private string _PowerStatus;
    private bool _PreviousIsOnBatteryPower;
    private bool _HasBattery;

    internal Battery(IEventAggregator eventAggregator) : base(eventAggregator)
    {
      Initialize();
    }

    /// <summary>
    /// Gets the battery life percent of the battery.
    /// </summary>
    public byte BatteryLifePercent
    {
      get
      {
        return _BatteryLifePercent;
      }
      private set
      {
        if (SetProperty(ref _BatteryLifePercent, value))
        {
          RaiseOnPropertyChanged(value);
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is on battery power.
    /// </summary>
    public bool IsOnBatteryPower
    {
      get
      {
        return _IsOnBatteryPower;
      }
      private set
      {
        if (SetProperty(ref _IsOnBatteryPower, value))
        {
          RaiseOnPropertyChanged(value);
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the computer has a battery.
    /// </summary>
    public bool HasBattery
    {
      get
      {
        return _HasBattery;
      }
      private set
      {
        if (SetProperty(ref _HasBattery, value))
        {
          RaiseOnPropertyChanged(value);
        }
      }
    }

    /// <summary>
    /// Gets the elapsed time of how long the computer has been on battery power.
    /// </summary>
    public string OnBatteryPowerElapsed
    {
      get
      {
        return _OnBatteryPowerElapsed;
      }
      private set
      {
        if (SetProperty(ref _OnBatteryPowerElapsed, value))
        {
          RaiseOnPropertyChanged(value);
        }
      }
    }

    /// <summary>
    /// Gets a string representation of the power status.
    /// </summary>
    public string PowerStatus
    {
      get
      {
        return _PowerStatus;
      }
      private set
      {
        if (SetProperty(ref _PowerStatus, value))
        {
          RaiseOnPropertyChanged(value);
        }
      }
    }

    /// <summary>
    ///  Updates if the laptop is on battery power and the battery life percent
    /// </summary>
    internal void UpdateBatteryStatus()
    {
      //Guards against too frequent reads from system resource shutting down battery.
      if (_IsWorking) return;
      // The flag is cleared after the catch, so an exception inside the update still lets the next
      // call run.
      _IsWorking = true;
      try
      {
        // Order matters: the timer must see the new IsOnBatteryPower, and the elapsed text must be
        // captured before the power status reads it as the total time on battery.
        UpdateBatteryLifePercent();
        UpdateIsOnBatteryPower();
        StartOrStopOnBatteryPowerTimer();
        UpdateOnBatteryPowerElapsed();
        UpdatePowerStatus();
        UpdateHasBattery();
      }
      catch (Exception ex)
      {
        DebugLog.WriteToLog(Paths.Current.Logs, ex);
      }
      _IsWorking = false;
    }

    /// <summary>
    /// Publishes every property again, even unchanged ones, so late subscribers can get current
    /// values.
    /// </summary>
    internal void Refresh()
    {
      RePublishViaReflection();
    }

    private void RePublishViaReflection()
    {
      try
      {
        // Only public instance properties are returned, so the private fields are never published.
        var properties = this.GetType().GetProperties();

        if (properties == null || properties.Length == 0) return;

        var propertiesList = properties.ToList();

        propertiesList.ForEach(prop =>
        {
          var propValue = prop.GetValue(this);

          RaiseOnPropertyChanged(propValue, prop.Name);
        });
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
        Trace.WriteLine(ex.StackTrace);
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance has battery.
    /// </summary>
    private bool GetHasBattery()
    {
      //Updates whether the pc has a battery
      if (SystemInformation.PowerStatus.BatteryChargeStatus ==
        BatteryChargeStatus.NoSystemBattery)
      {
        return false;
      }

      return true;
    }
    /// <summary>
    /// Gets if powerline status is offline
    /// </summary>
    private bool GetIsOnBatteryPower()
    {
      //Updates whether the PC is on battery power
      if (SystemInformation.PowerStatus.PowerLineStatus ==
        PowerLineStatus.Online)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Initialize()
    {
      // Starts at 100 so a first read that fails still leaves a full-charge value instead of zero.
      BatteryLifePercent = 100;
    }

    /// <summary>
    /// starts or stops the timer if needed depending on power status
    /// </summary>
    private void StartOrStopOnBatteryPowerTimer()
    {
      //Sets a timer to measure how long the PC has been on battery power
      if (IsOnBatteryPower && _OnBatteryPowerTimer.IsRunning) return;

      // Returning here when the state already matches the timer keeps a running timer from
      // restarting on every poll.
      if (!IsOnBatteryPower && !_OnBatteryPowerTimer.IsRunning) return;

      if (IsOnBatteryPower && !_OnBatteryPowerTimer.IsRunning)
      {
        // Restart clears any earlier count so each battery period is timed from zero.
        _OnBatteryPowerTimer.Restart();
      }
      else if (!IsOnBatteryPower && _OnBatteryPowerTimer.IsRunning)
      {
        _OnBatteryPowerTimer.Reset();
      }
    }

    private void UpdateBatteryLifePercent()
    {
      try
      {
        // BatteryLifePercent is a fraction from 0 to 1, so 0.874 becomes 87. An unknown reading
        // can be out of byte range, and the resulting exception is logged here without aborting
        // the other updates.
        var batteryLifePercent = Convert.ToByte(Math.Round((SystemInformation.PowerStatus.BatteryLifePercent * 100)));

        BatteryLifePercent = batteryLifePercent;
      }
      catch (Exception ex)
      {
        DebugLog.WriteToLog(Paths.Current.Logs, ex);
      }

    }

    private void UpdateHasBattery()
    {
      HasBattery = GetHasBattery();
    }

    private void UpdateIsOnBatteryPower()
    {
      _PreviousIsOnBatteryPower = IsOnBatteryPower;
      IsOnBatteryPower = GetIsOnBatteryPower();
    }

    /// <summary>
    /// elapsed times the timer running if the pc is on battery
    /// </summary>
    private void UpdateOnBatteryPowerElapsed()
    {
      // Keeps the last on-battery time so the switch-to-mains message can report it after this
      // value is cleared.
      _LastOnBatteryPowerElapsed = OnBatteryPowerElapsed;
      if (IsOnBatteryPower)
      {
        OnBatteryPowerElapsed = _OnBatteryPowerTimer.Elapsed.ToString(@"hh\:mm\:ss");
      }
      else
      {
        OnBatteryPowerElapsed = "";
      }
    }

    /// <summary>
    /// shows time stamps on battery transitions
    /// </summary>
    private void UpdatePowerStatus()
    {
      // The message only changes on a transition, so it keeps the most recent switch until the
      // next one.
      if (!_PreviousIsOnBatteryPower && IsOnBatteryPower)
      {
        //switched to battery
        PowerStatus = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} - Switched to battery power";
      }
      else if (_PreviousIsOnBatteryPower && !IsOnBatteryPower)
      {
        //switched to plugged in
        PowerStatus = $"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")} - Now connected to power source. Total Time On Battery: {_LastOnBatteryPowerElapsed}";
      }
    }
  }
}
