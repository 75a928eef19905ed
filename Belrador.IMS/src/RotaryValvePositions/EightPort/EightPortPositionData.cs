/*
 * Data holder for eight-port positions, and the generic base supplies every property.
 */
using Belrador.IMS.Enums;

namespace Belrador.IMS.RotaryValvePositions.EightPort
{
    public sealed class EightPortPositionData : RotaryValvePositionData<EightPortValvePositions>
    {
    }
}
