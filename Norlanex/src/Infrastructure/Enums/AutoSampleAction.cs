namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// What the auto-sample scheduler reports through AutoSampleEvent.
/// </summary>
public enum AutoSampleAction
{
    Scheduled,
    Running
}
