/*
 * Records a flow rate against a position number, a restrictor type and a timestamp.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using System;

namespace Norlanex.Modules.FlowRateBenchmarks.Models;
internal interface IFlowRateBenchmarkItem
{
    double FlowRate { get; }
    int Position { get; }
    RestrictorTypes Restrictor { get; }
    DateTime TimeStamp { get; }
}
