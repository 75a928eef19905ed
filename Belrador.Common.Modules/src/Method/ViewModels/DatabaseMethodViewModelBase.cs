/*
 * Reloads the current method's default file when a NewDefaultMethodCreatedEvent arrives on the
 * event aggregator for the method type currently shown. The constructor subscribes to that event
 * and explicit Dispose unsubscribes, so the callback stays registered from construction until
 * disposal. The callback ignores payloads whose value is not a TMethodType. It also does nothing
 * when the current method's view model does not implement IDefaultFileViewModelBase.
 */
using Belrador.Common.Modules.Method.Events;
using Belrador.Common.Modules.Method.Item;
using Belrador.MVVM.ViewModels.Base;
using Prism.Events;
using System.Collections.Generic;

namespace Belrador.Common.Modules.Method.ViewModels {
    public abstract class DatabaseMethodViewModelBase<TMethodType, TViewType> : MethodViewModelBase<TMethodType, TViewType>, System.IDisposable {

        #region Fields

        private bool _Disposed;

        #endregion Fields

        #region Constructors

        public DatabaseMethodViewModelBase(IEventAggregator eventAggregator, IEnumerable<IMethodItemParameters<TMethodType, TViewType>> itemParameters, string defaultFolder, string filter) : base(eventAggregator, itemParameters, defaultFolder, filter) {
            // The subscription happens during construction, so each instance reacts to the event
            // from the start; with no aggregator the null-conditional skips it.
            SubscribeToEvents();
        }

        #endregion Constructors

        #region Methods

        private void SubscribeToEvents() {
            EventAggregator?.GetEvent<NewDefaultMethodCreatedEvent>().Subscribe(OnNewDefaultMethodCreatedCallBack);
        }

        private void UnsubscribeFromEvents() {
            EventAggregator?.GetEvent<NewDefaultMethodCreatedEvent>().Unsubscribe(OnNewDefaultMethodCreatedCallBack);
        }

        private void OnNewDefaultMethodCreatedCallBack(NewDefaultMethodCreatedEventArgs obj) {
            if(obj.Value is TMethodType method) {
                // Only a match on the method type currently displayed triggers a reload;
                // CurrentMethod is read without a null check, so it is expected to be set whenever
                // this event can arrive.
                if (CurrentMethod.MethodType.Equals(method)) {
                    LoadDefaultFile();
                }
            }
        }

        private void LoadDefaultFile() {
            if(CurrentMethod.ViewModel is IDefaultFileViewModelBase defaultFileViewModel) {
                defaultFileViewModel.LoadDefaultFile();
            }
        }

        #endregion Methods

        #region IDisposeable - Dispose

        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (!_Disposed) {
                if (disposing) {
                    // Only explicit disposal removes the subscription; the finalizer path passes
                    // false and skips it.
                    UnsubscribeFromEvents();
                }
                _Disposed = true;
            }
        }

        ~DatabaseMethodViewModelBase() {
            Dispose(false);
        }

        #endregion IDisposeable - Dispose
    }
}
