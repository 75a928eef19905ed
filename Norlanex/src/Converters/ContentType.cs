namespace Norlanex.Converters
{
    /// <summary>
    /// Which caption pair DiagnosticsContentConverter gives; the XAML passes the value as an
    /// integer ConverterParameter.
    /// </summary>
    public enum ContentType
    {
        Valve,
        Pint,
        Support
    }
}
