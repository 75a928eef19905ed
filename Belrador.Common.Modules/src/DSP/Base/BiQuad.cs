using System;

namespace Belrador.Common.Modules.DSP.Base
{
    /// <summary>
    /// Second-order (biquad) IIR filter: y = A0·x + A1·x1 + A2·x2 − B1·y1 − B2·y2, where x1, x2 and
    /// y1, y2 are the previous inputs and outputs. Derived filters set the coefficients; the state
    /// is kept in double so a steady input settles at its own value.
    /// </summary>
    public abstract class BiQuad
    {
        #region Fields

        private double _X1;
        private double _X2;
        private double _Y1;
        private double _Y2;

        #endregion Fields

        #region Constructor

        public BiQuad(int sampleRate, double frequency)
        {
            SampleRate = sampleRate;
            Frequency = frequency;

            CalculateBiQuadCoefficients();
        }

        #endregion Constructor

        #region Properties

        public double Frequency { get; }

        /// <summary>
        /// Quality factor; 1/√2 gives the flat (Butterworth) response.
        /// </summary>
        public double Q { get; } = 1 / Math.Sqrt(2);

        public int SampleRate { get; }

        protected double A0 { get; set; }

        protected double A1 { get; set; }

        protected double A2 { get; set; }

        protected double B1 { get; set; }

        protected double B2 { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Filters one sample and returns the filtered value.
        /// </summary>
        public float Process(float input)
        {
            double output = A0 * input + A1 * _X1 + A2 * _X2 - B1 * _Y1 - B2 * _Y2;

            _X2 = _X1;
            _X1 = input;
            _Y2 = _Y1;
            _Y1 = output;

            return (float)output;
        }

        protected abstract void CalculateBiQuadCoefficients();

        #endregion Methods
    }
}
