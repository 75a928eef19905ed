/*
 * Minimal valve controller contract: move by a signed step count and report a status message.
 */
namespace Belrador.IMS.Valves.Base
{
    public interface IValveControllerBase
    {
        void MoveValveXSteps(long steps);

        string StatusMessage { get; }
    }
}
