namespace Belrador.Common.Modules.Navigation.Enums
{
    /// <summary>
    /// The bar a navigation item sits on.
    /// </summary>
    public enum NavBarType
    {
        TopNav,
        LeftNav
    }
}
