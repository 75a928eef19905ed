namespace Belrador.IMS.Valves.TwoWayValves
{
    using Belrador.IMS.Interfaces;
    using Belrador.IMS.Valves.Base;

    /// <summary>
    /// The TwoWaySixPortValveController class.
    /// </summary>
    /// <seealso cref="Base.TwoWayValveControllerBase" />
    /// <seealso cref="Base.IValveControllerBase" />
    public class TwoWaySixPortValveController : TwoWayValveControllerBase, IValveControllerBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoWaySixPortValveController"/> class.
        /// </summary>
        /// <param name="valveParametersModel">The valve parameters model.</param>
        public TwoWaySixPortValveController(TwoWayValveParametersModel valveParametersModel) : base(valveParametersModel)
        {

        }

        #endregion Constructors
    }
}
