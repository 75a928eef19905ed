/*
 * The type, name and version that describe a data object.
 */
namespace Belrador.Common.DTO
{
    public interface IBelradorDataObjectParameters
    {
        string Type { get; }
        string Name { get; }
        string Version { get; }
    }
}
