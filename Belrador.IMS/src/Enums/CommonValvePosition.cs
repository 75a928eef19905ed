/*
 * Numbers common valve positions with Unknown as 0, so an unset value reads as Unknown.
 */
namespace Belrador.IMS.Enums
{
    public enum CommonValvePosition
    {
        Unknown = 0,
        /// <summary>
        /// The stored number is not the position: Zero is 1, One is 2 and OneDotFive is 3. Half
        /// positions run only from OneDotFive to SevenDotFive.
        /// </summary>
        Zero = 1,
        One = 2,
        OneDotFive = 3,
        Two = 4,
        TwoDotFive = 5,
        Three = 6,
        ThreeDotFive = 7,
        Four = 8,
        FourDotFive = 9,
        Five = 10,
        FiveDotFive = 11,
        Six = 12,
        SixDotFive = 13,
        Seven = 14,
        SevenDotFive = 15,
        Eight = 16,
        Nine = 17,
        Ten = 18,
        Eleven = 19,
        Twelve = 20,
        Thirteen = 21,
        Fourteen = 22,
        Fifteen = 23,
        Sixteen = 24
    }
}
