/*
 * Settings for one heater: whether its controller is enabled, plus three numeric values C1, C2 and
 * C3 that default to 300, 50 and 5. Every setter is private and no method changes them, so the
 * values are fixed once constructed.
 */
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Models
{
    public class HeaterConfig : IHeaterConfig
    {
        public HeaterConfig(
            bool isControllerEnabled,
            double c1 = 300,
            double c2 = 50,
            double c3 = 5
            )
        {
            IsControllerEnabled = isControllerEnabled;
            C1 = c1;
            C2 = c2;
            C3 = c3;
        }


        /// <summary>
        /// Gets a value indicating whether the controller has been enabled.
        /// </summary>
        public bool IsControllerEnabled { get; private set; }

        public double C1 { get; private set; }

        public double C2 { get; private set; }

        public double C3 { get; private set; }

    }
}
