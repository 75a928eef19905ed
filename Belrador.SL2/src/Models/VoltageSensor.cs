/*
 * Calibrated double-valued sensor that multiplies each incoming value by ValueMultiple before
 * storing and publishing it.
 */
using Belrador.Common.Functions.Formats.Numerics;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Prism.Events;
using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    internal class VoltageSensor : ComponentCalibration<VoltageSensorEvent, VoltageSensorEventArgs, double>, IVoltageSensorConfig
    {
        #region Constructors

        public VoltageSensor(IEventAggregator eventAggregator, byte boardNumber, string key, string name) : base(eventAggregator, boardNumber, key, name)
        {
            // A multiple of 1.0 leaves readings unchanged until SetValueMultiple is called.
            ValueMultiple = 1.000;
        }

        #endregion

        #region Methods

        public double ValueMultiple { get; private set; }

        /// <summary>
        /// E.g. with ValueMultiple 2.5, SetValue(4) stores 10; changing the multiple later does not
        /// rescale the stored value.
        /// </summary>
        public override bool SetValue(double value)
        {
            return base.SetValue(value * ValueMultiple);
        }

        public void SetValueMultiple(double value)
        {
            ValueMultiple = value;
        }

        #endregion
    }
}
