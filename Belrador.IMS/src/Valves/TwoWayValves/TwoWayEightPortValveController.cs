namespace Belrador.IMS.Valves.TwoWayValves
{
    using Belrador.IMS.Interfaces;
    using Belrador.IMS.Valves.Base;

    /// <summary>
    /// The TwoWayEightPortValveController class.
    /// </summary>
    /// <seealso cref="Base.TwoWayValveControllerBase" />
    /// <seealso cref="Base.IValveControllerBase" />
    public class TwoWayEightPortValveController : TwoWayValveControllerBase, IValveControllerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWayEightPortValveController"/> class.
        /// </summary>
        /// <param name="valveParametersModel">The valve parameters model.</param>
        public TwoWayEightPortValveController(TwoWayValveParametersModel valveParametersModel) : base(valveParametersModel)
        {

        }

        #endregion Constructors
    }
}
