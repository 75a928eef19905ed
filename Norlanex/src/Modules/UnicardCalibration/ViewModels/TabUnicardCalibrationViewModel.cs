using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core;
using Norlanex.Models.Instruments;
using Norlanex.Modules.PositionSensorCalibration.ViewModels;

namespace Norlanex.Modules.UnicardCalibration.ViewModels
{
    /// <summary>
    /// UNICARD CAL tab: the position sensor calibration of the channel's pressure sensors, which
    /// saves through the Unicard calibration save when it ends.
    /// </summary>
    public sealed class TabUnicardCalibrationViewModel : BelradorViewModelBase
    {
        internal TabUnicardCalibrationViewModel(CoreChannel core, Instrument instrument)
            : base(core.EventAggregator)
        {
            UnicardCalibrationViewModel = new UnicardCalibrationViewModel(core.EventAggregator, instrument);
            PositionSensorCalibrationViewModel = new PositionSensorCalibrationViewModel(core, instrument.PressureSensors,
                instrument.GetFlowProfessor(core.Channel), UnicardCalibrationViewModel.SaveUnicardCalibrationCommand);
        }

        public PositionSensorCalibrationViewModel PositionSensorCalibrationViewModel { get; private set; }

        public UnicardCalibrationViewModel UnicardCalibrationViewModel { get; private set; }
    }
}
