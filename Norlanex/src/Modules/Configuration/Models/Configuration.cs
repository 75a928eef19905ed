/*
 * Holds the application-wide settings together with two channel configurations and one leak-check
 * configuration. Settings are saved to XML under the type name E1900Configuration.
 * ConfigurationFactory returns either a bare instance or one filled by SetDefaultValues. The
 * public constructor fills defaults only in the WPF designer, so an empty or deserialized instance
 * starts with no values. Setters notify through SetProperty. The CSV file name and folder setters
 * normalize their input and also notify the derived CSVExportPath. ShallowClone goes through the
 * interface-copy constructor, which builds new sub-configuration objects. Dispose only drops the
 * three sub-configuration references.
 */
using Belrador.MVVM.Attributes;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace Norlanex.Modules.Configuration.Models
{
    /// <summary>
    /// Two ways to obtain a Configuration: bare, for filling by deserialization or copying, or
    /// fully defaulted.
    /// </summary>
    internal static class ConfigurationFactory
    {
        internal static Configuration CreateDefault()
        {
            // Defaults are applied after construction because the constructor only applies them in
            // design mode.
            var configuration = CreateEmpty();
            configuration.SetDefaultValues();
            return configuration;
        }

        internal static Configuration CreateEmpty()
        {
            return new Configuration();
        }
    }

    /// <summary>
    /// Files are read and written under the XML type name E1900Configuration rather than the class
    /// name, so renaming the class does not change saved files.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "E1900Configuration")]
    public class Configuration : BindableBase, IConfiguration, IFileModel<Configuration>, IShallowCloneable<Configuration>
    {
        private string _CSVExportFileName;
        private string _CSVExportFolderPath;
        private bool _EnableCSVExport;
        private bool _EnabledSamplingLog;
        private bool _IsDataLoggerEnabled;
        private RestrictorAssembly _RestrictorAssembly;
        private bool _IsFPResetDisplayEnabled;
        private bool _AbortSampleOnMotorStall;
        private bool _KeepCanisterIdOnSequenceItemClear;
        private NumberOfChannels _NumberOfChannels;
        private string _SerialNumber;
        private string _SiteName;

        /// <summary>
        /// Taken from the current database path when the object is built. The folder setter falls
        /// back to it for blank input.
        /// </summary>
        private readonly string _DefaultCSVExportFolderPath = Paths.Current.Database;
        private readonly string _DefaultCSVExportFileName = "Reports.csv";

        public Configuration()
        {
            // Only the WPF designer gets defaults automatically. At run time, use
            // ConfigurationFactory.CreateDefault or call SetDefaultValues.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                SetDefaultValues();
            }
        }

        /// <summary>
        /// Scalars are copied through the property setters, so the CSV name and folder pass through
        /// normalization again and raise change notifications. Values that are already normalized
        /// come out unchanged. The two channel configurations and the leak-check configuration are
        /// rebuilt as new objects from the source's.
        /// </summary>
        internal Configuration(IConfiguration copyFrom)
        {
            this.NumberOfChannels = copyFrom.NumberOfChannels;
            this.IsDataLoggerEnabled = copyFrom.IsDataLoggerEnabled;
            this.SerialNumber = copyFrom.SerialNumber;
            this.RestrictorAssembly = copyFrom.RestrictorAssembly;
            this.SiteName = copyFrom.SiteName;
            this.EnableSamplingLog = copyFrom.EnableSamplingLog;
            this.IsFPResetDisplayEnabled = copyFrom.IsFPResetDisplayEnabled;
            this.EnableCSVExport = copyFrom.EnableCSVExport;
            this.CSVExportFolderPath = copyFrom.CSVExportFolderPath;
            this.CSVExportFileName = copyFrom.CSVExportFileName;
            this.AbortSampleOnMotorStall = copyFrom.AbortSampleOnMotorStall;
            this.KeepCanisterIdOnSequenceItemClear = copyFrom.KeepCanisterIdOnSequenceItemClear;

            this.Channel1Configuration = new ChannelConfiguration(copyFrom.Channel1Configuration);
            this.Channel2Configuration = new ChannelConfiguration(copyFrom.Channel2Configuration);
            this.LeakCheckConfiguration = new LeakCheckConfiguration(copyFrom.LeakCheckConfiguration);
        }

        [PublishIgnore]
        public ChannelConfiguration Channel1Configuration { get; set; }

        /// <summary>
        /// The explicit interface member returns the concrete property, so both views of the object
        /// see the same instance.
        /// </summary>
        IChannelConfiguration IConfiguration.Channel1Configuration
        {
            get { return Channel1Configuration; }
        }

        [PublishIgnore]
        public ChannelConfiguration Channel2Configuration { get; set; }

        IChannelConfiguration IConfiguration.Channel2Configuration
        {
            get { return Channel2Configuration; }
        }

        /// <summary>
        /// Normalization examples: null, blank or "." become "Reports.csv"; "data." becomes
        /// "data.csv"; "data" becomes "data.csv"; "log.txt" and "data.csv" are kept. The suffix
        /// check is case-sensitive, so "data.CSV" becomes "data.CSV.csv".
        /// </summary>
        public string CSVExportFileName
        {
            get
            {
                return _CSVExportFileName;
            }
            set
            {
                var newValue = value;
                if (String.IsNullOrWhiteSpace(newValue))
                {
                    newValue = _DefaultCSVExportFileName;
                }
                else if (newValue == ".")
                {
                    newValue = _DefaultCSVExportFileName;
                }
                else if (newValue.EndsWith("."))
                {
                    newValue += "csv";
                }
                else if (!newValue.EndsWith(".txt") && !newValue.EndsWith(".csv"))
                {
                    newValue += ".csv";
                }

                // SetProperty returns true only when the stored value changed, so CSVExportPath is
                // announced only on a real change.
                if (SetProperty(ref _CSVExportFileName, newValue))
                {
                    RaisePropertyChanged("CSVExportPath");
                }
            }
        }

        /// <summary>
        /// Blank input falls back to the default folder, and a trailing backslash is always
        /// ensured. For example, "C:\Data" becomes "C:\Data\".
        /// </summary>
        public string CSVExportFolderPath
        {
            get
            {
                return _CSVExportFolderPath;
            }
            set
            {
                var newValue = value;
                if (String.IsNullOrWhiteSpace(newValue))
                {
                    newValue = _DefaultCSVExportFolderPath;
                }
                if (!newValue.EndsWith("\\"))
                {
                    newValue += "\\";
                }
                if (SetProperty(ref _CSVExportFolderPath, newValue))
                {
                    RaisePropertyChanged("CSVExportPath");
                }
            }
        }

        /// <summary>
        /// Derived from the name and folder, so it is not saved to XML.
        /// </summary>
        [XmlIgnore]
        [PublishIgnore]
        public string CSVExportPath
        {
            get
            {
                // Both parts are null until their setters first run, as on a bare instance. After
                // that, the setters never store a blank value.
                if (String.IsNullOrWhiteSpace(CSVExportFileName))
                {
                    return "Invalid Path";
                }
                if (String.IsNullOrWhiteSpace(CSVExportFolderPath))
                {
                    return "Invalid Path";
                }

                // Plain concatenation works because the folder setter guarantees a trailing
                // backslash. For example, "C:\Data\" plus "Reports.csv" gives
                // "C:\Data\Reports.csv".
                return String.Format("{0}{1}", CSVExportFolderPath, CSVExportFileName);
            }
        }

        public bool EnableCSVExport
        {
            get
            {
                return _EnableCSVExport;
            }
            set
            {
                SetProperty(ref _EnableCSVExport, value);
            }
        }

        public bool AbortSampleOnMotorStall
        {
            get
            {
                return _AbortSampleOnMotorStall;
            }
            set
            {
                SetProperty(ref _AbortSampleOnMotorStall, value);
            }
        }

        public RestrictorAssembly RestrictorAssembly
        {
            get
            {
                return _RestrictorAssembly;
            }
            set
            {
                SetProperty(ref _RestrictorAssembly, value);
            }
        }

        public bool KeepCanisterIdOnSequenceItemClear
        {
            get
            {
                return _KeepCanisterIdOnSequenceItemClear;
            }
            set
            {
                SetProperty(ref _KeepCanisterIdOnSequenceItemClear, value);
            }
        }

        public bool EnableSamplingLog
        {
            get
            {
                return _EnabledSamplingLog;
            }
            set
            {
                SetProperty(ref _EnabledSamplingLog, value);
            }
        }

        public bool IsDataLoggerEnabled
        {
            get
            {
                return _IsDataLoggerEnabled;
            }
            set
            {
                SetProperty(ref _IsDataLoggerEnabled, value);
            }
        }

        public bool IsFPResetDisplayEnabled
        {
            get
            {
                return _IsFPResetDisplayEnabled;
            }
            set
            {
                SetProperty(ref _IsFPResetDisplayEnabled, value);
            }
        }

        ILeakCheckConfiguration IConfiguration.LeakCheckConfiguration
        {
            get { return LeakCheckConfiguration; }
        }

        [PublishIgnore]
        public LeakCheckConfiguration LeakCheckConfiguration { get; set; }

        public NumberOfChannels NumberOfChannels
        {
            get
            {
                return _NumberOfChannels;
            }
            set
            {
                SetProperty(ref _NumberOfChannels, value);
            }
        }

        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                SetProperty(ref _SerialNumber, value);
            }
        }

        public string SiteName
        {
            get
            {
                return _SiteName;
            }
            set
            {
                SetProperty(ref _SiteName, value);
            }
        }

        /// <summary>
        /// Computed on each read from the current settings, so it is excluded from XML.
        /// </summary>
        [XmlIgnore]
        [PublishIgnore]
        public bool UsesRotaryValve
        {
            get
            {
                return ConfigurationExtensions.UsesRotaryValve(this);
            }
        }

        /// <summary>
        /// EnableCSVExport, EnableSamplingLog, AbortSampleOnMotorStall and
        /// KeepCanisterIdOnSequenceItemClear are not set here. They keep their current values,
        /// which are false on a new instance.
        /// </summary>
        public void SetDefaultValues()
        {
            this.NumberOfChannels = NumberOfChannels.Two;

            this.RestrictorAssembly = RestrictorAssembly.Traditional;
            
            this.IsDataLoggerEnabled = false;

            this.IsFPResetDisplayEnabled = false;

            // Passes through the folder setter, which adds the trailing backslash.
            this.CSVExportFolderPath = Paths.Current.Database;

            this.CSVExportFileName = "Reports.csv";

            this.SerialNumber = "None";

            this.SiteName = "None";

            // Each channel gets factory defaults tagged with its own channel number.
            this.Channel1Configuration = ChannelConfigurationFactory.CreateDefault(Infrastructure.Enums.Channel.One);
            this.Channel2Configuration = ChannelConfigurationFactory.CreateDefault(Infrastructure.Enums.Channel.Two);
            this.LeakCheckConfiguration = LeakCheckConfigurationFactory.CreateDefault();
        }

        #region IDisposable
        /// <summary>
        /// Makes Dispose(bool) run its cleanup once. Later calls return immediately.
        /// </summary>
        private bool _Disposed = false;
        
        /// <summary>
        /// The result has its own sub-configuration objects, built by the copy constructor rather
        /// than shared with this instance.
        /// </summary>
        public Configuration ShallowClone()
        {
            return new Configuration(copyFrom: this);
        }

        //http://blogs.msdn.com/b/bclteam/archive/2006/06/02/618156.aspx
        ~Configuration()
        {
            // We should never get here on a fully disposed object    
            Dispose(false);
        }
      /// <summary>
      /// Do not make this method virtual.
      /// A derived class should not be able to override this method.
      /// Call Dispose(true) here to finalize resources.
      /// http://blogs.msdn.com/b/bclteam/archive/2006/06/02/618156.aspx
      /// </summary>
        public void Dispose()
        {
            // After the first call, use the disposing flag to avoid disposing twice
            Dispose(disposing: true);

            // We don't need to finalize if we know we are being disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Do not make this method Public or virtual
        /// http://blogs.msdn.com/b/bclteam/archive/2006/06/02/618156.aspx
        /// </summary>
        /// <param name="disposing">Set to true to cleanup resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose, or the finalizer after Dispose, does nothing.
            if (_Disposed)
            {
                return;
            }

            // Cleanup only drops these references. It is the same whether called from Dispose or
            // the finalizer, because the disposing flag is not consulted.
            this.Channel1Configuration = null;
            this.Channel2Configuration = null;
            this.LeakCheckConfiguration = null;

            _Disposed = true;
        }
        #endregion
    }
}
