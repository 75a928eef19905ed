/*
 * Reports whether the contact input for each channel is closed.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IBinaryIns
{
    bool IsCH1ContactClosed { get; }
    bool IsCH2ContactClosed { get; }
}
