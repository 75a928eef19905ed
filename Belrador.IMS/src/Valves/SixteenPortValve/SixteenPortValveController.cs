namespace Belrador.IMS.Valves.SixteenPortValve
{
    using Belrador.IMS.Valves.Base;

    /// <summary>
    /// SixteenPortValveController has one way operation.
    /// </summary>
    public sealed class SixteenPortValveController : OneWayValveControllerBase<SixteenPortValveParametersModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SixteenPortValveController"/> class.
        /// </summary>
        /// <param name="valveParameters">The valve parameters.</param>
        public SixteenPortValveController(SixteenPortValveParametersModel valveParameters) : base(valveParameters)
        {
        }
    }
}
