/*
 * Lets a subclass name its map type once and read the board's map as that type; Map casts MapBase
 * and throws if the board holds another map type.
 */
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;

namespace Belrador.SL2.Controllers
{
  public abstract class UnicardController<TMap> : UnicardController
    where TMap : MapBase
  {
    public UnicardController(IUnicardControllerParameters parameters) : base(parameters) { }
    public UnicardController(Prism.Events.IEventAggregator eventAggregator, MapBase map, byte boardNumber, byte comport)
      : base(eventAggregator, map, boardNumber, comport) { }

    public TMap Map { get { return (TMap)MapBase; } }
  }
}
