/*
 * Data holder for sixteen-port positions, and the generic base supplies every property.
 */
using Belrador.IMS.Enums;

namespace Belrador.IMS.RotaryValvePositions.SixteenPort
{
    public sealed class SixteenPortPositionData : RotaryValvePositionData<SixteenPortValvePositions>
    {
    }
}
