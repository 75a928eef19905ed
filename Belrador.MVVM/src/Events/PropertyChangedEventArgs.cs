/*
 * Lets property-change arguments serve as a Prism event payload; the parameterless form uses an
 * empty name, and the other defaults to the caller's member name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Belrador.MVVM.Events
{
    [DebuggerStepThrough]
    public class PropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs, IPropertyChangedEventArgs
    {
        public PropertyChangedEventArgs() : base(string.Empty)
        { }

        public PropertyChangedEventArgs([CallerMemberName] string propertyName = null) : base(propertyName)
        { }
    }
}
