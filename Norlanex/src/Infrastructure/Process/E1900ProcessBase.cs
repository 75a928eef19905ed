/*
 * Base for processes that run on one channel: it wraps a CoreChannel, exposes that channel's
 * identity and configuration, and runs steps and sub-processes against a shared parameter object.
 * The cancel and stop flags on that object decide whether later work runs. Once a run sets
 * IsCancelled, each later RunStep or RunSubProcess on the same parameters returns without running,
 * unless told to ignore the flag.
 */
using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.Timers;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Models.Core;

namespace Norlanex.Infrastructure.Process
{
    internal abstract class E1900ProcessBase<TParameters> : ProcessBase
        where TParameters : ProcessParametersBase
    {
        internal E1900ProcessBase(CoreChannel core, string name)
            : base(core.EventAggregator, name, core.ChannelName)
        {
            Core = core;
        }

        internal E1900ProcessBase(CoreChannel core, string name, IProcessStatusPublisher processStatusPublisher)
            : base(core.EventAggregator, name, core.ChannelName, processStatusPublisher)
        {
            Core = core;
        }

        internal Channel Channel
        {
            get { return Core.Channel; }
        }

        internal IChannelConfiguration ChannelConfiguration
        {
            // Looked up from the core configuration on every access rather than stored.
            get { return Core.Configuration.GetChannelConfiguration(Channel); }
        }

        internal byte ChannelId
        {
            get { return Core.ChannelId; }
        }

        internal string ChannelName
        {
            get { return Core.ChannelName; }
        }

        protected CoreChannel Core { get; private set; }

        protected virtual TParameters BuildParameters()
        {
            // Returns null unless a derived process overrides it.
            return default(TParameters);
        }

        /// <summary>
        /// Both flags only go from false to true here. A PerformWork result of false marks the
        /// parameters cancelled, and a step that reports IsStopped marks them stopped; neither flag
        /// is cleared afterwards.
        /// </summary>
        protected void RunStep(StepBase step, bool ignoreIsCancelled = false)
        {
            if (ignoreIsCancelled == false && step.Parameters.IsCancelled == true) { return; }

            bool isRunComplete = !PerformWork(step);

            if (step.Parameters.IsCancelled == false)
            {
                step.Parameters.IsCancelled = isRunComplete;
            }

            if (step.Parameters.IsStopped == false)
            {
                step.Parameters.IsStopped = step.IsStopped;
            }
        }

        protected void RunSubProcess(ProcessBase process, ProcessParametersBase parameters, bool ignoreIsCancelled = false)
        {
            if (ignoreIsCancelled == false && parameters.IsCancelled == true) { return; }

            // Unlike RunStep, the result is used as is: true from StartSubProcess marks the
            // parameters cancelled.
            bool isRunComplete = StartSubProcess(process, parameters);

            if (parameters.IsCancelled == false)
            {
                parameters.IsCancelled = isRunComplete;
            }
        }
    }
}
