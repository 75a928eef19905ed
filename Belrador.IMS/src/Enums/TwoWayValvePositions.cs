/*
 * Two-way valve states, with Unknown as the default 0 value.
 */
namespace Belrador.IMS.Enums
{
    public enum TwoWayValvePositions
    {
        Unknown,
        UpperVoltage,
        Off,
        LowerVoltage
    }
}
