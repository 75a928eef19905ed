/*
 * Publishes a selected file path for one process name and group, wrapping each value in
 * FileSelectedChangedEventArgs.
 */
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Belrador.Common.Modules.Process.Events;
using Prism.Events;

namespace Belrador.Common.Modules.Process.Publishers
{
    /// <summary>
    /// Publishes the full path of a file-select process's chosen file.
    /// </summary>
    public sealed class FileSelectedPub : ProcessFilteredPubBase<FileSelectedChangedEvent, FileSelectedChangedEventArgs, string>
    {
        public FileSelectedPub(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        /// <summary>
        /// Filter becomes the args' process name, and the property name is fixed to SelectedFile;
        /// the sender passed here is dropped, so the args' sender is null.
        /// </summary>
        protected override FileSelectedChangedEventArgs CreateEventArgs(string value, string filter,
            string propertyName = null, object sender = null)
        {
            return new FileSelectedChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}
