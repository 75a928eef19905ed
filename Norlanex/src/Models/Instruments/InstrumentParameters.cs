/*
 * Holds the values handed to the Instrument constructor: Unicard controller settings, comports,
 * configuration, event aggregator, FP calibration and serial number; the internal setters limit
 * filling it to this assembly.
 */
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Modules.Configuration.Models;
using Belrador.SL2.Controllers;
using Norlanex.Modules.FPCalibration.Models;
using Prism.Events;

namespace Norlanex.Models.Instruments
{
    public sealed class InstrumentParameters
    {
        internal IUnicardControllerParameters UnicardParameters { get; set; }
        internal IComports Comports { get; set; }
        internal IConfiguration Configuration { get; set; }
        internal IEventAggregator EventAggregator { get; set; }
        internal IFPCalibration FPCalibration { get; set; }
        internal string SerialNumber { get; set; }
    }
}
