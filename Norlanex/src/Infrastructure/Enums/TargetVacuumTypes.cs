namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// How the target vacuum is given. InHgBelowAtm is the vacuum entered in inches of mercury below
/// atmosphere (CustomTargetVacuumRemainingInHg); no fixed preset is defined.
/// </summary>
public enum TargetVacuumTypes
{
    InHgBelowAtm
}
