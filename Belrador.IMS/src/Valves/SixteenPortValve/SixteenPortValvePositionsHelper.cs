namespace Belrador.IMS.Valves.SixteenPortValve
{
    using Belrador.IMS.Enums;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Class <see cref="SixteenPortValvePositionsHelper"/> is used to get voltages,
    /// voltage windows, next and previous positions, etc.
    /// </summary>
    public static class SixteenPortValvePositionsHelper
    {
        #region Fields

        /// <summary>
        /// The voltage of the first target position.
        /// </summary>
        private const double FIRST_POSITION_VOLTAGE = 4.84;

        /// <summary>
        /// The position offset.
        /// </summary>
        private const double POSITION_OFFSET = 0.312;

        /// <summary>
        /// The maximum voltage.
        /// </summary>
        private const double MAX_VOLTAGE = 5.0;

        /// <summary>
        /// The minimum voltage.
        /// </summary>
        private const double MIN_VOLTAGE = 0.0;

        /// <summary>
        /// The voltage window
        /// </summary>
        private const double VOLTAGE_WINDOW = 0.07;

        /// <summary>
        /// The value returned for positions without a voltage.
        /// </summary>
        private const double INVALID_VALUE = -1.0;

        /// <summary>
        /// The ordered positions
        /// </summary>
        private static IList<SixteenPortValvePositions> _OrderedPositions = GetOrderedPositions();

        /// <summary>
        /// The target voltage by position
        /// </summary>
        private static ReadOnlyDictionary<SixteenPortValvePositions, double> _TargetVoltageByPosition = GetTargetVoltageByPosition();

        #endregion Fields
        #region Methods

        /// <summary>
        /// Determines whether the voltage window of the specified position wraps around the voltage range.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns><c>true</c> if the minimum of the voltage window is greater than its maximum; otherwise, <c>false</c>.</returns>
        internal static bool GetDoesVoltageWindowOverlap
            (SixteenPortValvePositions position)
        {
            // Zero and Unknown have no window, because both bounds would be the invalid value, so
            // they are reported as not wrapping.
            if (position == SixteenPortValvePositions.Unknown || position == SixteenPortValvePositions.Zero)
            {
                return false;
            }

            double minVoltage = GetMinVoltageWindow(position);
            double maxVoltage = GetMaxVoltageWindow(position);

            // A window that crosses 0 V or 5 V is folded back into range, leaving min above max.
            // Example: a target of 0.02 gives min 0.02 - 0.07 + 5 = 4.95 and max 0.09.
            if (minVoltage > maxVoltage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zero and Unknown both count as the off position; all sixteen numbered ports count as on.
        /// </summary>
        public static bool GetIsOffPosition
           (SixteenPortValvePositions position)
        {
            if (position == SixteenPortValvePositions.Unknown || position == SixteenPortValvePositions.Zero)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the voltage window minimum.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>System.Double.</returns>
        internal static double GetMinVoltageWindow(SixteenPortValvePositions position)
        {
            if (position == SixteenPortValvePositions.Unknown || position == SixteenPortValvePositions.Zero)
            {
                return INVALID_VALUE;
            }

            // Folds by adding or subtracting the full 5 V range. Example: Sixteen's target 4.84 -
            // 0.312 * 15 = 0.16 gives min 0.09, so this position does not wrap.
            double targetVoltage = GetTargetVoltage(position) - VOLTAGE_WINDOW;
            if (targetVoltage < MIN_VOLTAGE)
            {
                return targetVoltage + MAX_VOLTAGE;
            }
            else if (targetVoltage > MAX_VOLTAGE)
            {
                return targetVoltage - MAX_VOLTAGE;
            }
            else
            {
                return targetVoltage;
            }
        }

        /// <summary>
        /// Gets the voltage window maximum.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>System.Double.</returns>
        internal static double GetMaxVoltageWindow(SixteenPortValvePositions position)
        {
            if (position == SixteenPortValvePositions.Unknown || position == SixteenPortValvePositions.Zero)
            {
                return INVALID_VALUE;
            }

            // Example: One at 4.84 gives max 4.91; it would wrap only if the target exceeded 4.93.
            double targetVoltage = GetTargetVoltage(position) + VOLTAGE_WINDOW;
            if (targetVoltage < MIN_VOLTAGE)
            {
                return targetVoltage + MAX_VOLTAGE;
            }
            else if (targetVoltage > MAX_VOLTAGE)
            {
                return targetVoltage - MAX_VOLTAGE;
            }
            else
            {
                return targetVoltage;
            }
        }

        /// <summary>
        /// Gets the next position.  Only used for Increment/Decrement methods.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <returns>The next position enum</returns>
        public static SixteenPortValvePositions GetNextPosition(SixteenPortValvePositions currentPosition)
        {
            // Zero and Unknown are excluded from the cycle, so stepping from off never selects a
            // port.
            if (currentPosition == SixteenPortValvePositions.Unknown ||
                currentPosition == SixteenPortValvePositions.Zero)
            {
                return SixteenPortValvePositions.Unknown;
            }

            try
            {
                // Sixteen wraps forward to One.
                if (currentPosition.Equals(_OrderedPositions.Last()))
                {
                    return _OrderedPositions.First();
                }
                else
                {
                    int index = _OrderedPositions.IndexOf(currentPosition);

                    return _OrderedPositions[index + 1];
                }
            }
            catch (Exception)
            {
                // Covers any position missing from the ordered list, where IndexOf gives -1, so
                // the method returns Unknown instead of throwing.
                return SixteenPortValvePositions.Unknown;
            }
        }

        /// <summary>
        /// Gets the previous position.  Only used for Increment/Decrement methods.
        /// </summary>
        /// <param name="currentPosition">The current position.</param>
        /// <returns>The previous position enum.</returns>
        public static SixteenPortValvePositions GetPreviousPosition(SixteenPortValvePositions currentPosition)
        {
            if (currentPosition == SixteenPortValvePositions.Unknown || currentPosition == SixteenPortValvePositions.Zero)
            {
                return SixteenPortValvePositions.Unknown;
            }

            try
            {
                // One wraps back to Sixteen.
                if (currentPosition == _OrderedPositions.First())
                {
                    return _OrderedPositions.Last();
                }
                else
                {
                    int index = _OrderedPositions.IndexOf(currentPosition);

                    return _OrderedPositions[index - 1];
                }
            }
            catch (Exception)
            {
                return SixteenPortValvePositions.Unknown;
            }
        }

        /// <summary>
        /// Gets the target voltage from a sixteen port position enum.
        /// </summary>
        /// <param name="position">The sixteen port position enum.</param>
        /// <returns>System.double.</returns>
        public static double GetTargetVoltage(SixteenPortValvePositions position)
        {
            if (position == SixteenPortValvePositions.Unknown || position == SixteenPortValvePositions.Zero)
            {
                return INVALID_VALUE;
            }

            if (_TargetVoltageByPosition.TryGetValue(position, out double value))
            {
                return value;
            }
            else
            {
                // Only reached for an enum value absent from the table, which is filled from every
                // value except Zero and Unknown; this returns 0.0, not the invalid value.
                return 0.0;
            }
        }

        /// <summary>
        /// Calculates the target voltage.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>System.Double.</returns>
        private static double CalculateTargetVoltage(SixteenPortValvePositions position)
        {
            int enumValue = SixteenPortValvePositionsConverter.ConvertToInt32(position);
            // Voltage falls linearly with the port number. Example: One = 4.84, Two = 4.528,
            // Sixteen = 4.84 - 0.312 * 15 = 0.16.
            return FIRST_POSITION_VOLTAGE - POSITION_OFFSET * (enumValue - 1);
        }

        /// <summary>
        /// Gets the ordered <see cref="SixteenPortValvePositions">positions</see>.
        /// </summary>
        /// <returns>IList&lt;SixteenPortValvePositions&gt;.</returns>
        private static IList<SixteenPortValvePositions> GetOrderedPositions()
        {
            // The list order defines the increment and decrement direction; a read-only wrapper
            // keeps the shared static list from being changed.
            return new List<SixteenPortValvePositions>()
            {
                SixteenPortValvePositions.One,
                SixteenPortValvePositions.Two,
                SixteenPortValvePositions.Three,
                SixteenPortValvePositions.Four,
                SixteenPortValvePositions.Five,
                SixteenPortValvePositions.Six,
                SixteenPortValvePositions.Seven,
                SixteenPortValvePositions.Eight,
                SixteenPortValvePositions.Nine,
                SixteenPortValvePositions.Ten,
                SixteenPortValvePositions.Eleven,
                SixteenPortValvePositions.Twelve,
                SixteenPortValvePositions.Thirteen,
                SixteenPortValvePositions.Fourteen,
                SixteenPortValvePositions.Fifteen,
                SixteenPortValvePositions.Sixteen,
            }.AsReadOnly();
        }

        /// <summary>
        /// Gets the target voltage by position.
        /// </summary>
        /// <returns>System.Collections.ObjectModel.ReadOnlyDictionary&lt;IMS.Enums.SixteenPortValvePositions, System.Double&gt;.</returns>
        private static ReadOnlyDictionary<SixteenPortValvePositions, double> GetTargetVoltageByPosition()
        {
            Dictionary<SixteenPortValvePositions, double> voltageByPosition = new Dictionary<SixteenPortValvePositions, double>();
            // Built once by the static initializer. This depends on field order: _OrderedPositions
            // is declared first, and the constants are compile-time values, so they are available
            // here.
            foreach (SixteenPortValvePositions position in Enum.GetValues(typeof(SixteenPortValvePositions)))
            {
                if (!position.Equals(SixteenPortValvePositions.Unknown) && !position.Equals(SixteenPortValvePositions.Zero))
                {
                    voltageByPosition.Add(position, CalculateTargetVoltage(position));
                }
            }

            return new ReadOnlyDictionary<SixteenPortValvePositions, double>(voltageByPosition);
        }

        #endregion Methods
    }
}
