using System.Xml.Serialization;

namespace Belrador.MVVM.Utils.Serialization
{
    /// <summary>
    /// DeserializedModel only holds meaningful data when WasSuccessful is true; LoadFromPath reads
    /// it only then.
    /// </summary>
    public sealed class DeserializeResult<TModel> : SerializationResultBase
        where TModel : class
    {
        public DeserializeResult(bool wasSuccessful
            , string errorMessage
            , bool wasStreamWriterError
            , bool wasXmlSerializerError
            , TModel deserializedModel)
            : base(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError)
        {
            DeserializedModel = deserializedModel;
        }

        public TModel DeserializedModel { get; private set; }
    }
}
