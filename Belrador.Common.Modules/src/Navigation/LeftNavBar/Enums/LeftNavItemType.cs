namespace Belrador.Common.Modules.Navigation.LeftNavBar.Enums
{
    /// <summary>
    /// The kind of a left nav item; the style selector picks its style from it.
    /// </summary>
    public enum LeftNavItemType
    {
        SingleLineCommand,
        MultiLineCommand,
        ItemContainer,
        SubCommand,
        TouchSubCommand,
        Navigation,
        ViewToggle,
        ViewToggleCommand,
        Separator,
        Spacer
    }
}
