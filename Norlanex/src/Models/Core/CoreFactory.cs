/*
 * Builds the instrument-wide Core, whose constructor also starts its timer.
 */
namespace Norlanex.Models.Core
{ 
  internal static class CoreFactory
  {
    internal static Core Create(BootUpParameters parameters)
    {
      return new Core(parameters);
    }
      
  }
}
