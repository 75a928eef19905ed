/*
 * Drives the intake pump flow analog output from intake pump readings. When the pump flow voltage
 * or the no-flow voltage changes, flow is judged sufficient if the pump is off or its flow voltage
 * exceeds the no-flow voltage by more than 20. A change in that judgement writes 10 when flow is
 * sufficient and 255 when it is not, unless diagnostic mode is on. In diagnostic mode only
 * SetManualVoltageOutput writes the output.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Prism.Events;
using System.ComponentModel;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class SufficientPumpFlowVoltageOutput : EventAggregatorBindableBase
  {
    private const double FLOWING_RANGE_THRESHOLD = 20.0d;
    private const byte HIGH_VOLTAGE = 255;
    private const byte LOW_VOLTAGE = 10;

    private readonly AnalogOuts _AnalogOuts;
    private readonly IntakePumpViewModel _IntakePump;
    private bool _IsFlowSufficient;
    private bool _IsDiagnosticsEnabled;

    internal SufficientPumpFlowVoltageOutput(IEventAggregator eventAggregator, Instrument1900 instrument)
    : base(eventAggregator)
    {
      _AnalogOuts = instrument.AnalogOuts;
      // This instance owns its own view model on the shared aggregator; the readings arrive only
      // through its property changes.
      _IntakePump = new IntakePumpViewModel(eventAggregator);
      _IntakePump.PropertyChanged += _IntakePump_PropertyChanged;
    }

    internal bool IsFlowSufficient
    {
      get
      {
        return _IsFlowSufficient;
      }
      private set
      {
        // Sends only when the judgement changes, so switching diagnostic mode off does not resend
        // the current state until the next change.
        if (SetProperty(ref _IsFlowSufficient, value))
        {
          SendSufficientPumpFlowVoltage();
        }
      }
    }

    internal void DisableDiagnosticMode()
    {
      _IsDiagnosticsEnabled = false;
    }

    internal void EnableDiagnosticMode()
    {
      _IsDiagnosticsEnabled = true;
    }

    internal void SetManualVoltageOutput(bool isSufficientFlow)
    {
      SetVoltageOutput(isSufficientFlow);
    }

    private void _IntakePump_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(IntakePumpViewModel.PumpFlowVoltage) ||
        e.PropertyName == nameof(IntakePumpViewModel.NoFlowAmbientTempVoltage))
      {
        SetIsFlowSufficient();
      }
    }

    private bool GetIsFlowGreaterThan1LiterAMinute()
    {
      // Example: a no-flow voltage of 100 gives a minimum of 120. A pump voltage of 120 is not
      // enough, because the test is strictly greater, while 121 is enough.
      var minimumFlowVoltage = _IntakePump.NoFlowAmbientTempVoltage + FLOWING_RANGE_THRESHOLD;

      if (_IntakePump.PumpFlowVoltage > minimumFlowVoltage)
      {
        return true;
      }

      return false;
    }

    private bool GetIsFlowSufficient()
    {
      if (!_IntakePump.IsOn)
      {
        // A stopped pump counts as sufficient, so the output stays at the low value.
        return true;
      }

      return GetIsFlowGreaterThan1LiterAMinute();
    }

    private void SendSufficientPumpFlowVoltage()
    {
      if (_IsDiagnosticsEnabled)
      {
        return;
      }

      SetVoltageOutput(IsFlowSufficient);
    }

    private void SetIsFlowSufficient()
    {
      IsFlowSufficient = GetIsFlowSufficient();
    }

    private void SetVoltageOutput(bool isFlowSufficient)
    {
      if(isFlowSufficient)
      {
        _AnalogOuts.IntakePumpFlowOut = LOW_VOLTAGE;
      }
      else
      {
        _AnalogOuts.IntakePumpFlowOut = HIGH_VOLTAGE;
      }
    }
  }
}
