/*
 * Snapshot of flow state that FlowController builds in RaiseEventAggregator and sends inside
 * FlowChanged. Its Volume carries TotalVolume, the current volume plus ExtendedVolume. Its DAC
 * carries either the starting DAC in static mode or the computed valve value.
 */
namespace Belrador.Common.Modules.FlowControl.Events
{
	public class FlowData
	{
		#region Constructor

		public FlowData(bool isFlowing, byte dac, double flowRate, double flowRateSetpoint, double volume, double volumeSetpoint)
		{
			IsFlowing = isFlowing;

			DAC = dac;

			FlowRate = flowRate;

			FlowRateSetpoint = flowRateSetpoint;

			Volume = volume;

			VolumeSetpoint = volumeSetpoint;
		}

		#endregion Constructor

		#region Public Properties

		public byte DAC
		{
			get;
			private set;
		}

		public double FlowRate
		{
			get;
			private set;
		}

		public double FlowRateSetpoint
		{
			get;
			private set;
		}

		public double Volume
		{
			get;
			private set;
		}

		public double VolumeSetpoint
		{
			get;
			private set;
		}

		public bool IsFlowing
		{
			get;
			private set;
		}

		#endregion Public Properties
	}
}
