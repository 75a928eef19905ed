/*
 * Zero is 0 and the default. Half positions come after Eight and Unknown is last (16), so numeric
 * order differs from physical order.
 */
namespace Belrador.IMS.Enums
{
    public enum EightPortValvePositions
    {
        Zero,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        OneDotFive,
        TwoDotFive,
        ThreeDotFive,
        FourDotFive,
        FiveDotFive,
        SixDotFive,
        SevenDotFive,
        Unknown
    }
}
