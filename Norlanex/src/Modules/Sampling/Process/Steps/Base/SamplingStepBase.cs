/*
 * Base for the sampling process steps. It gives them short paths to the shared sampling parameters
 * and records every handled error in the sampling diagnostic data.
 */
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Infrastructure.Utils;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using Norlanex.Modules.Sampling.Process.Parameters;
using System;
using System.Collections.ObjectModel;

namespace Norlanex.Modules.Sampling.Process.Steps.Base
{
    internal abstract class SamplingStepBase : StepBase<SamplingParameters>
    {
        internal SamplingStepBase(CoreChannelBase core, SamplingParameters parameters) : base(core, parameters) { }

        #region Protected Properties

        protected ObservableCollection<FlowRateBenchmarkItem> FlowRateBenchmarks => Parameters.FlowRateBenchmarksViewModel.Collection;

        #endregion Protected Properties

        #region Protected Methods

        protected override void HandleError(Exception ex)
        {
            // The base handling runs first. The message and the stack trace are then stored as two
            // separate entries, each stamped with local time.
            base.HandleError(ex);
            Parameters.SamplingDiagnosticData.Errors.Add($"{DateTime.Now.ToString()} - {ex.Message}");
            Parameters.SamplingDiagnosticData.Errors.Add($"{DateTime.Now.ToString()} - {ex.StackTrace}");
        }

        protected SampleDataLogHelper SampleDataLogHelper => Parameters.SampleDataLogHelper;

        /// <summary>
        /// Reads the channel pressure at this sample's position. The ! only silences the nullable
        /// warning, so ChannelPressure must be set before this is read.
        /// </summary>
        protected double SamplePressure => ChannelPressure!.GetPressure(Parameters.Position);

        #endregion Protected Methods
    }
}
