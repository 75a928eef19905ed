/*
 * Describes canister VolumeTypes values with a label for display, a custom-size test and two
 * milliliter figures. GetMaskedVolumeML and GetTrueVolumeML both go through GetMilliliters, whose
 * flag picks one of two private lookup tables. The masked table holds the size named on the label,
 * and the true table holds the volume the code treats as actual. A Custom volume gets 0 from
 * either table, so its size is not known here.
 */
using Belrador.Common.Enums;

namespace Belrador.Common.Extensions
{
    public static class VolumeTypesExtensions
    {
        /// <summary>
        /// Canister1_4L and Canister1_4LREV2 share the label "1.4 Liter", so the text cannot tell
        /// them apart. An undefined value gives "Error" rather than the "None" used by the unit
        /// extensions.
        /// </summary>
        public static string GetDisplayName(this VolumeTypes volume)
        {
            switch (volume)
            {
                case VolumeTypes.Canister100mL:
                    return "100 mL";

                case VolumeTypes.Canister450mL:
                    return "450 mL";

                case VolumeTypes.Canister600mL:
                    return "600 mL";

                case VolumeTypes.Canister1L:
                    return "1 Liter";

                case VolumeTypes.Canister1_4L:
                    return "1.4 Liter";

                case VolumeTypes.Canister2_7L:
                    return "2.7 Liter";

                case VolumeTypes.Canister3_2L:
                    return "3.2 Liter";

                case VolumeTypes.Canister6L:
                    return "6 Liter";

                case VolumeTypes.Canister15L:
                    return "15 Liter";

                case VolumeTypes.Custom:
                    return "Custom";
                case VolumeTypes.Canister1_4LREV2:
                    return "1.4 Liter";

                default:
                    return "Error";
            }
        }

        public static bool IsCustom(this VolumeTypes volume)
        {
            if (volume == VolumeTypes.Custom)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the nominal size, e.g. Canister3_2L gives 3200.
        /// </summary>
        public static double GetMaskedVolumeML(this VolumeTypes volume)
        {
            return volume.GetMilliliters(true);
        }

        /// <summary>
        /// Differs from the masked figure for only two values: Canister1_4L gives 1290 instead of
        /// 1400, and Canister3_2L gives 3000 instead of 3200. Canister1_4LREV2 gives 1400 in both.
        /// </summary>
        public static double GetTrueVolumeML(this VolumeTypes volume)
        {
            return volume.GetMilliliters();
        }

        /// <summary>
        /// Custom has no case here and falls to the default 0, as does any undefined value; the
        /// true table below behaves the same.
        /// </summary>
        private static double GetMaskedVolumeMLInternal(this VolumeTypes volume)
        {
            switch (volume)
            {
                case VolumeTypes.Canister100mL:
                    return 100;

                case VolumeTypes.Canister450mL:
                    return 450;

                case VolumeTypes.Canister600mL:
                    return 600;

                case VolumeTypes.Canister1L:
                    return 1000;

                case VolumeTypes.Canister1_4L:
                    return 1400;

                case VolumeTypes.Canister2_7L:
                    return 2700;

                case VolumeTypes.Canister3_2L:
                    return 3200;

                case VolumeTypes.Canister6L:
                    return 6000;

                case VolumeTypes.Canister15L:
                    return 15000;
                case VolumeTypes.Canister1_4LREV2:
                    return 1400;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Single switch point, so the two public methods stay one-line calls; isMasked false, the
        /// default, selects the true table.
        /// </summary>
        private static double GetMilliliters(this VolumeTypes volume, bool isMasked = false)
        {
            return isMasked ? volume.GetMaskedVolumeMLInternal() : volume.GetTrueVolumeMLInternal();
        }

        private static double GetTrueVolumeMLInternal(this VolumeTypes volume)
        {
            switch (volume)
            {
                case VolumeTypes.Canister100mL:
                    return 100;

                case VolumeTypes.Canister450mL:
                    return 450;

                case VolumeTypes.Canister600mL:
                    return 600;

                case VolumeTypes.Canister1L:
                    return 1000;

                case VolumeTypes.Canister1_4L:
                    return 1290;

                case VolumeTypes.Canister2_7L:
                    return 2700;

                case VolumeTypes.Canister3_2L:
                    return 3000;

                case VolumeTypes.Canister6L:
                    return 6000;

                case VolumeTypes.Canister15L:
                    return 15000;
                case VolumeTypes.Canister1_4LREV2:
                    return 1400;

                default:
                    return 0;
            }
        }
    }
}
