/*
 * Exposes the sampling LED states, which are read by name from the LED components that the base
 * class keeps for ILEDs.
 */
using Belrador.SL2.ViewModels.Base;
using Belrador.SLX.Events;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Interfaces;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class LEDsViewModel : ComponentsViewModelBase<LEDEvent, LEDEventArgs, bool>, ILEDs
    {
        #region Constructors

        public LEDsViewModel()
        {
            if (IsDesignTime) { }
        }

        internal LEDsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator, typeof(ILEDs), false)
        {
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Each access reads the current component value; nothing is cached here.
        /// </summary>
        public bool IsCH1SamplingLightOn => GetComponent("IsCH1SamplingLightOn").Value;

        public bool IsCH2SamplingLightOn => GetComponent("IsCH2SamplingLightOn").Value;

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Channel.Two maps to the CH2 light, and every other channel value, not just Channel.One,
        /// maps to the CH1 light.
        /// </summary>
        public bool GetIsCHSamplingLightOn(Channel channel) =>

            channel == Channel.Two ? IsCH2SamplingLightOn

            : IsCH1SamplingLightOn;

        #endregion Methods
    }
}
