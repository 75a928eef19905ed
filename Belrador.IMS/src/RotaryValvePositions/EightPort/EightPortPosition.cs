/*
 * Binds the generic position base to the eight-port enum, and all behaviour comes from that base.
 */
using Belrador.IMS.Enums;

namespace Belrador.IMS.RotaryValvePositions.EightPort
{
    public sealed class EightPortPosition : RotaryValvePositionBase<EightPortValvePositions>
    {
        public EightPortPosition(EightPortPositionData positionData) : base(positionData)
        {
        }
    }
}
