namespace Belrador.Common.Modules.Navigation.TopNavBar.Enums
{
    /// <summary>
    /// The top nav buttons; each type has its own images.
    /// </summary>
    public enum TopNavButtonType
    {
        HeaderOnly,
        Home,
        View,
        Analysis,
        SamplePrep,
        Conditioner,
        Vase,
        Dilution,
        Sequence,
        Method,
        Settings,
        Reports,
        LeakCheck,
        Monitors,
        Procedure
    }
}
