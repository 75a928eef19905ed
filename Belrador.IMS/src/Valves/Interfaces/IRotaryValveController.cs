/*
 * Contract for a rotary valve controller on one serial port. It holds the replaceable set of
 * reachable positions, reports the current position and status, and moves either to a position or
 * by a raw step count.
 */
using System.Collections.Generic;

using Belrador.IMS.RotaryValvePositions;

namespace Belrador.IMS.Valves.Interfaces
{
    public interface IRotaryValveController
    {
        byte Comport { get; }
        bool HasHalfPosition { get; }
        bool IsCommunicating { get; }

        IRotaryValvePosition CurrentPosition { get; }
        RotaryValvePositionCollectionBase RotaryPositions { get; }
        void SetRotaryPositions(IEnumerable<IRotaryValvePosition> positions);
        string ValveStatusMessage { get; }

        void Communicate();
        void Refresh();
        /// <summary>
        /// Takes int steps, whereas IValveControllerBase.MoveValveXSteps takes long.
        /// </summary>
        void MoveValveXSteps(int steps);
        void Reset();
        /// <summary>
        /// The bool result lets callers see whether the move to the requested position succeeded.
        /// </summary>
        bool SetPosition(IRotaryValvePosition position);
    }
}
