namespace Belrador.IMS.Valves.EightPortValve
{
    using Belrador.IMS.Controllers;
    using Belrador.IMS.Valves.ValveParametersBase;

    /// <summary>
    /// Represents the parameters needed to specifically control an eight port rotary valve.
    /// </summary>
    public class EightPortValveParametersModel : ValveParametersModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EightPortValveParametersModel"/> class.
        /// </summary>
        /// <param name="name">The name of the valve.</param>
        /// <param name="controller">The <see cref="IMSController">IMS Controller</see></param>
        /// <param name="logDirectory">The log directory for error logs.</param>
        public EightPortValveParametersModel(string name,
            IMSController controller,
            string logDirectory) : base(name, controller, logDirectory)
        {
        }
    }
}
