/*
 * Gives access to the two channel sampling lights held by a UnicardController. Each read or write
 * looks up the LED component by its string name, which ties this class to the controller's
 * component names. GetLED also returns the component itself for a given channel.
 */
using Belrador.SL2.Controllers;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Infrastructure.Models
{
    /// <summary>
    /// Sampling lights for channel 1 and channel 2.
    /// </summary>
    internal sealed class LEDs : ILEDs
    {
        #region Constructors

        internal LEDs(UnicardController controller)
        {
            _Controller = controller;
        }

        #endregion

        #region Fields

        private readonly UnicardController _Controller;

        #endregion

        #region Properties

        public bool IsCH1SamplingLightOn
        {
            get { return _Controller.GetLED("IsCH1SamplingLightOn").Value; }
            set { _Controller.GetLED("IsCH1SamplingLightOn").SetValue(value); }
        }

        public bool IsCH2SamplingLightOn
        {
            get { return _Controller.GetLED("IsCH2SamplingLightOn").Value; }
            set { _Controller.GetLED("IsCH2SamplingLightOn").SetValue(value); }
        }

        #endregion
        
        #region Methods

        public void TurnAllOff()
        {
            IsCH1SamplingLightOn = false;
            IsCH2SamplingLightOn = false;
        }

        /// <summary>
        /// Reads both lights from the controller and returns true if either one is on.
        /// </summary>
        internal bool IsAnyLEDOn()
        {
            return IsCH1SamplingLightOn || 
                   IsCH2SamplingLightOn;
        }

        /// <summary>
        /// Asks the controller to refresh both lights, by name.
        /// </summary>
        public void Refresh()
        {
            _Controller.RefreshComponent("IsCH1SamplingLightOn");
            _Controller.RefreshComponent("IsCH2SamplingLightOn");
        }

        /// <summary>
        /// Channel.One and Channel.Two map to their own lights. Any other value, including None,
        /// falls back to the channel one light.
        /// </summary>
        internal IComponentSetValue<bool> GetLED(Channel channel)
        {
            switch (channel)
            {
                case Channel.One: return _Controller.GetLED("IsCH1SamplingLightOn");
                case Channel.Two: return _Controller.GetLED("IsCH2SamplingLightOn");

                default: return _Controller.GetLED("IsCH1SamplingLightOn");
            }
        }

        #endregion
    }
}
