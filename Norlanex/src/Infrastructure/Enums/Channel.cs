namespace Norlanex.Infrastructure.Enums;
/// <summary>
/// The two sampling channels; None is the default and stands for no channel (ChannelExtensions
/// maps it to 0 and "None").
/// </summary>
public enum Channel
{
    None,
    One,
    Two
}
