/*
 * A Prism pub-sub event that publishes a file name along with the process name and group it
 * belongs to, carried in ProcessFilteredEventArgsBase args.
 */
using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Process.Events
{
    public class FileNameChangedEvent : PubSubEvent<FileNameChangedEventArgs>
    {
    }

    /// <summary>
    /// File name event args; the property name is always "FileName".
    /// </summary>
    public class FileNameChangedEventArgs : ProcessFilteredEventArgsBase<string>
    {
        public FileNameChangedEventArgs()
        { }

        /// <summary>
        /// The sender defaults to null when the publisher omits it.
        /// </summary>
        public FileNameChangedEventArgs(string value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "FileName", sender)
        { }
    }
}
