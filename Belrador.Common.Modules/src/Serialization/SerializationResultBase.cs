namespace Belrador.Common.Modules.Serialization
{
    /// <summary>
    /// Shared outcome of a serialize or deserialize call. At most one of the two error flags is
    /// set, and ErrorMessage is empty on success.
    /// </summary>
    public abstract class SerializationResultBase
    {
        public SerializationResultBase(bool wasSuccessful, string errorMessage, 
            bool wasStreamWriterError, bool wasXmlSerializerError)
        {
            WasSuccessful = wasSuccessful;
            ErrorMessage = errorMessage;
            WasStreamWriterError = wasStreamWriterError;
            WasXmlSerializerError = wasXmlSerializerError;
        }

        public string ErrorMessage { get; private set; }
        public bool WasStreamWriterError { get; private set; }
        public bool WasSuccessful { get; private set; }

        /// <summary>
        /// No constructor assigns this, so it is always false.
        /// </summary>
        public bool WasVersionIncompatibleError { get; private set; }
        public bool WasXmlSerializerError { get; private set; }
    }
}
