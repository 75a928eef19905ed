namespace Belrador.IMS.Valves
{
    using System;
    using Belrador.IMS.Controllers;
    using Belrador.IMS.Enums;
    using Belrador.IMS.Valves.EightPortValve;
    using Belrador.IMS.Valves.SixteenPortValve;
    using Belrador.IMS.Valves.ValveParametersBase;

    /// <summary>
    /// <para>
    /// The <see cref="ValveParametersFactory" /> static class.  Creates parameters
    /// for the valves.
    /// </para>
    /// </summary>
    public static class ValveParametersFactory
    {
        /// <summary>
        /// Creates the specified <see cref="ValveParametersModelBase" />.
        /// </summary>
        /// <param name="valveControllerType">Type of the valve controller.</param>
        /// <param name="controller">The <see cref="IMSController">IMS Controller</see></param>
        /// <param name="maxAttempts">The maximum attempts count to move the rotary valve.</param>
        /// <param name="attemptDelaySecs">The attempt delay in seconds to retry to move the rotary valve if it fails.</param>
        /// <param name="stepsPerFullRotation">The number of steps per full rotation.</param>
        /// <param name="voltageCap">The voltage cap.</param>
        /// <param name="name">The string name of the valve for error logs.</param>
        /// <param name="logDirectory">The log directory for error logs.</param>
        /// <returns>ValveParametersModelBase.</returns>
        public static ValveParametersModelBase Create(ValveControllerType valveControllerType,
            IMSController controller,
            byte maxAttempts = 4,
            double attemptDelaySecs = 5.0,
            int stepsPerFullRotation = 1375000,
            double voltageCap = 4.97,
            string name = null,
            string logDirectory = @"C:\SmartLabs\Data\ErrorLogs\")
        {
            // Whitespace-only names count as missing, so error logs always carry at least the
            // controller type name.
            if (string.IsNullOrWhiteSpace(name))
            {
                name = valveControllerType.ToString();
            }

            // Only eight and sixteen port types produce parameters; every other controller type
            // returns null and callers must handle it.
            switch (valveControllerType)
            {
                case ValveControllerType.EightPort:
                    return ValveParametersFactory.CreateEightPortValveParameters(name, controller, logDirectory, maxAttempts, attemptDelaySecs, stepsPerFullRotation, voltageCap);

                case ValveControllerType.SixteenPort:
                    return ValveParametersFactory.CreateSixteenPortValveParameters(name, controller, logDirectory, maxAttempts, attemptDelaySecs, stepsPerFullRotation, voltageCap);

                default:
                    return null;
            }
        }

        private static ValveParametersModelBase CreateEightPortValveParameters(string name,
            IMSController controller,
            string logDirectory,
            byte maxAttempts = 4,
            double attemptDelaySecs = 5.0,
            int stepsPerFullRotation = 1375000,
            double voltageCap = 4.97)
        {
            // VoltageWindow is never set here, so it stays at 0.0 for parameters built by this
            // factory.
            return new EightPortValveParametersModel(name, controller, logDirectory)
            {
                MaxAttemptsCount = maxAttempts,
                AttemptDelay = TimeSpan.FromSeconds(attemptDelaySecs),
                StepsPerFullRotation = stepsPerFullRotation,
                VoltageCap = voltageCap
            };
        }

        private static ValveParametersModelBase CreateSixteenPortValveParameters(string name,
            IMSController controller,
            string logDirectory,
            byte maxAttempts = 4,
            double attemptDelaySecs = 5.0,
            int stepsPerFullRotation = 1375000,
            double voltageCap = 4.97)
        {
            // Same defaults as the eight port case, so the two valve types differ only by model
            // type. VoltageWindow also stays at 0.0.
            return new SixteenPortValveParametersModel(name, controller, logDirectory)
            {
                MaxAttemptsCount = maxAttempts,
                AttemptDelay = TimeSpan.FromSeconds(attemptDelaySecs),
                StepsPerFullRotation = stepsPerFullRotation,
                VoltageCap = voltageCap
            };
        }
    }
}
