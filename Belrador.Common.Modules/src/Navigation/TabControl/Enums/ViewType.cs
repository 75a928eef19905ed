namespace Belrador.Common.Modules.Navigation.TabControl.Enums
{
    /// <summary>
    /// How a view is shown: as a tab item, or toggled in place.
    /// </summary>
    public enum ViewType
    {
        None,
        TabItem,
        ToggleView
    }
}
