using System;
using Belrador.Common.Modules.Process;
using BelradorFP.Enums;
using BelradorFP.Modules.StepStatus.Models;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;

namespace Norlanex.Infrastructure.Process.Parameters
{
    /// <summary>
    /// State one process run shares with its sub-processes and steps: the configuration and
    /// channel it runs on, the stop flags, and the targets and results of the last valve and
    /// CS1200 moves.
    /// </summary>
    internal abstract class ProcessParametersBase
    {
        protected ProcessParametersBase(IConfiguration configuration, Channel channel, IProcessStatusPublisher processStatusPublisher)
        {
            Configuration = configuration;
            Channel = channel;
            ProcessStatusPublisher = processStatusPublisher;
        }

        internal IConfiguration Configuration { get; set; }

        internal Channel Channel { get; set; }

        /// <summary>
        /// Looked up on each access, so it follows the configuration it was built with.
        /// </summary>
        internal IChannelConfiguration ChannelConfiguration => Configuration.GetChannelConfiguration(Channel);

        internal IProcessStatusPublisher ProcessStatusPublisher { get; set; }

        /// <summary>
        /// Null unless the process shows step status lines (CS1200 calibration).
        /// </summary>
        internal StepStatusController StepStatusController { get; set; }

        internal bool IsCancelled { get; set; }

        internal bool IsStopped { get; set; }

        internal bool IsStepStatusAndError { get; set; }

        internal DateTimeOffset TimeOfLastErrorMessage { get; set; }

        internal ChannelPosition Position { get; set; }

        internal string RotaryValveTargetPosition { get; set; }

        internal CS1200Positions CS1200TargetPosition { get; set; }

        internal CS1200SpinDirections NextMoveDirection { get; set; }

        internal int CS1200StepsToMove { get; set; }

        internal int LastCS1200StepsMoved { get; set; }

        internal bool IsAdjustmentNeeded { get; set; }

        internal double TargetFlowRate { get; set; }

        internal double TotalVolumeML { get; set; }

        internal double LastRecordedFlowRate { get; set; }

        internal double LastRawRecordedFlowRate { get; set; }

        internal int Attempts { get; set; }
    }
}
