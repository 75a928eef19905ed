/*
 * Supplies the BiQuad base with lowpass coefficients computed from its Frequency, SampleRate and Q
 * properties.
 */
using Belrador.Common.Modules.DSP.Base;
using System;

namespace Belrador.Common.Modules.DSP
{
	public class LowpassFilter : BiQuad
	{
		#region Constructor

		public LowpassFilter(int sampleRate, double frequency) : base(sampleRate, frequency)
		{
		}

		#endregion Constructor

		#region Protected Methods

		protected override void CalculateBiQuadCoefficients()
		{
			// Prewarped cutoff tan(pi * f / fs); for example f = fs / 4 gives 1.0.
			double gain = Math.Tan(Math.PI * Frequency / SampleRate);

			// Normalizing factor that scales A0, and through it A1 and A2, as well as B1 and B2.
			double b0 = 1.0f / (1.0f + gain / Q + gain * gain);

			A0 = gain * gain * b0;

			A1 = 2.0f * A0;

			A2 = A0;

			B1 = 2 * (gain * gain - 1) * b0;

			B2 = (1 - gain / Q + gain * gain) * b0;
		}

		#endregion Protected Methods
	}
}
