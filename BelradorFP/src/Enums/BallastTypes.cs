namespace BelradorFP.Enums
{
    /// <summary>
    /// Ballast volumes attached during a flow measurement. Unknown means no ballast. The order
    /// matters: each member up to Conventional is larger than the one before it, and callers step
    /// down the sizes by decrementing (Conventional - 1 is Bottle_600cc).
    /// </summary>
    public enum BallastTypes
    {
        Unknown,
        Bottle_100cc,
        Bottle_600cc,
        Conventional,
        DPA50SORB
    }
}
