/*
 * Combines a view, its view model and the navigation buttons registered for that view into one tab
 * entry. The constructor stores the parameters and view model, then asks NavigationMap for the
 * button ids of the view and creates one button per id. It subscribes to each button's
 * PropertyChanged so that a change in any button's selection is raised again as this tab's
 * IsSelected change. Dispose disposes the view model when it is IDisposable, detaches and disposes
 * the buttons, and drops the parameters. After that, View, ViewType and TemplateName read a null
 * _Parameters and must not be used.
 */
using Belrador.Common.Modules.Navigation.TabControl.Enums;
using Belrador.Common.Modules.Navigation.Button;
using Belrador.Common.Modules.Navigation.Maps;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.TabControl.Item
{
    public sealed class TabItem<TView> : BindableBase, ITabItem, IDisposable, ITabItemParameters<TView>
    {
        /// <summary>
        /// True as soon as one button is selected; a tab with no buttons is never selected.
        /// </summary>
        public bool IsSelected => _NavButtons.Any(q => q.IsSelected);
        public string TemplateName => _Parameters.TemplateName;
        public TView View => _Parameters.View;
        public object ViewModel { get; private set; }
        public ViewType ViewType => _Parameters.ViewType;

        public TabItem(IEventAggregator eventAggregator, ITabItemParameters<TView> parameters, object viewModel)
        {
            _Parameters = parameters;
            ViewModel = viewModel;

            // CreateNavigation reads View, which comes from _Parameters, so the parameters must be
            // assigned before this call.
            CreateNavigation(eventAggregator);
        }

        // Event Handlers
        void _Navigation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsSelected is forwarded, because the tab's own IsSelected is derived from the
            // buttons; other button properties are ignored.
            if (e.PropertyName == nameof(IsSelected))
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        // Fields
        ITabItemParameters<TView> _Parameters;
        bool _Disposed;
        readonly List<INavButton> _NavButtons = new List<INavButton>();

        // Methods
        void CreateNavigation(IEventAggregator eventAggregator)
        {
            // Each id mapped to this view becomes one button, in the order the map returns them.
            foreach (var id in NavigationMap<TView>.Instance[View])
            {
                var navigation = INavButtonFactory.Create(eventAggregator, id);

                _NavButtons.Add(navigation);
                SubscribeToNavigation_PropertyChanged(navigation);
            }
        }

        void SubscribeToNavigation_PropertyChanged(INavButton button)
        {
            // A null button is still stored in _NavButtons but gets no handler; Dispose tolerates
            // it through the null-conditional call.
            if (button != null)
            {
                button.PropertyChanged += _Navigation_PropertyChanged;
            }
        }

        void UnsubscribeFromNavigation_PropertyChanged(INavButton button)
        {
            if (button != null)
            {
                button.PropertyChanged -= _Navigation_PropertyChanged;
            }
        }

        #region IDisposable Implementation

        ~TabItem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The managed cleanup already ran, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            // Repeated calls, including the finalizer after an explicit Dispose, do nothing.
            if (_Disposed) return;

            // On the finalizer path only the parameters reference is dropped; the view model and
            // buttons are not touched.
            if (disposing)
            {
                if (ViewModel is IDisposable viewModel)
                {
                    viewModel.Dispose();
                }

                // Handlers are detached and the list is cleared before any button is disposed, so
                // no change event reaches this tab during disposal.
                var disposeOfList = new List<INavButton>();

                foreach (var navigation in _NavButtons)
                {
                    UnsubscribeFromNavigation_PropertyChanged(navigation);
                    disposeOfList.Add(navigation);
                }
                _NavButtons.Clear();

                disposeOfList.ForEach(q => q?.Dispose());
            }

            _Parameters = null;

            _Disposed = true;
        }

        #endregion
    }

    public sealed class TabItemParameters<TView> : ITabItemParameters<TView>
    {
        /// <param name="templateName">Leave empty to auto template viewmodels</param>
        public TabItemParameters(TView view, ViewType viewType, string templateName = null)
        {
            View = view;
            ViewType = viewType;
            TemplateName = templateName;
        }

        public string TemplateName { get; private set; }
        public TView View { get; private set; }
        public ViewType ViewType { get; private set; }
    }
}
