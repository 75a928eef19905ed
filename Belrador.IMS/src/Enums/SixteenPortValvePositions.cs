/*
 * Unknown is 0 and the default, so each whole position's value is its number plus one. For
 * example, Sixteen is 17.
 */
namespace Belrador.IMS.Enums
{
    public enum SixteenPortValvePositions
    {
        Unknown,
        Zero,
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
    
}
