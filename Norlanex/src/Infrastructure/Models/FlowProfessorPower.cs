/*
 * Switches the Flow Professor's power through the instrument's power-reset binary output, where an
 * active output means the power is off. It also counts how many times the power has been turned
 * off.
 */
using Prism.Mvvm;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Models.Instruments;

namespace Norlanex.Infrastructure.Models
{
    internal class FlowProfessorPower : BindableBase, IFPPower
    {
        #region Constructors

        internal FlowProfessorPower(Instrument1900 instrument)
        {
            _BinaryOuts = instrument.BinaryOuts;
        }

        #endregion

        #region Fields

        private readonly BinaryOuts _BinaryOuts;

        private int _ResetCounter;

        #endregion

        #region Properties

        public bool IsOn
        {
            // Inverted: the power is on exactly when the reset output is not set.
            get { return !_BinaryOuts.IsPowerResetOn; }
        }

        public int ResetCounter
        {
            get => _ResetCounter;
            private set => SetProperty(ref _ResetCounter, value);
        }

        #endregion

        #region Methods

        public void TurnOff()
        {
            _BinaryOuts.IsPowerResetOn = true;
            // Incremented through SetProperty, so bound views get a change notification. TurnOn
            // leaves the count alone.
            ResetCounter++;
        }

        public void TurnOn()
        {
            _BinaryOuts.IsPowerResetOn = false;
        }

        #endregion
    }
}
