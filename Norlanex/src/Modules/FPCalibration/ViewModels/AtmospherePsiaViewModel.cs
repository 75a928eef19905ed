/*
 * Lets the user edit one atmospheric pressure setpoint shared by both FlowProfessors. Each
 * instrument's pressure event updates its live psia reading, and FP1's event also supplies the
 * current atmospheric reading. The command copies a chosen channel's live psia into the setpoint.
 * ApplySetpoints then pushes that setpoint to the calibration model and to both instruments.
 * IsSingleChannel is re-announced whenever the configuration's NumberOfChannels changes.
 */
namespace Norlanex.Modules.FPCalibration.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Windows;

	using Belrador.MVVM.Commands;
	using Belrador.MVVM.ViewModels.Base;
	using Norlanex.Infrastructure.Enums;
	using Norlanex.Infrastructure.Extensions;
	using Norlanex.Models.Instruments;
	using Norlanex.Modules.Configuration.ViewModels;

	using BelradorFP.Modules.Pressure.Models;

	using Prism.Events;

	/// <summary>
	/// A logic class for Belrador's 1900 Atmosphere PSIA Calibration.
	/// </summary>
	public class AtmospherePsiaViewModel : BelradorViewModelBase
	{
		private double _AtmospherePsiaSetpoint;

		private double _FP2Pressure;

		private double _FP1Pressure;

		private readonly ConfigurationSub _Configuration;

		private readonly FPCalibrationViewModel _FPCalibration;

		private readonly Instrument _Instrument;

		private readonly BelradorFP.Instrument.FlowProfessorBase _FP1;

		private readonly BelradorFP.Instrument.FlowProfessorBase _FP2;

		private double _AtmospherePsia;

		#region Constructors

		internal AtmospherePsiaViewModel(IEventAggregator eventAggregator, FPCalibrationViewModel fpCalibration, Instrument instrument)
			: base(eventAggregator)
		{
			_FPCalibration = fpCalibration;
			// Seeds the editable setpoint from the calibration model's stored value; nothing
			// reaches the model or the instruments until ApplySetpoints runs.
			AtmospherePsiaSetpoint = _FPCalibration.AtmospherePsia;

			_Instrument = instrument;
			// A private ConfigurationSub is created here; it backs IsSingleChannel and supplies
			// that property's change notification.
			_Configuration = new ConfigurationSub(eventAggregator);

			_FP1 = instrument.FlowProfessor1;
			_FP2 = instrument.FlowProfessor2;

			SetCurrentPsiaAsAtmSetpointCommand = new BelradorCommand(SetCurrentPsiaAsAtmSetpointExecute, false);

			// Events
			_Configuration.PropertyChanged += _Configuration_PropertyChanged;
			_FP1.PressureUpdated += _FP1_PressureUpdated;
			_FP2.PressureUpdated += _FP2_PressureUpdated;
		}

		private void _FP2_PressureUpdated(IFPPressureData pressureData)
		{
			FP2Pressure = pressureData.Psia;
		}

		private void _FP1_PressureUpdated(IFPPressureData pressureData)
		{
			FP1Pressure = pressureData.Psia;
			// Only FP1's update feeds AtmospherePsia; FP2's handler records its own psia and
			// nothing else.
			AtmospherePsia = pressureData.AtmospherePsia;
		}

		#endregion Constructors

		#region Properties

		public double AtmospherePsiaSetpoint
		{
			get { return _AtmospherePsiaSetpoint; }
			private set { SetProperty(ref _AtmospherePsiaSetpoint, value); }
		}

		public double FP1Pressure
		{
			get { return _FP1Pressure; }
			private set { SetProperty(ref _FP1Pressure, value); }
		}

		public double AtmospherePsia
		{
			get { return _AtmospherePsia; }
			private set { SetProperty(ref _AtmospherePsia, value); }
		}

		public double FP2Pressure
		{
			get { return _FP2Pressure; }
			private set { SetProperty(ref _FP2Pressure, value); }
		}

		public bool IsSingleChannel
		{
			// Computed on every read with no backing field, so the view learns of changes only
			// through the NumberOfChannels handler below.
			get { return _Configuration.IsSingleChannel(); }
		}

		public BelradorCommand SetCurrentPsiaAsAtmSetpointCommand
		{
			get;
			private set;
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Writes one setpoint to three places, so both channels get the same atmospheric reference
		/// even when IsSingleChannel is true.
		/// </summary>
		internal void ApplySetpoints()
		{
			_FPCalibration.AtmospherePsia = AtmospherePsiaSetpoint;

			_FP1.AtmospherePsia = AtmospherePsiaSetpoint;
			_FP2.AtmospherePsia = AtmospherePsiaSetpoint;
		}

		private void _Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "NumberOfChannels")
			{
				RaisePropertyChanged("IsSingleChannel");
			}
		}

		private void SetCurrentPsiaAsAtmSetpointExecute(Object arg)
		{
			if(SetCurrentPsiaAsAtmSetpointCommand == null)
			{
				return;
			}

			// The command parameter must be a boxed Channel; any other value leaves the setpoint
			// unchanged.
			if(arg == null || !(arg is Channel))
			{
				return;
			}

			Channel channel = (Channel)arg;
			double psia = 0;
			switch(channel)
			{
				case Channel.One:
					psia = FP1Pressure;
					break;
				
				case Channel.Two:
					psia = FP2Pressure;
					break;
				default:
					// Channels other than One and Two leave the setpoint unchanged.
					return;
			}

			// For example, passing Channel.Two while FP2 reads 14.62 psia sets the setpoint to
			// 14.62; the instruments keep their old value until ApplySetpoints.
			AtmospherePsiaSetpoint = psia;
		}
		#endregion Methods
	}
}
