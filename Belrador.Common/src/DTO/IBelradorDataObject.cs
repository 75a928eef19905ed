namespace Belrador.Common.DTO
{
    /// <summary>
    /// A named, versioned value whose type is not known to the reader.
    /// </summary>
    public interface IBelradorDataObject
    {
        object Value { get; }
        string Name { get; }
        string Version { get; }
        BelradorTimestampUTC LastChanged { get; }
        string Type { get; }
    }
}
