/*
 * Gives each device link its own byte port number: FP1, FP2, IMS1, IMS2, Unicard and ZenoLogger;
 * IOverrideModel extends this set.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IComports
{
    byte FP1Comport { get; }
    byte FP2Comport { get; }
    byte IMS1Comport { get; }
    byte IMS2Comport { get; }
    byte UnicardComport { get; }
    byte ZenoLoggerComport { get; }
}
