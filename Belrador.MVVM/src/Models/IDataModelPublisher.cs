using System.ComponentModel;
using Prism.Events;

namespace Belrador.MVVM.Models
{
    /// <summary>Defines the functionality of DataModelPublisher. This is a class that provides
    /// a design pattern for using EventAggregartor as a bubbling mechanism for PropertyChanged
    /// eventing.</summary>
    public interface IDataModelPublisher<TDataModel> 
        where TDataModel : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Pausing rebroadcast lets a batch of edits run without flooding the aggregator.
        /// RepublishAll can send the final state afterwards.
        /// </summary>
        void DisableOnPropertyChangedRebroadcast();
        void EnableOnPropertyChangedRebroadcast();
        void RepublishAll();
        /// <summary>
        /// Begins listening to this model's PropertyChanged; StopPublishing should detach it again.
        /// </summary>
        void StartPublishing(TDataModel dataModel);
        void StopPublishing();
        void SetEventAggregator(IEventAggregator eventAggregator);
    }
}
