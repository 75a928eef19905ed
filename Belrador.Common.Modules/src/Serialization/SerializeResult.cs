namespace Belrador.Common.Modules.Serialization
{
    /// <summary>
    /// Serialize outcome carries no payload, only the base flags.
    /// </summary>
    public sealed class SerializeResult : SerializationResultBase
    {
        public SerializeResult(bool wasSuccessful, string errorMessage, bool wasStreamWriterError, 
            bool wasXmlSerializerError) : base(wasSuccessful, errorMessage, wasStreamWriterError, 
                wasXmlSerializerError)
        {
        }
    }
}
