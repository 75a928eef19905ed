namespace BelradorFP.Enums
{
    /// <summary>
    /// Flow restrictors a channel can be fitted with. Stored in configuration and benchmark files by
    /// name. Coarse is the default of a new channel.
    /// </summary>
    public enum RestrictorTypes
    {
        None,
        Coarse,
        RestrictorFlow
    }
}
