namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// Named stepper targets of the CS1200 flow controller.
/// </summary>
public enum CS1200Positions
{
    Calibrated,
    PositiveOff,
    GrabSample
}
