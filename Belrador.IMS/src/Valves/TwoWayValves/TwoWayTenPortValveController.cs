namespace Belrador.IMS.Valves.TwoWayValves
{
    using Belrador.IMS.Interfaces;
    using Belrador.IMS.Valves.Base;

    /// <summary>
    /// The TwoWayTenPortValveController class.
    /// </summary>
    public class TwoWayTenPortValveController : TwoWayValveControllerBase, IValveControllerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayTenPortValveController"/> class.
        /// </summary>
        /// <param name="valveParametersModel">The valve parameters model.</param>
        public TwoWayTenPortValveController(TwoWayValveParametersModel valveParametersModel) : base(valveParametersModel)
        {

        }

        #endregion Constructors
    }
}
