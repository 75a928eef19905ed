/*
 * Kinds of valve controller grouped by port count, including two-way variants. Unknown is first,
 * so it is the default value.
 */
namespace Belrador.IMS.Valves
{
    public enum ValveControllerType
    {
        Unknown,
        EightPort,
        SixteenPort,
        TwoWayEightPort,
        TwoWayTenPort,
        TwoWaySixteenPort
    }
}
