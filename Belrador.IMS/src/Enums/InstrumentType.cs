namespace Belrador.IMS.Enums
{
    /// <summary>
    /// Instrument Type.
    /// </summary>
    public enum InstrumentType
    {
        /// <summary>
        /// IMS in a 7650 Automation.
        /// </summary>
        E7650,

        /// <summary>
        /// IMS in a 7200 Automation.
        /// </summary>
        E7200,

        /// <summary>
        /// IMS in a 7016D Automation.
        /// </summary>
        E7016D,

        /// <summary>
        /// IMS in a 7410 Automation.
        /// </summary>
        E7410,

        /// <summary>
        /// IMS in a 7650HS Automation.
        /// </summary>
        E7650HS,

        /// <summary>
        /// IMS in a 1900 Automation.
        /// </summary>
        E1900,

        /// <summary>
        /// IMS in a 1916 Automation.
        /// </summary>
        E1916,

        /// <summary>
        /// IMS in a 7032D Automation.
        /// </summary>
        E7032D
    }
}
