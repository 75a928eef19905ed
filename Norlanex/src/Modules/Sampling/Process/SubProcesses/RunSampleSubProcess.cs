/*
 * Runs one whole sample as three stages in order: prepare, perform and process. Only the process
 * stage, which sets the sample's final state and cleans up, is passed an extra true argument. Any
 * exception is logged to the current logs path rather than the core's log directory, and it
 * cancels the run. The result is the cancel flag.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Directories;
using Norlanex.Models.Core;
using Norlanex.Modules.Sampling.Process.Parameters;
using Norlanex.Modules.Sampling.Process.Steps;
using Norlanex.Modules.Sampling.Process.SubProcesses;
using System;

namespace Norlanex.Modules.Sampling.Process.SubProcesses
{
    internal sealed class RunSampleSubProcess : Norlanex.Infrastructure.Process.E1900ProcessBase<SamplingParameters>
    {
        internal RunSampleSubProcess(CoreChannel core) : base(core, "SamplingProcess")
        {
        }

        protected override bool PerformProcess(object arg)
        {
            if (!(arg is SamplingParameters parameters))
            {
                return true;
            }

            try
            {
                RunSubProcess(new PrepareSampleSubProcess(Core), parameters);
                RunSubProcess(new PerformSampleSubProcess(Core), parameters);
                RunSubProcess(new ProcessSampleSubProcess(Core), parameters, true);
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");
                parameters.IsCancelled = true;
            }

            return parameters.IsCancelled;
        }
    }
}
