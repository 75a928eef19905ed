namespace Belrador.IMS.Valves.TwoWayValves
{
    using Belrador.IMS.Controllers;
    using Belrador.IMS.Valves.ValveParametersBase;

    /// <summary>
    /// Represents the parameters needed to specifically control a two-way rotary valve.
    /// </summary>
    public class TwoWayValveParametersModel : ValveParametersModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayValveParametersModel"/> class.
        /// </summary>
        /// <param name="name">The name of the valve.</param>
        /// <param name="controller">The <see cref="IMSController">IMS Controller</see></param>
        /// <param name="logDirectory">The log directory for error logs.</param>
        public TwoWayValveParametersModel(string name,
            IMSController controller,
            string logDirectory) : base(name, controller, logDirectory)
        {
        }

        /// <summary>
        /// Gets or sets the back lash offset.
        /// </summary>
        /// <value>The back lash offset.</value>
        public int BackLashOffset { get; set; }

        /// <summary>
        /// Gets or sets the lower flow voltage.
        /// </summary>
        /// <value>The lower flow voltage.</value>
        public double LowerFlowVoltage { get; set; }

        /// <summary>
        /// Gets or sets the lower off voltage.
        /// </summary>
        /// <value>The lower off voltage.</value>
        public double LowerOffVoltage { get; set; }

        /// <summary>
        /// Gets or sets the lower stall voltage.
        /// </summary>
        /// <value>The lower stall voltage.</value>
        public double LowerStallVoltage { get; set; }

        /// <summary>
        /// Gets or sets the name of the lower voltage.
        /// </summary>
        /// <value>The name of the lower voltage.</value>
        public string LowerVoltageName { get; set; }

        /// <summary>
        /// Gets or sets the target lower.
        /// </summary>
        /// <value>The target lower.</value>
        public double TargetLower { get; set; }

        /// <summary>
        /// Gets or sets the target off.
        /// </summary>
        /// <value>The target off.</value>
        public double TargetOff { get; set; }

        /// <summary>
        /// Gets or sets the target upper.
        /// </summary>
        /// <value>The target upper.</value>
        public double TargetUpper { get; set; }

        /// <summary>
        /// Gets or sets the upper flow voltage.
        /// </summary>
        /// <value>The upper flow voltage.</value>
        public double UpperFlowVoltage { get; set; }

        /// <summary>
        /// Gets or sets the upper off voltage.
        /// </summary>
        /// <value>The upper off voltage.</value>
        public double UpperOffVoltage { get; set; }

        /// <summary>
        /// Gets or sets the upper stall voltage.
        /// </summary>
        /// <value>The upper stall voltage.</value>
        public double UpperStallVoltage { get; set; }

        /// <summary>
        /// Gets or sets the name of the upper voltage.
        /// </summary>
        /// <value>The name of the upper voltage.</value>
        public string UpperVoltageName { get; set; }
    }
}
