/*
 * Registers the process objects of both core channels with the base map, keyed by ProcessType, so
 * a process can be looked up by its kind and channel. The constructor reads core.CoreCH1 and
 * core.CoreCH2 directly, so both must be set before it runs.
 */
using Belrador.Common.Modules.Navigation.Maps;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Core;

using Belrador.Logging;

using Norlanex.Infrastructure.Directories;


namespace Norlanex.Infrastructure.Maps
{

    #region ProcessMap Class...

    /// <summary>The concrete implementation of <see cref="ProcessMapBase{T}"/>.</summary>
    internal sealed class ProcessMap : ProcessMapBase<ProcessType>
    {
        #region Constructors...

        /// <summary>Initializes an instance of <see cref="ProcessMap"/>.</summary>
        /// <param name="eventAggregator"></param>
        internal ProcessMap(Prism.Events.IEventAggregator eventAggregator, Core core)
        {
            // Entries go in pairs, CH1 then CH2, and each key takes the matching channel's
            // property from core.
            base.AddMapItem(ProcessType.CH1SamplingProcess, core.CoreCH1.SamplingProcess);
            base.AddMapItem(ProcessType.CH2SamplingProcess, core.CoreCH2.SamplingProcess);
            
            // The calibration keys map to each channel's CS1200CalibrationProcess property.
            base.AddMapItem(ProcessType.CH1CalibrationProcess, core.CoreCH1.CS1200CalibrationProcess);
            base.AddMapItem(ProcessType.CH2CalibrationProcess, core.CoreCH2.CS1200CalibrationProcess);

            base.AddMapItem(ProcessType.CH1LeakCheckProcess, core.CoreCH1.LeakCheckProcess);
            base.AddMapItem(ProcessType.CH2LeakCheckProcess, core.CoreCH2.LeakCheckProcess);

            base.AddMapItem(ProcessType.CH1LeakTestProcess, core.CoreCH1.LeakTestProcess);
            base.AddMapItem(ProcessType.CH2LeakTestProcess, core.CoreCH2.LeakTestProcess);

        }

        #endregion

    }

    #endregion

}
