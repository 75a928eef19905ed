/*
 * Lists the position counts a channel configuration can select, including None.
 */
namespace Norlanex.Infrastructure.Enums;
public enum NumberOfPositions
{
    None, 
    One, 
    Eight, 
    Sixteen
}
