/*
 * Pairs the override settings view model, handed in by the tab's creator, with read-only
 * properties for the ports the instrument is using. LoadCurrentComports copies those ports from an
 * Instrument into the Current properties. Their setters are private, so that method is the only
 * way they change, and each change raises PropertyChanged for the view. Until it is called, every
 * Current port reads 0.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Models.Instruments;
using Prism.Events;

namespace Norlanex.Modules.Override.ViewModels
{
    /// <summary>
    /// Override tab: the saved override settings next to the COM ports the instrument opened at
    /// start-up (0 for a device that is not used).
    /// </summary>
    public sealed class TabOverrideViewModel : BelradorViewModelBase
    {
        private byte _CurrentFP1Comport;
        private byte _CurrentFP2Comport;
        private byte _CurrentIMS1Comport;
        private byte _CurrentIMS2Comport;
        private byte _CurrentUnicardComport;
        private byte _CurrentZenoLoggerComport;

        internal TabOverrideViewModel(IEventAggregator eventAggregator, OverrideViewModel overrideViewModel)
            : base(eventAggregator)
        {
            OverrideViewModel = overrideViewModel;
        }

        public OverrideViewModel OverrideViewModel { get; private set; }

        public byte CurrentFP1Comport { get { return _CurrentFP1Comport; } private set { SetProperty(ref _CurrentFP1Comport, value); } }

        public byte CurrentFP2Comport { get { return _CurrentFP2Comport; } private set { SetProperty(ref _CurrentFP2Comport, value); } }

        public byte CurrentIMS1Comport { get { return _CurrentIMS1Comport; } private set { SetProperty(ref _CurrentIMS1Comport, value); } }

        public byte CurrentIMS2Comport { get { return _CurrentIMS2Comport; } private set { SetProperty(ref _CurrentIMS2Comport, value); } }

        public byte CurrentUnicardComport { get { return _CurrentUnicardComport; } private set { SetProperty(ref _CurrentUnicardComport, value); } }

        public byte CurrentZenoLoggerComport { get { return _CurrentZenoLoggerComport; } private set { SetProperty(ref _CurrentZenoLoggerComport, value); } }

        /// <summary>
        /// Reads the ports in use from the instrument's devices.
        /// </summary>
        internal void LoadCurrentComports(Instrument instrument)
        {
            // Both FlowProfessor devices are read without a null check, so the instrument must
            // have both before this runs.
            CurrentFP1Comport = instrument.FlowProfessor1.Comport;
            CurrentFP2Comport = instrument.FlowProfessor2.Comport;
            // A missing rotary valve on either channel shows as port 0, the same value as a device
            // that is not used.
            CurrentIMS1Comport = instrument.CH1RotaryValve?.Comport ?? 0;
            CurrentIMS2Comport = instrument.CH2RotaryValve?.Comport ?? 0;
            // The Unicard and ZenoLogger ports are read straight from the instrument rather than
            // from a device object.
            CurrentUnicardComport = instrument.UnicardComport;
            CurrentZenoLoggerComport = instrument.ZenoLoggerComport;
        }
    }
}
