/*
 * Read-only snapshot of a process's progress, busy state and error.
 */
using System;

namespace Belrador.Common.Modules.Process
{
    public interface IProcessStatus
    {
        TimeSpan Elapsed { get; }

        string Error { get; }

        bool IsBusy { get; }

        string Status { get; }
    }
}
