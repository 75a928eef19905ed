/*
 * Builds an Instrument from the event aggregator, configuration, override settings and FP
 * calibration, leaving the assembly of its parameters to InstrumentParametersFactory.
 */
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.FPCalibration.Models;
using Prism.Events;
using Norlanex.Modules.Override.Models;

namespace Norlanex.Models.Instruments
{
    /// <summary>
    /// Given an <see cref="IOverrideModel"/>, creates the required <see cref="Instrument"/>.
    /// </summary>
    internal static class InstrumentFactory
    {
        /// <summary>
        /// Comport discovery and the splash-screen status messages happen inside the parameters
        /// factory, before the Instrument constructor runs.
        /// </summary>
        internal static Instrument Create(IEventAggregator eventAggregator, IConfiguration configuration, IOverrideModel overrideModel, IFPCalibration fpCalibration)
        {
            return new Instrument(InstrumentParametersFactory.Create(eventAggregator, configuration, overrideModel, fpCalibration));
        }
    }
}
