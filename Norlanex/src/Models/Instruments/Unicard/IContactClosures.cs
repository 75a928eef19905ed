/*
 * Exposes separate start flags for channel 1 and channel 2.
 */
namespace Norlanex.Models.Instruments.Unicard;
internal interface IContactClosures
{
    bool StartCH1 { get; }
    bool StartCH2 { get; }
}
