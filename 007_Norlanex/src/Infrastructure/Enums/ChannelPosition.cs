namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// A position's value is its number. None is the same value as Zero, so the Enum.GetValues loops
/// that skip Zero skip None too: Sequence and LeakCheck both build One to Nine for eight positions
/// (they stop after Nine, (int)Nine == 9) and One to Sixteen for sixteen positions.
/// </summary>
public enum ChannelPosition
{
    None = 0,
    Zero = 0,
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
