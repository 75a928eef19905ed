using System.Configuration;

namespace Norlanex.Properties
{
    /// <summary>
    /// Application settings, read only; both default to false and can be set in Norlanex.exe.config.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _Default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _Default; }
        }

        /// <summary>
        /// Runs without the hardware: every link counts as communicating.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTestMode
        {
            get { return (bool)this["IsTestMode"]; }
        }

        /// <summary>
        /// Diagnostics screens in use: positive-off verification is skipped.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsDiagnosticMode
        {
            get { return (bool)this["IsDiagnosticMode"]; }
        }
    }
}
