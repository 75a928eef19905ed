namespace Belrador.IMS.Valves.EightPortValve
{
    using Belrador.IMS.Valves.Base;

    /// <summary>
    /// EightPortValveController has one way operation.
    /// </summary>
    public class EightPortValveController : OneWayValveControllerBase<EightPortValveParametersModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EightPortValveController"/> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public EightPortValveController(EightPortValveParametersModel valveParameters) : base(valveParameters)
        {
        }
    }
}
