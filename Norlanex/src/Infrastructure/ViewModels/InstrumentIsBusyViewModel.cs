/*
 * Reports the instrument as busy when either channel's IsBusyViewModel is busy. It forwards the
 * children's change notifications so that bindings to IsBusy re-read the combined value.
 */
using System.ComponentModel;
using Belrador.Common.Modules.ApplicationStatus.ViewModels;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Prism.Events;

namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class InstrumentIsBusyViewModel : BelradorViewModelBase
    {
        #region Constructor

        internal InstrumentIsBusyViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            // Both children get the same arguments except the channel text, "1" or "2".
            CH1IsBusyViewModel = new IsBusyViewModel(eventAggregator, "Any", false, "1", true);
            CH2IsBusyViewModel = new IsBusyViewModel(eventAggregator, "Any", false, "2", true);
            CH1IsBusyViewModel.PropertyChanged += CHIsBusyViewModel_PropertyChanged;
            CH2IsBusyViewModel.PropertyChanged += CHIsBusyViewModel_PropertyChanged;
        }
        #endregion

        #region Properties

        public IsBusyViewModel CH1IsBusyViewModel { get; private set; }
        public IsBusyViewModel CH2IsBusyViewModel { get; private set; }
        public bool IsBusy
        {
            get { return CH1IsBusyViewModel.IsBusy || CH2IsBusyViewModel.IsBusy; }
        }
        #endregion

        #region Methods       

        /// <summary>
        /// Every property name from either child is re-raised unchanged. A child's IsBusy change
        /// therefore surfaces as IsBusy here and triggers a fresh OR of both children. Other child
        /// names are re-raised too, even without a matching property here.
        /// </summary>
        private void CHIsBusyViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
