namespace Norlanex.Infrastructure.Enums;

/// <summary>
/// Value indicating which unit of a day slice is being used, usually for 
/// program functions related to auto sampling.
/// </summary>
public enum UnitOfTime
{
    /// <summary>
    /// Minutes
    /// </summary>
    Minutes,

    /// <summary>
    /// Hours
    /// </summary>
    Hours,

    /// <summary>
    /// days
    /// </summary>
    Days,

    /// <summary>
    /// weeks
    /// </summary>
    Weeks
}
