/*
 * Instrument-wide timer that runs housekeeping on each tick once the base has built both channels.
 * A tick writes the watchdog file, sends link-active and updates the intake-pump ambient voltage
 * when idle, and updates battery status and uptime. It then optionally monitors flow-device power,
 * runs intake pump control, validates and backs up the sequence, and exports the CSV report. Every
 * helper is created in Initialize before StartTimer is called. Flow-device power monitoring can be
 * switched off and on between ticks through the two public methods.
 */
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Utils;
using Norlanex.Infrastructure.Utils.WatchDog;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Models.Core.Base;
using System;
using ZenoLogger.Utils;
using IntakePumpAmbientTempVoltageUpdateHelper = Norlanex.Infrastructure.Utils.IntakePumpAmbientTempVoltageUpdateHelper;

namespace Norlanex.Models.Core
{
  
  internal sealed class Core : CoreBase
  {
    private ApplicationUpTimePublisher _ApplicationUpTimePub;
    private readonly WatchDogFileHelper _WatchDogFileHelper = new WatchDogFileHelper();
    private IntakePumpAmbientTempVoltageUpdateHelper _IntakePumpAmbientTempVoltageUpdateHelper;
    private DataLoggerSetTimeHelper _DataLoggerSetTimeHelper;
    private IntakePumpController _IntakePumpController;
    private InstrumentIsBusyViewModel _IsBusyViewModel;
    private SequenceBackUpHelper _SequenceBackUpHelper;
    private bool _Working;
    private bool _ConfigFileLoaded;
    private CSVExportHelper _CSVExportHelper;
    private SequenceValidator _SequenceValidator;
    private BatteryStatusUpdateHelper _BatteryStatusUpdateHelper;
    private FPPowerResetController _FPPowerResetController;
    /// <summary>
    /// Defaults to true, so power monitoring runs from the first tick until DisableFPPowerReset is
    /// called.
    /// </summary>
    private bool _EnableFPPowerReset = true;


        internal Core(BootUpParameters parameters) : base(parameters)
    {
      Initialize(parameters);
    }
    protected override void Tick()
    {
      // Reentrancy guard: a tick that overlaps a running one is skipped. If a step throws,
      // _Working is still cleared, but the exception reaches AbstractTimer, which stops the timer.
      if (_Working)
      {
        return;
      }
      _Working = true;
      try
      {

      // The watchdog file is written first, so it is updated on every tick that passes the guard,
      // before any later step can throw.
      _WatchDogFileHelper.WriteToFile();
      RunIdleTimeProcesses();
      _BatteryStatusUpdateHelper.Update();
      _ApplicationUpTimePub.UpdateUpTime();

      // The flag is checked on each tick, so a call to DisableFPPowerReset takes effect on the
      // next tick.
      if(_EnableFPPowerReset )
      {
        _FPPowerResetController.MonitorFPCommunicationsAndPower();
      }


        _IntakePumpController.Control();

      _SequenceValidator.Validate();

      _SequenceBackUpHelper.BackupSequenceTable();

      _CSVExportHelper.ExportCSVReport();
     

      }
      finally
      {
        _Working = false;
      }
    }
    public void DisableFPPowerReset ()
    {
       _EnableFPPowerReset = false;
    }
    public void EnableFPPowerReset()
    {
      _EnableFPPowerReset = true;
    }
    private void ConfigureTimer()
    {
      // Turns off the base timer's timeout handling for this core before the timer is started.
      IsTimeOutEnabled = false;
      _FPPowerResetController.StartMonitor();
    }

    private void Initialize(BootUpParameters parameters)
    {
      // The loaded flag is captured once at construction; loading a configuration later does not
      // change it, so idle processes stay off for the life of this Core.
      _ConfigFileLoaded = parameters.ViewModels.ConfigurationViewModel.IsFileLoaded;

      // The CSV helper and the power reset controller each receive their own result of
      // ShallowCloneOfUnderLyingModel, taken at construction time.
      _CSVExportHelper = new CSVExportHelper(parameters.EventAggregator,
        parameters.ViewModels.ConfigurationViewModel.ShallowCloneOfUnderLyingModel(),
        parameters.ViewModels.DataLogSequenceViewModel);

        _FPPowerResetController = new FPPowerResetController(EventAggregator, 
                parameters.Instrument.FPPower, 
                parameters.ViewModels.ConfigurationViewModel.ShallowCloneOfUnderLyingModel());

      _IntakePumpController = new IntakePumpController(
        parameters.Instrument.IntakePump,
        parameters.ViewModels.SequenceViewModel);
      _IntakePumpAmbientTempVoltageUpdateHelper = new IntakePumpAmbientTempVoltageUpdateHelper(EventAggregator, parameters.ViewModels.SystemLogViewModel);
      _SequenceValidator = new SequenceValidator(EventAggregator, parameters.ViewModels.SequenceViewModel,
        parameters.ViewModels.ConfigurationViewModel);
      _SequenceBackUpHelper = new SequenceBackUpHelper(parameters.ViewModels.SequenceViewModel);
      _DataLoggerSetTimeHelper = new DataLoggerSetTimeHelper(EventAggregator);
      _IsBusyViewModel = new InstrumentIsBusyViewModel(EventAggregator);
      _ApplicationUpTimePub = new ApplicationUpTimePublisher(EventAggregator, DateTime.Now);

      // Battery comes from channel one through CoreBase, which the base constructor has already
      // built.
      _BatteryStatusUpdateHelper = new BatteryStatusUpdateHelper(Battery);

      // Runs once at startup, before the timer's first Validate call.
      _SequenceValidator.ClearAndReinitializeSequenceIfNecessary();


      _FPPowerResetController.StartMonitor();

      ConfigureTimer();
      StartTimer();
    }

    /// <summary>
    /// Idle processes need a loaded configuration file and an instrument that is not busy; if
    /// either check fails, neither link-active nor the ambient temperature voltage update happens
    /// on this tick.
    /// </summary>
    private void RunIdleTimeProcesses()
    {
      if (!_ConfigFileLoaded)
      {
        return;
      }
      if (_IsBusyViewModel.IsBusy)
      {
        return;
      }
      SendLinkActive();

      _IntakePumpAmbientTempVoltageUpdateHelper.UpdateNoFlowAmbientTempVoltage();
    }
  }
}
