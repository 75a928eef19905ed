namespace Belrador.Common.Enums
{
    /// <summary>
    /// How the GC-ready contact is read. NormallyOpen and Normal_Open are other names for Normal, and
    /// NormallyClosed for Inverted: they share the underlying value, so every name is handled.
    /// </summary>
    public enum ContactType
    {
        Normal = 0,
        Inverted = 1,
        NormallyOpen = Normal,
        Normal_Open = Normal,
        NormallyClosed = Inverted
    }
}
