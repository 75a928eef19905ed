namespace BelradorFP.Enums
{
    /// <summary>
    /// CS1200 motor directions. Close turns clockwise towards the minimum step and Open turns
    /// counterclockwise towards the maximum step, so the longer names are the same values: code that
    /// switches on Open and Close also moves for them.
    /// </summary>
    public enum CS1200SpinDirections
    {
        None,
        Open,
        Close,
        Stop,
        CounterClockwise = Open,
        OpenTowardsMaximumStep = Open,
        Clockwise = Close,
        CloseTowardsMInimumStep = Close
    }
}
