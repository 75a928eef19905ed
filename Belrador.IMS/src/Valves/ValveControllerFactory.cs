namespace Belrador.IMS.Valves
{
    using Belrador.IMS.Controllers;
    using Belrador.IMS.Valves.Base;
    using Belrador.IMS.Valves.EightPortValve;
    using Belrador.IMS.Valves.SixteenPortValve;
    using Belrador.IMS.Valves.ValveParametersBase;

    /// <summary>
    /// The ValveControllerFactory class.
    /// </summary>
    public static class ValveControllerFactory
    {
        #region Methods

        /// <summary>
        /// Creates a OneWayValveController from valveParams type.
        /// </summary>
        /// <param name="parameters">The parameters for the OneWayValveController.</param>
        /// <returns>OneWayValveControllerBase.</returns>
        public static OneWayValveControllerBase CreateOneWayValveController(ValveParametersModelBase parameters)
        {
            // Checks run in order against concrete parameter types; a subclass of either model
            // would be matched by the first test it passes.
            if (parameters is EightPortValveParametersModel)
            {
                return new EightPortValveController(parameters as EightPortValveParametersModel);
            }

            if (parameters is SixteenPortValveParametersModel)
            {
                return new SixteenPortValveController(parameters as SixteenPortValveParametersModel);
            }

            // Any other parameter type, including null or two-way parameters, yields null rather
            // than an exception, so callers must check the result.
            return null;
        }

        /// <summary>
        /// Creates a one way valve controller with default parameters and a new controller instance.
        /// </summary>
        /// <param name="controllerType">Type of the controller.</param>
        /// <returns>OneWayValveControllerBase.</returns>
        public static OneWayValveControllerBase CreateDisabledOneWayValveController(ValveControllerType controllerType)
        {
            // Uses all factory defaults and a fresh IMSController instead of a shared one. A
            // controller type the parameters factory does not handle gives null parameters and
            // therefore a null controller.
            return ValveControllerFactory.CreateOneWayValveController(ValveParametersFactory.Create(controllerType, new IMSController()));
        }

        #endregion Methods
    }
}
