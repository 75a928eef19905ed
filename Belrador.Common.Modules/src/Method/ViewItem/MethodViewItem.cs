/*
 * Represents one view of one method and decides whether it is shown: IsVisible is true only while
 * this view's method is current and its navigation button is selected. Two inputs feed that state:
 * extension strings from the shared current-method subscriber, and IsSelected changes from the
 * connected button. Until ConnectNavigation is called, visibility stays false whatever method is
 * current. Descriptive values are read from the parameters object.
 */
using Belrador.Common.Modules.Method.Models;
using Belrador.Common.Modules.Navigation.Button;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System.ComponentModel;

namespace Belrador.Common.Modules.Method.ViewItem
{
    public sealed class MethodViewItem<TMethodType, TViewType> : EventAggregatorBindableBase, IMethodViewItem<TMethodType, TViewType>
    {
        private readonly IMethodViewItemParameters<TMethodType, TViewType> _Parameters;
        private CurrentMethodChangedSubscriber _CurrentMethodChangedSubscriber;
        /// <summary>
        /// Holds the result of the last non-blank extension received, so a later button selection
        /// can be combined with it.
        /// </summary>
        private bool _IsCurrentMethod;
        private bool _IsVisible;
        private INavButton _NavButton;

        #region Constructor
        public MethodViewItem(
            IEventAggregator eventAggregator,
            INotifyPropertyChanged viewModel,
            IMethodViewItemParameters<TMethodType, TViewType> parameters,
            CurrentMethodChangedSubscriber currentMethodChangedSubscriber): base(eventAggregator)
        {
            ViewModel = viewModel;
            _Parameters = parameters;
            SetCurrentMethodChangedSubscriber(currentMethodChangedSubscriber);
        }
        #endregion //Constructor

        #region Public Interface Implementation
        public string Extension { get { return _Parameters.Extension; } }

        public bool IsVisible
        {
            get { return _IsVisible; }
            private set
            {
                SetProperty(ref _IsVisible, value);
            }
        }

        public TMethodType MethodType { get { return _Parameters.MethodType; } }

        public INotifyPropertyChanged ViewModel { get; }

        public string NavButtonHeader { get { return _Parameters.NavButtonHeader; } }

        public string TemplateName { get { return _Parameters.TemplateName; } }

        public string ViewTitle { get { return _Parameters.ViewTitle; } }

        public TViewType ViewType { get { return _Parameters.ViewType; } }

        public bool IsDefault { get { return _Parameters.IsDefault; } }

        public int Index { get { return _Parameters.Index; } }

        /// <summary>
        /// Visibility is not recomputed here; it updates on the next IsSelected change or
        /// current-method event.
        /// </summary>
        public void ConnectNavigation(INavButton navButton)
        {
            _NavButton = navButton;
            _NavButton.PropertyChanged += _NavButton_PropertyChanged;
        }
        #endregion //Public Interface Implementation

        #region Private Methods
        private void SetCurrentMethodChangedSubscriber(CurrentMethodChangedSubscriber currentMethodChangedSubscriber)
        {
            _CurrentMethodChangedSubscriber = currentMethodChangedSubscriber;
            _CurrentMethodChangedSubscriber.CurrentMethodChanged += OnCurrentMethodChanged;
        }

        private void _NavButton_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected matters; the button's other property changes are ignored.
            if (e.PropertyName == "IsSelected")
            {
                SetIsVisible();
            }
        }

        private void OnCurrentMethodChanged(object sender, string e)
        {
            // Blank extensions are ignored, so the previous current-method state stays in place.
            if (string.IsNullOrWhiteSpace(e))
            {
                return;
            }

            // The match ignores case; for example, xml against XML gives true.
            _IsCurrentMethod = (e.ToUpper() == Extension.ToUpper());
            SetIsVisible();
        }

        private void SetIsVisible()
        {
            // Without a button there is nothing to combine with, so IsVisible keeps its value,
            // which is false by default.
            if (_NavButton == null) { return; }

            // SetProperty raises PropertyChanged only when the result differs; for example,
            // becoming current while the button is unselected leaves IsVisible false and raises
            // nothing.
            IsVisible = _IsCurrentMethod && _NavButton.IsSelected;
        }
        #endregion //Private Methods
    }
}
