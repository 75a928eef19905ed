namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// Why a sample could not run or stopped; None when there was no error.
/// </summary>
public enum ChannelError
{
    None,
    NoCommunication,
    PowerLoss,
    PumpFail,
    RotaryMoveFailure,
    CS1200MoveFailure,
    ScheduleOverlap,
    StartTimePassed
}
