namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// Single or dual channel instrument.
/// </summary>
public enum NumberOfChannels
{
    One,
    Two
}
