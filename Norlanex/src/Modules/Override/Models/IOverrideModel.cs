/*
 * Adds override flags for FP, IMS, Unicard and ZenoLogger on top of the inherited port numbers.
 */
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Modules.Override.Models;
internal interface IOverrideModel : IComports
{
    bool IsFPOverrideEnabled { get; }
    bool IsIMSOverrideEnabled { get; }
    bool IsUnicardOverrideEnabled { get; }
    bool IsZenoLoggerOverrideEnabled { get; }
}
