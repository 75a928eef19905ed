/*
 * Shows three guidance prompts in order before a restrictor leak check, each waiting for the user,
 * but only when the step-by-step guide is on; otherwise it returns at once. It returns
 * IsCancelled, or true when the argument is not LeakCheckParameters.
 */
using Norlanex.Infrastructure.Process;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.Steps;
using Infrastructure = Norlanex.Infrastructure;

namespace Norlanex.Modules.LeakCheck.Process.SubProcesses
{
    internal sealed class RunRestrictorCheckWalkthrough : E1900ProcessBase<LeakCheckParameters>
    {
        #region Internal Constructors

        internal RunRestrictorCheckWalkthrough(CoreChannel core) : base(core, "LeakCheckProcess")
        { }

        #endregion Internal Constructors

        #region Protected Methods

        protected override bool PerformProcess(object arg)
        {
            if (arg is LeakCheckParameters _LeakCheckParameters)
            {
                if (_LeakCheckParameters.UseStepByStepGuide)
                {
                    //Display guidance
                    RunStep(new RestrictorCheckWalkthrough(Core, _LeakCheckParameters, "Remove the top panel of the 1900.  Press continue for next step..."));
                    RunStep(new RestrictorCheckWalkthrough(Core, _LeakCheckParameters, "Disconnect the blending manifold from each channel restrictor.  Press continue for next step..."));
                    RunStep(new RestrictorCheckWalkthrough(Core, _LeakCheckParameters, "Attach vacuum source to CAL VAC port.  Press continue for next step..."));
                }

                return _LeakCheckParameters.IsCancelled;
            }

            // Unlike the other leak-check sub-processes, an argument of the wrong type reports
            // true here rather than false.
            return true;
        }

        #endregion Protected Methods
    }
}
