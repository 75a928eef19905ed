/*
 * Gathers the device-wide settings: identity, logging and CSV export options, restrictor assembly
 * and rotary valve use. It also holds one IChannelConfiguration per channel and the leak check
 * settings.
 */
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models.LeakCheck;

namespace Norlanex.Modules.Configuration.Models;
public interface IConfiguration
{
    NumberOfChannels NumberOfChannels{ get; }    
    
    string SerialNumber { get; }
    
    string SiteName { get; }

    /// <summary>
    /// Value indicating if ICGEM is connected to the network and streaming out.
    /// </summary>
    bool IsDataLoggerEnabled { get; }

    /// <summary>
    /// RestrictorAssembly can be None, Traditional or ToolLess.
    /// </summary>
    RestrictorAssembly RestrictorAssembly { get; } 

    bool EnableSamplingLog { get; }

    bool EnableCSVExport { get; }

    /// <summary>
    /// CSVExportPath, CSVExportFolderPath and CSVExportFileName are independent read-only strings
    /// here.
    /// </summary>
    string CSVExportPath { get; }
    string CSVExportFolderPath { get; }
    string CSVExportFileName { get; }

    bool KeepCanisterIdOnSequenceItemClear { get; }

    bool AbortSampleOnMotorStall { get; }

    bool IsFPResetDisplayEnabled { get; }

    bool UsesRotaryValve { get; }
    
    IChannelConfiguration Channel1Configuration { get; }
    IChannelConfiguration Channel2Configuration { get; }

    ILeakCheckConfiguration LeakCheckConfiguration { get; }

}
