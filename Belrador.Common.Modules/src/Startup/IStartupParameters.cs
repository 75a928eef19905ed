/*
 * Start-up settings handed to a program's parts: busy-state process names, test mode and paths,
 * plus a generic form that adds a typed configuration object.
 */
using System.Collections.Generic;
using Belrador.Common.Directories;

namespace Belrador.Common.Modules.Startup
{
    /// <summary>
    /// What a program hands its parts at start-up.
    /// </summary>
    public interface IStartupParameters
    {
        IEnumerable<string> BusyStateProcessNames { get; set; }

        bool IsTestMode { get; set; }

        IPaths Paths { get; set; }
    }

    public interface IStartupParameters<TConfiguration> : IStartupParameters where TConfiguration : class
    {
        TConfiguration Configuration { get; set; }
    }
}
