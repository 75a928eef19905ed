/*
 * Builds LowpassFilter instances from a sampling interval in seconds. The interval becomes an
 * integer samples-per-hour rate, and the cutoff is a fraction of that rate, capped at half the
 * rate. The seeded variants then feed a constant value through the new filter before returning it.
 * The partial variant runs exactly five samples. The full variant keeps feeding until the output
 * has matched the input twenty times. A zero or negative seed skips seeding in both cases.
 */
using System;

namespace Belrador.Common.Modules.DSP
{
	public static class LowPassFilterFactory
	{
		#region Private Fields

		private const double DEFAULT_FREQUENCY_PERCENT = 0.05;

		private const int PARTIAL_SEED_COUNT = 5;

		private const int RATE_PER_HOUR_SECS = 3600;

		#endregion Private Fields

		#region Public Methods

		public static LowpassFilter CreateLowPassFilter(double sampleIntervalSecs, double frequencyPercent = DEFAULT_FREQUENCY_PERCENT)
		{
			return BuildLowpassFilter(sampleIntervalSecs, frequencyPercent);
		}

		public static LowpassFilter CreatePartiallySeededLowPassFilter(double sampleIntervalSecs, double seedFlowRate, double frequencyPercent = DEFAULT_FREQUENCY_PERCENT)
		{
			LowpassFilter lowPassFilter = BuildLowpassFilter(sampleIntervalSecs, frequencyPercent);

			PartiallySeedLowPassFilter(lowPassFilter, seedFlowRate);

			return lowPassFilter;
		}

		public static LowpassFilter CreateSeededLowPassFilter(double sampleIntervalSecs, double seedFlowRate, double frequencyPercent = DEFAULT_FREQUENCY_PERCENT)
		{
			LowpassFilter lowPassFilter = BuildLowpassFilter(sampleIntervalSecs, frequencyPercent);

			SeedLowPassFilter(lowPassFilter, seedFlowRate);

			return lowPassFilter;
		}

		#endregion Public Methods

		#region Private Methods

		private static LowpassFilter BuildLowpassFilter(double sampleIntervalSecs, double frequencyPercent)
		{
			int sampleRate = GetSampleRate(sampleIntervalSecs);
			double frequency = GetFrequency(sampleRate, frequencyPercent);

			return new LowpassFilter(sampleRate, frequency);
		}

		private static double GetFrequency(int sampleRate, double frequencyPercent)
		{
			// Example: a 60 s interval gives rate 60, and the default 0.05 gives a 3.0 cutoff,
			// below the Nyquist limit of 30.
			double frequency = sampleRate * frequencyPercent;
			double nyquistFrequency = sampleRate / 2.0;

			// Only a frequencyPercent above 0.5 can reach this clamp.
			if (frequency > nyquistFrequency)
			{
				return nyquistFrequency;
			}

			return frequency;
		}

		/// <summary>
		/// Converts seconds per sample to samples per hour; Convert.ToInt32 rounds to nearest, so a
		/// 7 s interval gives 514.29, which becomes 514.
		/// </summary>
		private static int GetSampleRate(double sampleIntervalSecs)
		{
			double ratePerMinute = RATE_PER_HOUR_SECS;

			//An hour or more between samples
			if (sampleIntervalSecs > ratePerMinute)
			{
				// Intervals longer than 3600 s and non-positive ones both map to 1, so the rate is
				// never 0 and the division below never divides by zero.
				return 1;
			}

			//No usable interval
			if (sampleIntervalSecs <= 0)
			{
				return 1;
			}

			//Sample rate is the number of samples per hour, so divide RATE_PER_HOUR_SECS by the sampleIntervalSecs
			return Convert.ToInt32(ratePerMinute / sampleIntervalSecs);
		}

		private static void PartiallySeedLowPassFilter(LowpassFilter lowPassFilter, double seedFlowRate)
		{
			if (seedFlowRate <= 0)
			{
				return;
			}

			float seedValue = Convert.ToSingle(seedFlowRate);

			// Pushes the same value through Process PARTIAL_SEED_COUNT times, discarding the
			// outputs.
			for (int i = 0; i < PARTIAL_SEED_COUNT; i++)
			{
				lowPassFilter.Process(seedValue);
			}
		}

		private static void SeedLowPassFilter(LowpassFilter lowPassFilter, double seedFlowRate)
		{
			if (seedFlowRate <= 0)
			{
				return;
			}

			float seedValue = Convert.ToSingle(seedFlowRate);

			int count = 0;
			int trialAndError = 0;
			// Ends only after twenty outputs exactly equal the float seed value, counted whether
			// or not the matches are consecutive.
			while (count < 20)
			{
				trialAndError++;
				if (lowPassFilter.Process(seedValue) == seedValue)
				{
					count++;
				}
			}
		}

		#endregion Private Methods
	}
}
