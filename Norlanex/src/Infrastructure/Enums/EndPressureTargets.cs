namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// Unit of the sample's end pressure target: absolute psia, or inches of mercury below
/// atmosphere.
/// </summary>
public enum EndPressureTargets
{
    Psia,
    InHgBelowAtm
}
