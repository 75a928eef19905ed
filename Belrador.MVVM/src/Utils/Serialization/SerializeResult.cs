/*
 * Result type returned by Serialize. It adds nothing to the base, unlike the read-side result,
 * which also carries the model.
 */
namespace Belrador.MVVM.Utils.Serialization
{
    public sealed class SerializeResult : SerializationResultBase
    {
        #region Public Constructor(s)

        public SerializeResult(bool wasSuccessful, string errorMessage, bool wasStreamWriterError, bool wasXmlSerializerError) :
            base(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError)
        {
        }

        #endregion Public Constructor(s)
    }
}
