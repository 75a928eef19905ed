/*
 * Ties the generic position base to the sixteen-port enum, and it accepts any generic data object
 * for that enum.
 */
namespace Belrador.IMS.RotaryValvePositions.SixteenPort
{
    public sealed class SixteenPortPosition : RotaryValvePositionBase<Enums.SixteenPortValvePositions>
    {
        public SixteenPortPosition(RotaryValvePositionData<Enums.SixteenPortValvePositions> rotaryPositionData) : base(rotaryPositionData)
        {
        }
    }
}
