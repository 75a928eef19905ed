/*
 * Position collection typed to the eight-port enum, adding nothing to the base.
 */
using Belrador.IMS.Enums;

namespace Belrador.IMS.RotaryValvePositions.EightPort
{
    public sealed class EightPortPositionCollection : RotaryValvePositionCollectionBase<EightPortValvePositions>
    {
    }
}
