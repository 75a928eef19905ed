namespace Belrador.Common.Modules.ApplicationStatus.ViewModels.New
{
    /// <summary>
    /// What an incoming process update is matched on: exact or contained name, group or both.
    /// </summary>
    public enum ProcessFilterOn
    {
        None,
        NameExact,
        GroupExact,
        NameAndGroupExact,
        NameContains,
        GroupContains,
        NameAndGroupContains
    }
}
