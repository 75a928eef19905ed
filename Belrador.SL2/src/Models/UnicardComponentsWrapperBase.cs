/*
 * Abstract base that gives derived wrappers a set of unicard components, visible only to
 * subclasses. The reference passed in is kept and never replaced.
 */
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SLX.Events;
using Belrador.SLX.Events.Handlers;
using Prism.Events;

using System.Diagnostics;

namespace Belrador.SL2.Models
{
    [DebuggerStepThrough]
    public abstract class UnicardComponentsWrapperBase
    {
        public UnicardComponentsWrapperBase(IUnicardComponents components)
        {
            Components = components;
        }

        protected IUnicardComponents Components { get; }
    }
}
