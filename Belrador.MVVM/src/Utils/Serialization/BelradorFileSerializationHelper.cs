/*
 * Lets callers choose the model type per call rather than per instance. Each method creates a new
 * BelradorFileSerializationHelper<TModel> and returns that helper's result unchanged, so no state
 * is shared between calls.
 */
using System.Xml.Serialization;

namespace Belrador.MVVM.Utils.Serialization
{
    public sealed class BelradorFileSerializationHelper
    {
        #region Public Methods

        public DeserializeResult<TModel> Deserialize<TModel>(string path)
            where TModel : class, new()
        {
            var serializer = new BelradorFileSerializationHelper<TModel>();

            return serializer.Deserialize(path);
        }

        public SerializeResult Serialize<TModel>(string path, TModel model)
            where TModel : class, new()
        {
            var serializer = new BelradorFileSerializationHelper<TModel>();

            return serializer.Serialize(path, model);
        }

        #endregion
    }
}
