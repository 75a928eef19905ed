/*
 * Safety view model for a temperature zone that adds nothing to SafetyViewModelBase beyond passing
 * the aggregator and component name through.
 */
using Belrador.SL2.ViewModels.Base;
using Prism.Events;

namespace Belrador.SL2.ViewModels
{
  public class TemperatureZoneSafetyViewModel : SafetyViewModelBase
  {
    #region Constructors

    public TemperatureZoneSafetyViewModel(IEventAggregator eventAggregator, string componentName) : base(eventAggregator, componentName)
    {
      
    }

    #endregion Constructors
  }
}
