/*
 * Builds and holds one instrument's parts: communication, battery, the Instrument1900 core, two
 * flow professors sharing one step log, the logger link, voltage outputs, flow-professor power and
 * the intake pump. Most hardware members are forwarded to the Instrument1900 built by its factory,
 * as are the DataProcessed event and the ShutDown, save and link-active calls. Construction builds
 * everything through Initialize, which ends by starting flow-professor communication.
 */
using Belrador.MVVM.Models.Base;
using Belrador.SL2.Controllers;
using Belrador.SLX.Events.Handlers;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments.FlowProfessor;
using Norlanex.Modules.StepLog.ViewModels;
using Belrador.IMS.Valves.Interfaces;
using BelradorFP.Modules.RX63N;
using Prism.Events;
using ZenoLogger.Models;

namespace Norlanex.Models.Instruments;
internal sealed class Instrument : EventAggregatorBindableBase 
{
	private Instrument1900 _Instrument1900;
	private StepLogViewModel _StepLogViewModel;

	internal Instrument(InstrumentParameters parameters) : base(parameters.EventAggregator)
	{
		SerialNumber = parameters.SerialNumber;
		Initialize(parameters);
	}

	/// <summary>
	/// Handlers attach straight to the Instrument1900's E1900DataProcessed event. This works
	/// because the constructor has already created that object through Initialize.
	/// </summary>
	internal event DataProcessedEventHandler DataProcessed
	{
		add { _Instrument1900.E1900DataProcessed += value; }
		remove { _Instrument1900.E1900DataProcessed -= value; }
	}

	internal void ShutDown() => _Instrument1900.ShutDown();
	
	public byte UnicardComport => _Instrument1900.Comport;

	public byte ZenoLoggerComport => ZenoLogger.Comport;

	internal Battery Battery { get; private set; }

	internal IRotaryValveController CH1RotaryValve => _Instrument1900.CH1RotaryValve;

	internal IRotaryValveController CH2RotaryValve => _Instrument1900.CH2RotaryValve;

	internal ChannelActiveVoltageOutput ChannelActiveVoltageOutput { get; private set; }

	internal CommunicationViewModel Communication { get; private set; }

	internal E1900FlowProfessor FlowProfessor1 { get; private set; }

	internal E1900FlowProfessor FlowProfessor2 { get; private set; }

	internal FlowRateVoltageOutput FlowRateVoltageOutput { get; private set; }

	internal FlowProfessorPower FPPower { get; private set; }
	
	internal IntakePump IntakePump { get; private set; }

	internal bool IsCommunicating => Communication.IsCommunicating;

	internal bool IsLoading { get; private set; }

	internal LEDs LEDs => _Instrument1900.LEDs;

	internal PressureSensors PressureSensors => _Instrument1900.PressureSensors;

	internal PressureVoltageOutput PressureVoltageOutput { get; private set; }
	internal string SerialNumber { get; }

	internal SufficientPumpFlowVoltageOutput SufficientPumpFlowVoltageOutput { get; private set; }
	internal VoltageSensors VoltageSensors => _Instrument1900.VoltageSensors;

	internal ZenoLoggerCommunication ZenoLogger { get; private set; }

	public void SaveCalibrationData() => _Instrument1900.SaveCalibrationData();

	public void SendLinkActive() => _Instrument1900.SendLinkActive();

	/// <summary>
	/// Refreshes both flow professors first, then the core, then the battery.
	/// </summary>
	internal void Refresh()
	{
		FlowProfessor1.Refresh();
		FlowProfessor2.Refresh();
		_Instrument1900.Refresh();
		Battery.Refresh();
	}

	internal void StartFPCommunication()
	{
		FlowProfessor1.StartCommunication();
		FlowProfessor2.StartCommunication();
	}

	/// <summary>
	/// IsLoading is true only while the parts are being built. Initialize1900 must come before
	/// every constructor that takes _Instrument1900. Flow-professor communication starts only after
	/// all parts exist.
	/// </summary>
	private void Initialize(InstrumentParameters parameters)
	{
		IsLoading = true;		

		Communication = new CommunicationViewModel(parameters.EventAggregator, parameters.Configuration, Properties.Settings.Default.IsTestMode);
		Battery = new Battery(parameters.EventAggregator);
		Initialize1900(parameters);
		InitializeFlowProfessors(parameters);
		InitializeZenoLogger(parameters);
		InitializeVoltageOutputControllers();
		FPPower = new FlowProfessorPower(_Instrument1900);
		IntakePump = new IntakePump(EventAggregator, _Instrument1900);

		StartFPCommunication();
		IsLoading = false;
	}
	private void Initialize1900(InstrumentParameters parameters) => _Instrument1900 = Instrument1900Factory.Create(parameters);
	
	/// <summary>
	/// Both flow professors share one StepLogViewModel. The default file is loaded before
	/// publishing is enabled, and then the factory is called once per channel with that same view
	/// model.
	/// </summary>
	private void InitializeFlowProfessors(InstrumentParameters parameters)
	{
		_StepLogViewModel = new StepLogViewModel(parameters.EventAggregator);
		_StepLogViewModel.LoadDefaultFile();
		_StepLogViewModel.EnablePublishing();

		FlowProfessor1 = E1900FlowProfessorFactory.Create(parameters, _StepLogViewModel, Infrastructure.Enums.Channel.One);
		FlowProfessor2 = E1900FlowProfessorFactory.Create(parameters, _StepLogViewModel, Infrastructure.Enums.Channel.Two);
	}

	private void InitializeVoltageOutputControllers()
	{
		ChannelActiveVoltageOutput       = new ChannelActiveVoltageOutput(_Instrument1900);
		PressureVoltageOutput            = new PressureVoltageOutput(EventAggregator, _Instrument1900);
		FlowRateVoltageOutput            = new FlowRateVoltageOutput(EventAggregator, _Instrument1900);
		SufficientPumpFlowVoltageOutput  = new SufficientPumpFlowVoltageOutput(EventAggregator, _Instrument1900);
	}

	private void InitializeZenoLogger(InstrumentParameters parameters) => ZenoLogger = new ZenoLoggerCommunication(parameters.EventAggregator, parameters.Comports.ZenoLoggerComport);
}
