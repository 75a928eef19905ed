namespace Belrador.Common.Collections.YesNoCollection.Enum
{
    /// <summary>
    /// Error comes first, so it is the value of an unset field.
    /// </summary>
    public enum YesNoTypes
    {
        Error,
        No,
        Yes
    }
}
