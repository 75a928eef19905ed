using System.Globalization;
using System.Resources;

namespace Norlanex.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx (embedded as Norlanex.Properties.Resources.resources).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return _ResourceManager ?? (_ResourceManager = new ResourceManager("Norlanex.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Calibration file of Unicard board 20 (CalibrationCollections XML).
        /// </summary>
        internal static string Unicard20
        {
            get { return ResourceManager.GetString("Unicard20", Culture); }
        }
    }
}
