using Belrador.Common.Directories;
using System.Collections.Generic;

namespace Belrador.Common.Modules.Startup
{
    /// <summary>
    /// Class StartupParametersBase. The lesser version of StartupParameters, which will be removed.
    /// </summary>
    /// <seealso cref="IStartupParameters" />
    public abstract class StartupParametersBase : IStartupParameters
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the busy state process names.
        /// </summary>
        /// <value>The busy state process names.</value>
        public IEnumerable<string> BusyStateProcessNames { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is test mode.
        /// </summary>
        /// <value><c>true</c> if this instance is test mode; otherwise, <c>false</c>.</value>
        public bool IsTestMode { get; set; }

        /// <summary>
        /// Gets or sets the paths.
        /// </summary>
        /// <value>The paths.</value>
        public IPaths Paths { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// Class StartupParametersBase.
    /// </summary>
    /// <typeparam name="TConfiguration">The type of the configuration.</typeparam>
    /// <seealso cref="StartupParametersBase" />
    /// <seealso cref="IStartupParameters{TConfiguration}" />
    public abstract class StartupParametersBase<TConfiguration> : StartupParametersBase, IStartupParameters<TConfiguration> where TConfiguration : class
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public TConfiguration Configuration { get; set; }

        #endregion Public Properties
    }
}
