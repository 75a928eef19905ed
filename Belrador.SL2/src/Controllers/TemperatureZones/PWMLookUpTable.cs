using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Belrador.SL2.Controllers.TemperatureZones
{
    /// <summary>
    /// Maps a heater power byte (0-255) to one of ten repeating 10-step on/off patterns, one per
    /// tier of roughly 10% duty.
    /// </summary>
    internal sealed class PWMLookUpTable
    {
        #region Static Fields

        /// <summary>
        /// Tier Breaks: Each index identifies the maximum PWM pulse of that current tier, and at least one bit of PWM pulses for each tier level cannot be zero
        /// </summary>
        private static readonly byte[] _TierBreaks = new byte[] { 26, 51, 77, 102, 128, 153, 179, 204, 230, 255 };

        /// <summary>
        /// Each pattern has ten slots and its count of true entries sets the duty: _Pulse30 is on 3
        /// of 10 steps, _Pulse100 all 10.
        /// </summary>
        private static readonly bool[] _Pulse10 = new bool[] { true, false, false, false, false, false, false, false, false, false };
        private static readonly bool[] _Pulse20 = new bool[] { true, false, false, false, false, true, false, false, false, false };
        private static readonly bool[] _Pulse30 = new bool[] { true, false, false, true, false, false, true, false, false, false };
        private static readonly bool[] _Pulse40 = new bool[] { true, false, true, false, false, true, false, true, false, false };
        private static readonly bool[] _Pulse50 = new bool[] { true, false, true, false, true, false, true, false, true, false };
        private static readonly bool[] _Pulse60 = new bool[] { true, true, false, true, false, true, false, true, false, true };
        private static readonly bool[] _Pulse70 = new bool[] { true, true, false, true, true, false, true, true, true, false };
        private static readonly bool[] _Pulse80 = new bool[] { true, true, false, true, true, true, true, false, true, true };
        private static readonly bool[] _Pulse90 = new bool[] { true, true, true, true, true, false, true, true, true, true };
        private static readonly bool[] _Pulse100 = new bool[] { true, true, true, true, true, true, true, true, true, true };

        /// <summary>
        /// Order must match _TierBreaks, since the tier index found there selects the pattern here.
        /// </summary>
        private static readonly bool[][] _PulseTablesByTierLevel =
            new bool[][]
                {
                    _Pulse10, _Pulse20, _Pulse30, _Pulse40, _Pulse50,
                    _Pulse60, _Pulse70, _Pulse80, _Pulse90, _Pulse100
                };

        #endregion

        /// <summary>
        /// Holds keys 1 to 255 only; power 0 is never looked up because GetNextPulse returns early
        /// for it.
        /// </summary>
        private readonly ReadOnlyDictionary<byte, bool[]> _PWMTableByPower;

        /// <summary>
        /// Filled by PopulateTables from the constructor, so it must not be read before
        /// construction ends.
        /// </summary>
        private readonly Dictionary<byte, int> _TierLevelByPower = new Dictionary<byte, int>();

        private byte _CurrentPower;

        /// <summary>
        /// Position inside the current 10-step pattern, always 0 to 9 when a pattern is read.
        /// </summary>
        internal int Index { get; private set; }

        internal PWMLookUpTable()
        {
            _PWMTableByPower = PopulateTables();
        }

        /// <summary>
        /// Call once per control step; repeated calls walk the pattern for this power, so a steady
        /// power of 128 gives on, off, on, off and so on.
        /// </summary>
        internal bool GetNextPulse(byte power)
        {
            // The reset check must come before _CurrentPower is overwritten, because it compares
            // old power with new.
            if (DoesIndexNeedToReset(power))
            {
                ResetIndex();
            }

            _CurrentPower = power;

            if (_CurrentPower == 0)
            {
                return false;
            }

            // Index only grows while power is non-zero, so a zero power pauses the pattern rather
            // than advancing it.
            return _PWMTableByPower[power][Index++];
        }

        private bool DoesIndexNeedToReset(byte power)
        {
            // Possible reasons for index reset
            // Index has expired the 10 indexes of a pulse sequence
            // The tier level of CurrentPower and new power are different
            // The previous power value was zero

            if (Index > 9)
            {
                return true;
            }

            // Checked before the zero tests so a steady zero power still returns false here.
            if (_CurrentPower == power)
            {
                return false; // If the power is the same we do not need to reset the index
            }

            if (_CurrentPower == 0)
            {
                return true;
            }

            // Going to zero keeps the index; the next non-zero power after it resets anyway
            // through the check above.
            if (power == 0)
            {
                return false;
            }

            // Both keys are non-zero at this point, so the lookups cannot miss.
            var currentTierValue = _TierLevelByPower[_CurrentPower];
            var nexttierValue = _TierLevelByPower[power];

            // Changing power within a tier, such as 30 to 40, keeps the pattern position so the
            // duty is not broken mid-cycle.
            if (currentTierValue == nexttierValue)
            {
                return false; // If the tier level has not changed then we do not need to reset the index.
            }

            return true;
        }

        private ReadOnlyDictionary<byte, bool[]> PopulateTables()
        {

            var pwmTablesByPower = new Dictionary<byte, bool[]>();
            int currentTier = 0; byte tierBreak = _TierBreaks[currentTier];

            // Moves to the next tier once power passes the current break: 26 is tier 0, 27 is tier
            // 1, 255 is tier 9.
            for (var power = 1; power <= 255; power++)
            {
                // Only one step at a time, which works because every tier covers more than one
                // power value.
                if (power > tierBreak)
                {
                    tierBreak = _TierBreaks[++currentTier];
                }

                _TierLevelByPower.Add((byte)power, currentTier);
                pwmTablesByPower.Add((byte)power, _PulseTablesByTierLevel[currentTier]);
            }

            return new ReadOnlyDictionary<byte, bool[]>(pwmTablesByPower);
        }

        private void ResetIndex()
        {
            Index = 0;
        }
    }
}
