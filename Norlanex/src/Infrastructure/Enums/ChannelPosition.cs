namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// A position's value is its number; None (0) is no position and the Enum.GetValues loops skip
/// it: Sequence and LeakCheck both build One to Eight for eight positions (the eight-port valve's
/// ports, the count SequenceValidator expects) and One to Sixteen for sixteen positions.
/// </summary>
public enum ChannelPosition
{
    None = 0,
    One,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight,
    Nine,
    Ten,
    Eleven,
    Twelve,
    Thirteen,
    Fourteen,
    Fifteen,
    Sixteen
}
