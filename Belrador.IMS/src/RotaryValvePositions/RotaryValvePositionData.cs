/*
 * Settable property bags for one position: the non-generic class holds names, voltages, the window
 * and neighbour strings and formats them into one line, while the generic class adds the enum
 * value and its neighbours.
 */
namespace Belrador.IMS.RotaryValvePositions
{
    public abstract class RotaryValvePositionData : IRotaryValvePositionData
    {
        public string PositionAsString { get; set; }

        public bool IsOffPosition { get; set; }

        public string DisplayName { get; set; }

        public double TargetVoltage { get; set; }

        public double MinVoltageWindow { get; set; }

        public double MaxVoltageWindow { get; set; }

        public bool VoltageWindowOverlaps { get; set; }

        public string NextPositionAsString { get; set; }

        public string PreviousPositionAsString { get; set; }

        public string GetInfoString()
        {
            // string.Format uses the current culture, so a TargetVoltage of 2.5 may print as
            // "2,5".
            return string.Format("{0} Is Off Position[{1}] Target Volt[{2}] Min Volt Window[{3}] Max Volt Window[{4}] Voltage Window Overlaps[{5}]",
                DisplayName, IsOffPosition, TargetVoltage, MinVoltageWindow, MaxVoltageWindow, VoltageWindowOverlaps.ToString());
        }
    }

    public abstract class RotaryValvePositionData<TRotaryPosition> : RotaryValvePositionData, IRotaryValvePositionData<TRotaryPosition> where TRotaryPosition : struct
    {
        public TRotaryPosition Position { get; set; }

        public TRotaryPosition PreviousPosition { get; set; }

        public TRotaryPosition NextPosition { get; set; }
    }
}
