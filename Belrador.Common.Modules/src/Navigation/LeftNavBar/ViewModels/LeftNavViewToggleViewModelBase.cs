/*
 * Base view model for a left nav view toggle. Its ViewToggleCommand reads a true or false command
 * parameter and stores it in CanShow, which has no public setter. Disposing the view model
 * disposes the command once.
 */
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.ViewModels
{
    public abstract class LeftNavViewToggleViewModelBase
        : BelradorViewModelBase, IDisposable
    {
        #region Data Members
        private bool _CanShow;
        #endregion

        #region Public Properties
        public bool CanShow
        {
            get => _CanShow;
            private set => SetProperty(ref _CanShow, value);
        }

        public BelradorCommand ViewToggleCommand { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Chains to the other constructor with a null event aggregator.
        /// </summary>
        public LeftNavViewToggleViewModelBase()
            : this(null) { }

        public LeftNavViewToggleViewModelBase(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            ViewToggleCommand = new BelradorCommand(ViewToggleCommandExecute);
        }
        #endregion

        #region Commands      
        private void ViewToggleCommandExecute(object obj)
        {
            // bool.TryParse accepts "true" or "false" in any letter case. A null parameter or any
            // other text leaves CanShow unchanged.
            string socketText = obj?.ToString();

            if (bool.TryParse(socketText, out bool flag))
            {
                CanShow = flag;
            }
        }
        #endregion

        #region IDispose
        /// <summary>
        /// Guards Dispose so repeated calls dispose the command only once.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ViewToggleCommand?.Dispose();
                }

                disposedValue = true;
            }
        }
             
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
