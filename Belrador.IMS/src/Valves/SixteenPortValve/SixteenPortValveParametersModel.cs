namespace Belrador.IMS.Valves.SixteenPortValve
{
    using Belrador.IMS.Controllers;
    using Belrador.IMS.Valves.ValveParametersBase;

    /// <summary>
    /// Represents the parameters needed to specifically control a sixteen port rotary valve.
    /// </summary>
    public class SixteenPortValveParametersModel : ValveParametersModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SixteenPortValveParametersModel"/> class.
        /// </summary>
        /// <param name="name">The name of the valve.</param>
        /// <param name="controller">The <see cref="IMSController">IMS Controller</see>.</param>
        /// <param name="logDirectory">The log directory for error logs.</param>
        public SixteenPortValveParametersModel(string name,
            IMSController controller,
            string logDirectory) : base(name, controller, logDirectory)
        {
        }
    }
}
