/*
 * Creates override models: an empty one with every port 0 and every override off, and a filled
 * sample for the designer.
 */
namespace Norlanex.Modules.Override.Models
{
    internal static class OverrideModelFactory
    {
        internal static OverrideModel CreateEmptyModel()
        {
            var model = new OverrideModel();
            // A new model already has 0 and false in every field, so this call only makes the
            // empty state explicit.
            model.SetDefaultValues();
            return model;
        }

        /// <summary>
        /// Sample ports for the designer.
        /// </summary>
        internal static OverrideModel CreateDesignTimeModel()
        {
            // Only the FP flag is set; the other devices get sample ports but their override flags
            // stay false.
            return new OverrideModel
            {
                FP1Comport = 3,
                FP2Comport = 4,
                IMS1Comport = 5,
                IMS2Comport = 6,
                UnicardComport = 7,
                ZenoLoggerComport = 8,
                IsFPOverrideEnabled = true
            };
        }
    }
}
