/*
 * Exposes two contact inputs from the controller as read-only booleans, each looked up by its
 * string key on every read. Refresh asks the controller to refresh the same two named components.
 */
using Norlanex.Infrastructure.Interfaces;
using Belrador.SL2.Interfaces;

namespace Norlanex.Infrastructure.Models
{
  internal sealed class BinaryIns : IBinaryIns
  {
    private readonly IUnicardComponents _Controller;

    internal BinaryIns(IUnicardComponents controller)
    {
      _Controller = controller;
    }

    #region Interface Properties

    public bool IsCH1ContactClosed
    {
      get
      {
        return _Controller.GetGCIn("IsCH1ContactClosed").Value;
      }
    }

    public bool IsCH2ContactClosed
    {
      get
      {
        return _Controller.GetGCIn("IsCH2ContactClosed").Value;
      }
    }

    #endregion Interface Properties

    #region Interface Methods

    public void Refresh()
    {
      // Uses the same keys as the getters, so a renamed key must change in both places.
      _Controller.RefreshComponent("IsCH1ContactClosed");
      _Controller.RefreshComponent("IsCH2ContactClosed");
    }

    #endregion Interface Methods
  }
}
