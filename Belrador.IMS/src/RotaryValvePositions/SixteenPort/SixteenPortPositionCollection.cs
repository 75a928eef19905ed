/*
 * Position collection typed to the sixteen-port enum, adding nothing to the base.
 */
namespace Belrador.IMS.RotaryValvePositions.SixteenPort
{
    public sealed class SixteenPortPositionCollection : RotaryValvePositionCollectionBase<Enums.SixteenPortValvePositions>
    {
    }
}
