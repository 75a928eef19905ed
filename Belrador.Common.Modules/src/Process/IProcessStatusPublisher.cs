/*
 * Write side of one process's status, tied to a ProcessName and ProcessGroup. The Set methods
 * change status, error, elapsed time and continue state, and the Clear methods reset them. Step
 * states are set by id.
 */
using System;
using Belrador.Common.Modules.StepStatus.Enums;

namespace Belrador.Common.Modules.Process
{
    /// <summary>
    /// Publishes the status, error, elapsed time, continue state and step state of one process.
    /// </summary>
    public interface IProcessStatusPublisher
    {
        TimeSpan Elapsed { get; }

        string Error { get; }

        bool IsContinueEnabled { get; }

        string ProcessGroup { get; }

        string ProcessName { get; }

        string Status { get; }

        void ClearAll();

        void ClearElapsed();

        void ClearError();

        void ClearStatus();

        bool SetElapsed(TimeSpan value);

        bool SetError(string value);

        void SetIsContinueEnabled(bool value);

        bool SetStatus(string value);

        /// <summary>
        /// Each overload adds to the one before it: first a status, then a group id.
        /// </summary>
        void SetStepState(string id);

        void SetStepState(string id, StepStatusTypes status);

        void SetStepState(string id, StepStatusTypes status, string groupId);
    }
}
