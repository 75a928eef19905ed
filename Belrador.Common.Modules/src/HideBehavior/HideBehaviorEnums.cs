namespace Belrador.Common.Modules.HideBehavior
{
    /// <summary>
    /// How a monitored value is compared with the ids. ShowOnIdMatch and IdMatches are other
    /// names for ShowIfEqual, IdDoesNotMatch for HideIfEqual.
    /// </summary>
    public enum IdMatchBehavior
    {
        HideIfEqual,
        ShowIfEqual,
        ShowOnIdMatch = ShowIfEqual,
        IdMatches = ShowIfEqual,
        IdDoesNotMatch = HideIfEqual
    }

    /// <summary>
    /// How the flags of several monitors are combined. ShowIfAny (shown while any one is shown) is
    /// another name for IfAllTrueHide.
    /// </summary>
    public enum AggregateHideBehavior
    {
        IfAnyTrueHide,
        IfAllTrueHide,
        ShowIfAny = IfAllTrueHide
    }

    /// <summary>
    /// Whether the monitored value is published with a filter (for example a channel) or without.
    /// </summary>
    public enum HideBehaviorType
    {
        Unfiltered,
        Filtered
    }
}
