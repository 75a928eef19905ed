/*
 * Fixes the step base's parameters type, so leak test steps take the core and the shared
 * LeakTestParameters.
 */
using Norlanex.Infrastructure.Process.Steps.Base;
using Norlanex.Models.Core.Base;

namespace Norlanex.Modules.LeakTest.Process.Steps
{
    internal abstract class LeakTestStepBase : StepBase<LeakTestParameters>
    {
        internal LeakTestStepBase(CoreChannelBase core, LeakTestParameters parameters)
            : base(core, parameters)
        {
        }
    }
}
