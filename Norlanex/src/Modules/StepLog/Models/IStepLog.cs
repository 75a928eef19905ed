/*
 * Holds one step log item for CH1 and one for CH2.
 */
using Norlanex.Infrastructure.Enums;

namespace Norlanex.Modules.StepLog.Models;
internal interface IStepLog
{
    IStepLogItem CH1StepLog { get; }
    IStepLogItem CH2StepLog { get; }

}
