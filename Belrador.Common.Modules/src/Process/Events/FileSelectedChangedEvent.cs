using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Prism.Events;

namespace Belrador.Common.Modules.Process.Events
{
    public class FileSelectedChangedEvent : PubSubEvent<FileSelectedChangedEventArgs>
    {
    }

    /// <summary>
    /// Selected file path event args; the property name is always "SelectedFile".
    /// </summary>
    public class FileSelectedChangedEventArgs : ProcessFilteredEventArgsBase<string>
    {
        public FileSelectedChangedEventArgs()
        { }

        public FileSelectedChangedEventArgs(string value, string processName, string processGroup, object sender = null) : base(value, processName, processGroup, "SelectedFile", sender)
        { }
    }
}
