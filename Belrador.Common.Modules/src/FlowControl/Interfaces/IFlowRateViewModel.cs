namespace Belrador.Common.Modules.FlowControl.Interfaces
{
    /// <summary>
    /// The flow state a flow rate display shows.
    /// </summary>
    public interface IFlowRateViewModel
    {
        byte DAC { get; }

        int DACPercentage { get; }

        double FlowRate { get; }

        double FlowRateSetpoint { get; }

        bool IsFlowing { get; }

        double Volume { get; }

        double VolumeSetpoint { get; }
    }
}
