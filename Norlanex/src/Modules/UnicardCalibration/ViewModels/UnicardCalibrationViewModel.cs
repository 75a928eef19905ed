using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.UnicardCalibration.ViewModels
{
    /// <summary>
    /// Saves the Unicard calibration (the gain and zero setpoints of its sensors) to the
    /// calibration file of the board.
    /// </summary>
    public sealed class UnicardCalibrationViewModel : BelradorViewModelBase
    {
        private readonly Instrument _Instrument;

        internal UnicardCalibrationViewModel(IEventAggregator eventAggregator, Instrument instrument)
            : base(eventAggregator)
        {
            _Instrument = instrument;
            SaveUnicardCalibrationCommand = new BelradorCommand(SaveUnicardCalibrationExecute);
        }

        public BelradorCommand SaveUnicardCalibrationCommand { get; private set; }

        private void SaveUnicardCalibrationExecute(object obj)
        {
            _Instrument.SaveCalibrationData();
        }
    }
}
