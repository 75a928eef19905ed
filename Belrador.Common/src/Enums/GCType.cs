namespace Belrador.Common.Enums
{
    /// <summary>
    /// The gas chromatograph the GC-ready input is wired to. The 6890 and 7890 give a normally open
    /// ready contact, any other GC a normally closed one (see GCTypeConverter).
    /// </summary>
    public enum GCType
    {
        GC6890,
        GC7890,
        Other
    }
}
