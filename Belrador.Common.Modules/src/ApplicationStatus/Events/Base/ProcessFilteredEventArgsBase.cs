/*
 * Base event args for status values tagged with a process. The process name travels as the string
 * filter of GenericChangedEventArgs, and the group is kept beside it. The non-generic form fixes
 * the value type to object.
 */
using Belrador.MVVM.Events;

namespace Belrador.Common.Modules.ApplicationStatus.Events.Base
{
    public abstract class ProcessFilteredEventArgsBase : ProcessFilteredEventArgsBase<object>
    {
        public ProcessFilteredEventArgsBase()
        {}

        public ProcessFilteredEventArgsBase(object value, string processName, string processGroup, string propertyName, object sender = null) : base(value, processName, processGroup, propertyName, sender)
        {}
    }

    public abstract class ProcessFilteredEventArgsBase<TValue> : GenericChangedEventArgs<TValue, string>
    {
         public ProcessFilteredEventArgsBase()
        {}

        public ProcessFilteredEventArgsBase(TValue value, string processName, string processGroup, string propertyName, object sender = null) : base(value, processName, propertyName, sender)
        {
            ProcessGroup = processGroup;
        }

        /// <summary>
        /// Null when the parameterless constructor was used.
        /// </summary>
        public string ProcessGroup { get; private set; }

    }


}
