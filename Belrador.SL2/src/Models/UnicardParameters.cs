/*
 * Mutable bag of settings for setting up a unicard: board number, event aggregator, map and three
 * directories. The reference members default to null, and nothing here checks them.
 */
using Belrador.SL2.Interfaces;
using Prism.Events;
using Belrador.SL2.Models.Base;
using Belrador.SLX;

namespace Belrador.SL2.Models
{
    public class UnicardParameters : IUnicardParameters
    {
        public byte BoardNumber { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public MapBase Map { get; set; } = null;

        public string SettingsDirectory { get; set; } = null;
        public string CalibrationDirectory { get; set; } = null;

        public string LogDirectory { get; set; } = null;

    }
}
