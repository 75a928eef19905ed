namespace Belrador.IMS.Valves.ValveParametersBase
{
    using System;
    using Belrador.IMS.Controllers;

    /// <summary>
    /// Represents the base parameters used in all of the rotary valves.
    /// </summary>
    public abstract class ValveParametersModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValveParametersModelBase"/> class.
        /// </summary>
        /// <param name="name">The name of the valve.</param>
        /// <param name="controller">The <see cref="IMSController">IMS Controller</see>.</param>
        /// <param name="logDirectory">The log directory for error logging.</param>
        public ValveParametersModelBase(string name,
            IMSController controller,
            string logDirectory = @"C:\SmartLabs\Data\ErrorLogs\")
        {
            // Name, controller and log directory are fixed at construction; the numeric tuning
            // values stay settable afterwards. No argument is null-checked.
            Name = name;
            IMSController = controller;
            LogDirectory = logDirectory;
        }

        /// <summary>
        /// Gets or sets the attempt delay.
        /// </summary>
        /// <value>The attempt delay.</value>
        public TimeSpan AttemptDelay { get; set; }

        /// <summary>
        /// Gets the IMS controller.
        /// </summary>
        /// <value>The IMS controller.</value>
        public IMSController IMSController { get; }

        /// <summary>
        /// Gets the log directory.
        /// </summary>
        /// <value>The log directory.</value>
        public string LogDirectory { get; }

        /// <summary>
        /// Gets or sets a value indicating the maximum attempts count.
        /// </summary>
        /// <value>
        /// The maximum attempts count.
        /// </value>
        public byte MaxAttemptsCount { get; set; }

        /// <summary>
        /// Gets a valve's name.
        /// This is used mainly for error logging.
        /// </summary>
        /// <value>The name of the valve.</value>
        public string Name { get; }

        /// <summary>
        /// Gets or sets the number of steps per full rotation.
        /// </summary>
        /// <value>The steps per full rotation.</value>
        public int StepsPerFullRotation { get; set; }

        /// <summary>
        /// Gets or sets the voltage cap.
        /// </summary>
        /// <value>The voltage cap.</value>
        public double VoltageCap { get; set; }

        /// <summary>
        /// Gets or sets the voltage window.
        /// </summary>
        /// <value>The voltage window.</value>
        public double VoltageWindow { get; set; }
    }
}
