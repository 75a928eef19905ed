using System.Xml.Serialization;

namespace Belrador.MVVM.Utils.Serialization
{
    /// <summary>
    /// Adds the loaded model to the outcome. It is default(TModel) whenever loading did not produce
    /// a TModel.
    /// DeserializedModel only holds meaningful data when WasSuccessful is true; LoadFromPath reads
    /// it only then.
    /// </summary>
    public sealed class DeserializeResult<TModel> : SerializationResultBase where TModel : new()
    {
        #region Public Constructor(s)

        public DeserializeResult(bool wasSuccessful, string errorMessage, bool wasStreamWriterError, bool wasXmlSerializerError, TModel deserializedModel) :
            base(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError)
        {
            DeserializedModel = deserializedModel;
        }

        #endregion Public Constructor(s)

        #region Public Property(ies)

        public TModel DeserializedModel { get; private set; }

        #endregion Public Property(ies)
    }
}
