/*
 * A settable bag of values read by UnicardController's parameter constructor, including board
 * number, port, event aggregator, test mode, log directory and an optional GC configuration; with
 * a Comport of 0, Start never polls the board.
 */
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Interfaces;
using Prism.Events;

namespace Belrador.SL2.Controllers
{
  public class UnicardControllerParameters
    : IUnicardControllerParameters
  {
    public byte BoardNumber { get; set; }
    public byte Comport { get; set; }
    public IEventAggregator EventAggregator { get; set; }
    public MapBase Map { get; set; }
    public bool IsTestMode { get; set; }
    public string SettingsDirectory { get; set; }
    public string CalibrationDirectory { get; set; }
    public string LogDirectory { get; set; }
    public IGCConfiguration GCConfiguration { get; set; }
  }
}
