/*
 * Gathers the shared objects needed at startup. It creates one ViewModels set on the given event
 * aggregator, takes the current paths, and builds an instrument from shallow clones of the
 * configuration, override and calibration models held by those view models.
 */
using Belrador.Common.Directories;
using Norlanex.Infrastructure.Directories;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Models
{
    internal sealed class BootUpParameters
    {
        internal IEventAggregator EventAggregator { get; set; }

        internal Instrument Instrument { get; set; }

        internal ViewModels ViewModels { get; set; }

        internal IPaths Paths { get; set; }
    }

    internal static class BootUpParametersFactory
    {
        #region Constructors

        /// <summary>
        /// The view models have to exist before the instrument because the instrument is built from
        /// clones of their underlying models. The same aggregator is handed to both.
        /// </summary>
        internal static BootUpParameters Create(IEventAggregator eventAggregator)
        {
            ViewModels _ViewModels = new ViewModels(eventAggregator);

            return new BootUpParameters()
            {
                EventAggregator = eventAggregator,

                Paths = Paths.Current,

                Instrument = InstrumentFactory.Create(eventAggregator,
                                                        _ViewModels.ConfigurationViewModel.ShallowCloneOfUnderLyingModel(),
                                                        _ViewModels.OverrideViewModel.ShallowCloneOfUnderLyingModel(),
                                                        _ViewModels.FPCalibrationViewModel.ShallowCloneOfUnderLyingModel()),

                ViewModels = _ViewModels,
            };
        }

        #endregion
    }
}
