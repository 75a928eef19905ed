namespace Belrador.Common.Modules.ApplicationStatus.ViewModels.New
{
    /// <summary>
    /// Whether a match on the ProcessFilterOn keys accepts or rejects the update.
    /// </summary>
    public enum ProcessFilterBehavior
    {
        None,
        AcceptMatch,
        RejectMatch
    }
}
