/*
 * Tracks one channel's absolute pressure and vacuum. The constructor flag picks the source once:
 * the instrument's per-position pressure sensors, or the channel's flow controller. Each pressure
 * update from the flow controller sets AtmospherePsia. Without position sensors, those updates
 * also supply Pressure and InHgVacuum and raise PressureUpdated. With position sensors, the
 * instrument's DataProcessed event reads the current position instead. Changes to Pressure and
 * InHgVacuum are published on the event aggregator, tagged with the channel id.
 */
using Belrador.Common.Extensions.Scientific;
using Belrador.MVVM.Models.Base;
using Belrador.SLX.Events.Handlers;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Models.Instruments;
using BelradorFP.Instrument;
using BelradorFP.Modules.Pressure.Models;
using BelradorFP.Modules.RX63N;
using Prism.Events;
using System;
using System.Runtime.CompilerServices;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class ChannelPressure : EventAggregatorBindableBase, IChannelPressure
  {

    #region Assembly Fields

    private readonly byte _ChannelId;
    /// <summary>
    /// Only the position-sensor path reads this position, and it stays at position one until
    /// SetCurrentPosition changes it.
    /// </summary>
    private ChannelPosition _CurrentPosition = ChannelPosition.One;
    private readonly PressureSensors _PressureSensors;
    private readonly bool _UsesPositionPressureSensors;

    #endregion Assembly Fields

    #region Private Fields

    private double _AtmospherePsia;
    private double _InHgVacuum;
    private double _Pressure;

    #endregion Private Fields

    internal ChannelPressure(IEventAggregator eventAggregator, Instrument instrument, Channel channel, bool usesPositionPressureSensors)
      : base(eventAggregator)
    {
      _ChannelId = channel.ToByte();
      _UsesPositionPressureSensors = usesPositionPressureSensors;
      _PressureSensors = instrument.PressureSensors;
      // Assigned before SubscribeToEvents, because subscribing to pressure updates goes through
      // this property.
      FlowProfessor = instrument.GetFlowProfessor(channel);

      SubscribeToEvents(instrument);
    }

    internal event ChannelPressureUpdatedEventHandler PressureUpdated;

    public double AtmospherePsia
    {
      get
      {
        return _AtmospherePsia;
      }
      private set
      {
        // Vacuum is gauge-based, so a new atmosphere recomputes the position values. In
        // flow-controller mode that call returns at once.
        if (SetProperty(ref _AtmospherePsia, value))
        {
          UpdatePositionPressure();
        }
      }
    }

    public double InHgVacuum
    {
      get
      {
        return _InHgVacuum;
      }
      private set
      {
        if (SetProperty(ref _InHgVacuum, value))
        {
          // The setter publishes only on an actual change; the property name comes from
          // CallerMemberName in RaiseChannelPressureChanged.
          RaiseChannelPressureChanged(value);
        }
      }
    }

    public double Pressure
    {
      get
      {
        return _Pressure;
      }
      private set
      {
        if (SetProperty(ref _Pressure, value))
        {
          RaiseChannelPressureChanged(value);
        }
      }
    }

    internal FlowProfessorBase FlowProfessor { get; }

    /// <summary>
    /// Takes the absolute pressure for the given position, converts it to gauge against the current
    /// AtmospherePsia, then converts psi to inches of mercury.
    /// </summary>
    internal double GetInHgVacuum(ChannelPosition position)
    {
      var pressure = GetPressure(position);
      var inHgVacuum = pressure
              .ConvertToGaugeFromAbsolute(AtmospherePsia)
              .ConvertToInchHgFromPsi();

      return inHgVacuum;
    }

    internal double GetPressure(ChannelPosition position)
    {
      if (_UsesPositionPressureSensors)
      {
        return _PressureSensors.GetPositionPressure(position);
      }

      // The flow controller must be an RX63NController here, since a cast to any other type throws
      // InvalidCastException.
      return ((RX63NController)FlowProfessor).Psia;
    }

    internal void SetCurrentPosition(ChannelPosition position)
    {
      // The check relies on the enum ordering from One to Eight; an out-of-range position throws
      // before any state changes.
      if (position < ChannelPosition.One ||
        position > ChannelPosition.Eight)
      {
        throw new NotSupportedException("SetCurrentPosition: Position must be between 1 through 8");
      }

      _CurrentPosition = position;
      // Recomputed at once, so the properties show the new position without waiting for the next
      // DataProcessed.
      UpdatePositionPressure();
    }

    private void _FlowProfessor_PressureUpdated(IFPPressureData pressureData)
    {
      // In position-sensor mode, the flow controller contributes only atmosphere, and pressure
      // comes from DataProcessed.
      if (!_UsesPositionPressureSensors)
      {
        // PressureUpdated subscribers are notified before Pressure and InHgVacuum change and
        // publish their own events.
        RaisePressureUpdated(pressureData.TimeStampUTC, pressureData.Psia, pressureData.Psig, pressureData.PressureDAC);
        Pressure = pressureData.Psia;
        InHgVacuum = pressureData.Psig.ConvertToInchHgFromPsi();
      }

      // Set in both modes, and last; in position-sensor mode a changed value recomputes the
      // position pressure through the setter.
      AtmospherePsia = pressureData.AtmospherePsia;
    }

    private void Instrument_DataProcessed(object sender, DateTime timeStamp)
    {
      var positionPressure = _PressureSensors.GetPositionPressure(_CurrentPosition);
      var psig = positionPressure.ConvertToGaugeFromAbsolute(AtmospherePsia);
      // Scales 0 to 15 psia onto 0 to 4095. For example, 7.5 psia gives 2047.5, which
      // Convert.ToInt32 rounds to the even number 2048; pressures above 15 give values above 4095.
      var dac = Convert.ToInt32((positionPressure / 15) * 4095);

      RaisePressureUpdated(timeStamp, positionPressure, psig, dac);
      // Passes the value already read, to avoid a second sensor read.
      UpdatePositionPressure(positionPressure);
    }

    private void RaiseChannelPressureChanged(double value, [CallerMemberName] string propertyName = null)
    {
      EventAggregator?.GetEvent<ChannelPressureChangedEvent>()
        .Publish(new ChannelPressureChangedEventArgs(value, _ChannelId, propertyName));
    }

    private void RaisePressureUpdated(DateTimeOffset timeStamp, double psia, double psig, int dac)
    {
      PressureUpdated?.Invoke(timeStamp, psia, psig, dac);
    }

    private void SubscribeToDataProcessed(Instrument instrument)
    {
      instrument.DataProcessed += Instrument_DataProcessed;
    }

    private void SubscribeToEvents(Instrument instrument)
    {
      // DataProcessed is wired only in position-sensor mode, so the position path never runs
      // otherwise.
      if (_UsesPositionPressureSensors)
      {
        SubscribeToDataProcessed(instrument);
      }

      SubscribeToFPPressureUpdated();
    }

    private void SubscribeToFPPressureUpdated()
    {
      // Without a flow controller there are no atmosphere updates, so AtmospherePsia stays at its
      // default of 0.0.
      if (FlowProfessor != null)
      {
        ((RX63NController)FlowProfessor).PressureUpdated += _FlowProfessor_PressureUpdated;
      }
    }

    private void UpdatePositionPressure()
    {
      // Does nothing in flow-controller mode, where the flow controller's pressure updates set
      // Pressure and InHgVacuum.
      if (!_UsesPositionPressureSensors) return;

      Pressure = _PressureSensors.GetPositionPressure(_CurrentPosition);
      InHgVacuum = Pressure.ConvertToGaugeFromAbsolute(AtmospherePsia).ConvertToInchHgFromPsi();
    }

    private void UpdatePositionPressure(double pressure)
    {
      if (!_UsesPositionPressureSensors) return;

      Pressure = pressure;
      InHgVacuum = pressure.ConvertToGaugeFromAbsolute(AtmospherePsia).ConvertToInchHgFromPsi();
    }
  }
}
