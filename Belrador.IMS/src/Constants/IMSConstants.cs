/*
 * Compile-time defaults for rotary valve control: attempt and cycle limits, delay between
 * attempts, steps per full rotation, backlash offset, and voltage cap and window.
 */
namespace Belrador.IMS.Constants
{
    public static class IMSConstants
    {
        public const byte ROTARY_VALVE_DEFAULT_MAX_ATTEMPTS = 4;
        public const byte ROTARY_VALVE_DEFAULT_MAX_CYCLES = 10;
        public const double ROTARY_VALVE_DEFAULT_ATTEMPT_DELAY_SECS = 5;
        public const int ROTARY_VALVE_DEFAULT_STEPS_PER_FULL_ROTATION = 1_375_000;
        public const double ROTARY_VALVE_DEFAULT_VOLTAGE_CAP = 4.97;
        public const int ROTARY_VALVE_DEFAULT_BACK_LASH_OFFSET = 18_000;
        /// <summary>
        /// Being const, each value is copied into calling assemblies at compile time, so changing
        /// one means rebuilding its callers.
        /// </summary>
        public const double ROTARY_VALVE_DEFAULT_VOLTAGE_WINDOW = 0.07;
    }
}
