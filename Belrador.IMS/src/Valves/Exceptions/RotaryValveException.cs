namespace Belrador.IMS.Valves.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class <see cref="RotaryValveException" /> is used to represent any exceptions thrown
    /// from a two or one way rotary valve.
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class RotaryValveException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RotaryValveException"/> class.
        /// </summary>
        public RotaryValveException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RotaryValveException" /> class.
        /// </summary>
        /// <param name="message">The message for the error.</param>
        public RotaryValveException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RotaryValveException" /> class.
        /// </summary>
        /// <param name="message">The message for the error.</param>
        /// <param name="valveName">Name of the valve.</param>
        /// <param name="currentVoltage">The current voltage.</param>
        /// <param name="targetVoltage">The target voltage.</param>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="attempts">The current attempt to retry.</param>
        public RotaryValveException(string message, string valveName, double currentVoltage, double targetVoltage, string targetPosition, int attempts) : base(message)
        {
            // Only this overload fills the diagnostic properties; the others leave them at null or
            // 0.
            ValveName = valveName;
            CurrentVoltage = currentVoltage;
            TargetVoltage = targetVoltage;
            TargetPosition = targetPosition;
            Attempts = attempts;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RotaryValveException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public RotaryValveException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RotaryValveException"/> class.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected RotaryValveException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the attempts.
        /// </summary>
        /// <value>The attempts.</value>
        public int Attempts { get; }

        /// <summary>
        /// Gets the current voltage.
        /// </summary>
        /// <value>The current voltage.</value>
        public double CurrentVoltage { get; }

        /// <summary>
        /// Gets the name of the valve.
        /// </summary>
        /// <value>The name of the valve.</value>
        public string ValveName { get; }

        /// <summary>
        /// Gets the target position.
        /// </summary>
        /// <value>The target position.</value>
        public string TargetPosition { get; }

        /// <summary>
        /// Gets the target voltage.
        /// </summary>
        /// <value>The target voltage.</value>
        public double TargetVoltage { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the information retrieved from the <see cref="RotaryValveException"/>.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            // ToString omits Message and the stack trace and shows only the valve details. The N3
            // format uses the current culture, so separators vary with locale. The serialization
            // constructor does not restore these properties, so a deserialized instance shows
            // empty values.
            return $"Valve[{ValveName}] Current Volt.[{CurrentVoltage.ToString("N3")}] Target Volt.[{TargetVoltage.ToString("N3")}] Target Position[{TargetPosition}] # of Attempts[{Attempts}]";
        }

        #endregion Methods
    }
}
