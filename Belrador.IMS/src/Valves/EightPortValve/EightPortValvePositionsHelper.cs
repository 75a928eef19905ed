/*
 * Maps the eight-port rotary valve's sixteen whole and half positions to target voltages and steps
 * through them as a ring. A single ordered list drives both the neighbour lookups and a voltage
 * table built once when the type initializes. Each entry in that table sits 0.3125 V below the
 * previous one, starting at 4.9375. Tolerance windows of ±0.07 V around each target are folded
 * back into 0–5 V, so a window near the top can wrap past 5 V to just above 0 V. Unknown returns
 * sentinel values instead of being looked up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Belrador.IMS.Enums;

namespace Belrador.IMS.Valves.EightPortValve
{
    public static class EightPortValvePositionsHelper
    {
        private const double FIRST_POSITION_VOLTAGE = 4.9375;
        private const double MAX_VOLTAGE = 5;
        private const double MIN_VOLTAGE = 0;
        private const double POSITION_OFFSET = 0.3125;
        private const double VOLTAGE_WINDOW = 0.070;

        /// <summary>
        /// This must stay declared before _TargetVoltageByPosition: static initializers run in
        /// textual order, and GetTargetVoltageByPosition iterates this list, so swapping the two
        /// would make that loop see null.
        /// </summary>
        private static IList<EightPortValvePositions> _OrderedPositions = GetOrderedPositionList();

        private static ReadOnlyDictionary<EightPortValvePositions, double> _TargetVoltageByPosition =
            GetTargetVoltageByPosition();

        /// <summary>
        /// Steps one entry back in ring order, e.g. TwoDotFive gives Two; Zero, the first entry,
        /// wraps round to Eight.
        /// </summary>
        public static EightPortValvePositions GetHalfPositionBack(EightPortValvePositions currentPosition)
        {
            if (currentPosition == EightPortValvePositions.Unknown)
            {
                return EightPortValvePositions.Unknown;
            }

            if (currentPosition == _OrderedPositions.First())
            {
                return _OrderedPositions.Last();
            }

            var currentIndex = _OrderedPositions.IndexOf(currentPosition);

            return _OrderedPositions[currentIndex - 1];
        }

        /// <summary>
        /// Only the eight whole-numbered ports return false; Zero, every half position, Unknown and
        /// any other value count as off.
        /// </summary>
        public static bool GetIsOffPosition(EightPortValvePositions position)
        {
            switch (position)
            {
                case EightPortValvePositions.One:
                case EightPortValvePositions.Two:
                case EightPortValvePositions.Three:
                case EightPortValvePositions.Four:
                case EightPortValvePositions.Five:
                case EightPortValvePositions.Six:
                case EightPortValvePositions.Seven:
                case EightPortValvePositions.Eight:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Mirror of GetHalfPositionBack: One gives OneDotFive, and Eight, the last entry, wraps
        /// round to Zero.
        /// </summary>
        public static EightPortValvePositions GetHalfPositionForward(EightPortValvePositions currentPosition)
        {
            if (currentPosition == EightPortValvePositions.Unknown)
            {
                return EightPortValvePositions.Unknown;
            }

            if (currentPosition == _OrderedPositions.Last())
            {
                return _OrderedPositions.First();
            }

            var currentIndex = _OrderedPositions.IndexOf(currentPosition);

            return _OrderedPositions[currentIndex + 1];
        }

        /// <summary>
        /// Unknown gives -1 and a position absent from the table gives 0, so neither case throws.
        /// </summary>
        public static double GetTargetVoltage(EightPortValvePositions position)
        {
            if (position == EightPortValvePositions.Unknown)
            {
                return -1;
            }

            double voltage;

            if (_TargetVoltageByPosition.TryGetValue(position, out voltage))
            {
                return voltage;
            }

            return 0;
        }

        /// <summary>
        /// Lower bound of the tolerance window, shifted by 5 V if it leaves the range; Eight gives
        /// 0.25 − 0.07 = 0.18, which needs no shift.
        /// </summary>
        internal static double GetMinVoltageWindow(EightPortValvePositions position)
        {
            if (position == EightPortValvePositions.Unknown)
            {
                return -1;
            }

            var minNumber = GetTargetVoltage(position) - VOLTAGE_WINDOW;

            if (minNumber < 0)
            {
                return minNumber + MAX_VOLTAGE;
            }
            if (minNumber > MAX_VOLTAGE)
            {
                return minNumber - MAX_VOLTAGE;
            }

            return minNumber;
        }

        /// <summary>
        /// True when the folded window straddles the 5 V/0 V seam, which shows up as the lower
        /// bound exceeding the upper; Zero has min 4.8675 and max 5.0075 − 5 = 0.0075, so it
        /// reports true.
        /// </summary>
        internal static bool GetDoesVoltageWindowOverlap(EightPortValvePositions position)
        {
            if (position == EightPortValvePositions.Unknown)
            {
                return false;
            }

            var minNumber = GetMinVoltageWindow(position);
            var maxNumber = GetMaxVoltageWindow(position);

            if (minNumber > maxNumber)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Upper bound of the tolerance window, folded the same way, so Zero's 5.0075 becomes
        /// 0.0075.
        /// </summary>
        internal static double GetMaxVoltageWindow(EightPortValvePositions position)
        {
            if (position == EightPortValvePositions.Unknown)
            {
                return -1;
            }

            var maxNumber = GetTargetVoltage(position) + VOLTAGE_WINDOW;

            if (maxNumber < 0)
            {
                return maxNumber + MAX_VOLTAGE;
            }
            if (maxNumber > MAX_VOLTAGE)
            {
                return maxNumber - MAX_VOLTAGE;
            }

            return maxNumber;
        }

        /// <summary>
        /// The position here is 1-based: 1 gives 4.9375 and 16 gives 4.9375 − 0.3125 × 15 = 0.25.
        /// </summary>
        private static double CalculateTargetVoltage(int position)
        {
            return FIRST_POSITION_VOLTAGE - POSITION_OFFSET * (position - 1);
        }

        /// <summary>
        /// This order defines both the ring used for stepping and every target voltage, so
        /// inserting or moving an entry shifts the voltage of every later position.
        /// </summary>
        private static IList<EightPortValvePositions> GetOrderedPositionList()
        {
            return new List<EightPortValvePositions>
                   {
                       EightPortValvePositions.Zero,
                       EightPortValvePositions.One,
                       EightPortValvePositions.OneDotFive,
                       EightPortValvePositions.Two,
                       EightPortValvePositions.TwoDotFive,
                       EightPortValvePositions.Three,
                       EightPortValvePositions.ThreeDotFive,
                       EightPortValvePositions.Four,
                       EightPortValvePositions.FourDotFive,
                       EightPortValvePositions.Five,
                       EightPortValvePositions.FiveDotFive,
                       EightPortValvePositions.Six,
                       EightPortValvePositions.SixDotFive,
                       EightPortValvePositions.Seven,
                       EightPortValvePositions.SevenDotFive,
                       EightPortValvePositions.Eight
                   }.AsReadOnly();
        }

        private static ReadOnlyDictionary<EightPortValvePositions, double> GetTargetVoltageByPosition()
        {
            var voltageByPosition = new Dictionary<EightPortValvePositions, double>();
            // count is incremented before use, so the first entry, Zero, gets
            // CalculateTargetVoltage(1) = 4.9375, One gets 4.625, and Eight gets 0.25; a duplicate
            // entry would make Add throw.
            var count = 0;

            foreach (var position in _OrderedPositions)
            {
                if (position.Equals(EightPortValvePositions.Unknown))
                {
                    continue;
                }

                count++;
                voltageByPosition.Add(position, CalculateTargetVoltage(count));
            }

            return new ReadOnlyDictionary<EightPortValvePositions, double>(voltageByPosition);
        }
    }
}
