/*
 * Publishes a file name for one process name and group, wrapping each value in
 * FileNameChangedEventArgs for FileNameChangedEvent.
 */
using Belrador.Common.Modules.ApplicationStatus.Publishers.Base;
using Belrador.Common.Modules.Process.Events;
using Prism.Events;

namespace Belrador.Common.Modules.Process.Publishers
{
    /// <summary>
    /// Publishes the display name of a file-select process's chosen file.
    /// </summary>
    public sealed class FileNamePub : ProcessFilteredPubBase<FileNameChangedEvent, FileNameChangedEventArgs, string>
    {
        public FileNamePub(IEventAggregator eventAggregator, string processName, string processGroup) : base(eventAggregator, processName, processGroup)
        {
        }

        /// <summary>
        /// Uses the inherited Filter and ProcessGroup, not the filter argument; propertyName and
        /// sender are not passed on.
        /// </summary>
        protected override FileNameChangedEventArgs CreateEventArgs(string value, string filter,
            string propertyName = null, object sender = null)
        {
            return new FileNameChangedEventArgs(value, Filter, ProcessGroup);
        }
    }
}
