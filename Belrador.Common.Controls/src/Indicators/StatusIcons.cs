namespace Belrador.Common.Controls.Indicators
{
    /// <summary>
    /// The states a status indicator can show.
    /// </summary>
    public enum StatusIcons
    {
        Unknown,
        Online,
        Offline,
        OutSwitch,
        Ok,
        Warning,
        InProgress
    }
}
