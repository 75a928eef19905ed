/*
 * Records a channel's calibrated, current and positive-off step positions with the time it was
 * last logged.
 */
using Norlanex.Infrastructure.Enums;
using System;

namespace Norlanex.Modules.StepLog.Models;
internal interface IStepLogItem
{
    int CalibratedStepPosition { get; } 

    Channel Channel { get; }

    int CurrentStepPosition { get; }

    DateTime LastLoggedTimeStamp { get; }

    int PositiveOffStepPosition { get; }

}
