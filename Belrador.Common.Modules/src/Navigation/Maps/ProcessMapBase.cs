/*
 * Maps process keys to IProcessCommands objects and returns them already cast to a requested
 * command type. A lookup can go by key or by the first stored value of a given type. Both lookups
 * throw InvalidOperationException when nothing matches.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Process.Commands;
using System;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.Maps
{
    public abstract class ProcessMapBase<TProcessType> : GenericMapBase<TProcessType, IProcessCommands>
    {
        public ProcessMapBase() : base()
        { }
        /// <summary>
        /// A missing key throws. A key whose value is not a TProcess returns null through the as
        /// cast instead.
        /// </summary>
        public TProcess GetProcess<TProcess>(TProcessType process)
                where TProcess : class, IProcessCommands
        {
            if (ContainsKey(process))
            {
                return this[process] as TProcess;
            }

            throw new InvalidOperationException(
                    $"That process does not exist or is not yet mapped");
        }
        /// <summary>
        /// Scans Values twice, once for Any and once for First. It returns the first match in the
        /// order Values enumerates, so when two values share a type only one of them is reachable
        /// this way.
        /// </summary>
        public TProcess GetProcess<TProcess>()
                where TProcess : class, IProcessCommands
        {
            if (Values.Any(q => q is TProcess))
            {
                var tmpProcess = Values.First(q => q is TProcess);

                return tmpProcess as TProcess;
            }

            throw new InvalidOperationException(
                    $"The process type {typeof(TProcess).Name} does not exist or is not yet mapped");
        }
    }
}
