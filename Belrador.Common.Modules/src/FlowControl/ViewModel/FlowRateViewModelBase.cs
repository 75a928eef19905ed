/*
 * Base view model that mirrors the FlowEvent snapshots published by FlowController into bindable
 * properties and rounds them for display. Only the aggregator constructor subscribes, and only
 * outside design time, so instances built with the parameterless constructor keep default values.
 */
using Belrador.Common.Modules.FlowControl.Events;
using Belrador.Common.Modules.FlowControl.Interfaces;
using Prism.Events;
using System;
using System.Xml.Serialization;

namespace Belrador.Common.Modules.FlowControl.ViewModel
{
	public abstract class FlowRateViewModelBase : MVVM.ViewModels.Base.BelradorViewModelBase, IFlowRateViewModel
	{
		#region Private Fields

		private byte _Dac;
		private double _FlowRate;
		private double _FlowRateSetpoint;
		private bool _IsFlowing;
		private double _Volume;
		private double _VolumeSetpoint;

		#endregion Private Fields

		#region Constructor

		public FlowRateViewModelBase()
		{
			if (IsDesignTime)
			{
				return;
			}
		}

		public FlowRateViewModelBase(IEventAggregator eventAggregator) : base(eventAggregator)
		{
			if (IsDesignTime)
			{
				return;
			}

			SubscribeToEventAggregator(eventAggregator);
		}

		#endregion Constructor

		#region Public Properties

		public byte DAC
		{
			get { return _Dac; }
			private set
			{
				// DACPercentage is derived from DAC, so it is notified whenever DAC changes.
				if (SetProperty(ref _Dac, value))
				{
					RaisePropertyChanged(nameof(DACPercentage));
				}
			}
		}

		public int DACPercentage
		{
			get
			{
				if (IsDesignTime)
				{
					return 0;
				}

				// Truncates; a DAC of 128 gives 50.19, shown as 50.
				return (int)((DAC / 255.0) * 100);
			}
		}

		public double FlowRate
		{
			// Values are stored unrounded, so a change notification can fire even when the rounded
			// display value stays the same.
			get { return Math.Round(_FlowRate, 1); }

			private set { SetProperty(ref _FlowRate, value); }
		}

		public double FlowRateSetpoint
		{
			get { return Math.Round(_FlowRateSetpoint, 0); }

			private set { SetProperty(ref _FlowRateSetpoint, value); }
		}

		public bool IsFlowing
		{
			get { return _IsFlowing; }

			private set { SetProperty(ref _IsFlowing, value); }
		}

		public double Volume
		{
			get { return Math.Round(_Volume, 0); }

			private set { SetProperty(ref _Volume, value); }
		}

		public double VolumeSetpoint
		{
			get { return Math.Round(_VolumeSetpoint, 0); }

			private set { SetProperty(ref _VolumeSetpoint, value); }
		}

		#endregion Public Properties

		#region Event Aggregator Event Handlers

		private void OnFlowChanged(FlowChanged obj)
		{
			if (IsDesignTime)
			{
				return;
			}

			// Each value goes through its SetProperty-based setter, so only changed fields raise
			// notifications.
			FlowRate = obj.Data.FlowRate;

			FlowRateSetpoint = obj.Data.FlowRateSetpoint;

			Volume = obj.Data.Volume;

			VolumeSetpoint = obj.Data.VolumeSetpoint;

			DAC = obj.Data.DAC;

			IsFlowing = obj.Data.IsFlowing;
		}

		#endregion Event Aggregator Event Handlers

		#region Private Methods

		private void SubscribeToEventAggregator(IEventAggregator eventAggregator)
		{
			if (eventAggregator != null)
			{
				// Checks the argument for null but subscribes through the base EventAggregator
				// property that the constructor passed it to.
				EventAggregator.GetEvent<FlowEvent>().Subscribe(OnFlowChanged);
			}
		}

		private void UnsubscribeFromEventAggregator()
		{
			if (EventAggregator != null)
			{
				EventAggregator.GetEvent<FlowEvent>().Unsubscribe(OnFlowChanged);
			}
		}

		#endregion Private Methods
	}
}
