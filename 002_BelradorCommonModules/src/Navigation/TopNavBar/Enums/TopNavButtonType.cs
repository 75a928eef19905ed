namespace Belrador.Common.Modules.Navigation.TopNavBar.Enums
{
    /// <summary>
    /// The top nav buttons; each type has its own images. The Main names are the program's
    /// buttons, in bar order, and share the value (key, images) of the section they open.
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
        Procedure,
        MainPlayPause = Sequence,
        MainDiagnostics = View,
        MainBenchMark = Method,
        MainReports = Reports,
        MainButton5 = LeakCheck,
        MainSettings = Settings
    }
}
