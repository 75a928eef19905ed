namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// Process names; ToString() is the group name the status and error view models filter on.
/// </summary>
public enum E1900Processes
{
    CS1200CalibrationProcess
}
