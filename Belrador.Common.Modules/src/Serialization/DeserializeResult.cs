namespace Belrador.Common.Modules.Serialization
{
    /// <summary>
    /// This class is the return type from the Deserialize method of the BelradorXMLSerializer class. The TPayload type is the type
    /// of the object that was deserialized. The DeserializedPayload property is null if the WasSuccessful property is false, 
    /// however please note that the WasSuccessful also returns false if the payload type does not match the provided type.
    /// </summary>
    /// <typeparam name="TPayload">The type of the object that was deserialized</typeparam>
    public sealed class DeserializeResult<TPayload> : SerializationResultBase where TPayload : class
    {
        /// <param name="wasSuccessful">
        /// True if the deserialization action was successful
        /// </param>
        /// <param name="errorMessage">
        /// A string representation of the error encountered by the method if the deserialization action was not successful
        /// </param>
        /// <param name="wasStreamWriterError">
        /// True if the deserialization action was not successful because the FileStream had a problem.
        /// </param>
        /// <param name="wasXmlSerializerError">
        /// True if the deserialization action was not successful because serialization action had an issue.
        /// This is typically caused by a type mismatch.
        /// </param>
        /// <param name="deserializedPayload">
        /// The deserialized object if the DeserializeMethod was successful, null otherwise.
        /// </param>
        public DeserializeResult(bool wasSuccessful, string errorMessage, bool wasStreamWriterError, 
            bool wasXmlSerializerError, TPayload deserializedPayload) 
            : base(wasSuccessful, errorMessage, wasStreamWriterError, 
                  wasXmlSerializerError)
        {
            // Callers should test WasSuccessful rather than null, since the payload may be set
            // while other flags report failure.
            DeserializedPayload = deserializedPayload;
        }

        /// <summary>
        /// The deserialized object.
        /// This is null if the WasSuccessful property is false
        /// </summary>
        public TPayload DeserializedPayload { get; private set; }
    }
}
