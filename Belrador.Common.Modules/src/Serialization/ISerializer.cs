namespace Belrador.Common.Modules.Serialization
{
    /// <summary>
    /// Saves and loads a payload at a path, reporting the outcome in a result object.
    /// </summary>
    public interface ISerializer<TPayload> where TPayload : class
    {
        DeserializeResult<TPayload> Deserialize(string path);

        SerializeResult Serialize(string path, TPayload payload);
    }
}
