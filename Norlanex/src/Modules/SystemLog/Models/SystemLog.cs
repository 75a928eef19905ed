/*
 * The XML-serializable root model of the system log file. It holds two channel items, the intake
 * pump voltage and the reboot times. The channel item setters are plain, while the scalar values
 * go through SetProperty. ShallowClone copies the scalars and clones each channel item, so a clone
 * does not share item instances with its source. Dispose only clears references.
 */
using System;
using System.Xml.Serialization;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Norlanex.Infrastructure.Enums;
using Prism.Mvvm;

namespace Norlanex.Modules.SystemLog.Models
{
    [Serializable, XmlType(TypeName = "SystemLog")]
    public sealed class SystemLog : BindableBase, ISystemLog, IFileModel<SystemLog>, IShallowCloneable<SystemLog>, IDisposable
    {
        #region Properties & Fields - Non-Public

        private SystemLogItem _CH1SystemLog;
        private SystemLogItem _CH2SystemLog;
        private bool _Disposed;
        private double _IntakePumpAmbientVoltage;
        private DateTime _LastReBootTime;
        private DateTime _ReBootTime;

        #endregion Properties & Fields - Non-Public

        #region Constructors

        /// <summary>
        /// The public parameterless constructor leaves both channel items null until
        /// SetDefaultValues or a file load fills them.
        /// </summary>
        public SystemLog() : base()
        {
        }

        private SystemLog(SystemLog other)
            : base()
        {
            // Each item is cloned rather than shared; a null item throws here.
            CH1SystemLog = other.CH1SystemLog.ShallowClone();
            CH2SystemLog = other.CH2SystemLog.ShallowClone();
            IntakePumpAmbientVoltage = other.IntakePumpAmbientVoltage;
            LastReBootTime = other.LastReBootTime;
            ReBootTime = other.ReBootTime;
        }

        #endregion Constructors

        #region Properties - Public

        public SystemLogItem CH1SystemLog
        {
            get { return _CH1SystemLog; }
            // Replacing a channel item raises no change notification, unlike the scalar
            // properties.
            set { _CH1SystemLog = value; }
        }

        public SystemLogItem CH2SystemLog
        {
            get { return _CH2SystemLog; }
            set { _CH2SystemLog = value; }
        }

        ISystemLogItem ISystemLog.CH1SystemLog { get { return CH1SystemLog; } }

        ISystemLogItem ISystemLog.CH2SystemLog { get { return CH2SystemLog; } }

        public double IntakePumpAmbientVoltage
        {
            get { return _IntakePumpAmbientVoltage; }
            set { SetProperty(ref _IntakePumpAmbientVoltage, value); }
        }

        public DateTime LastReBootTime
        {
            get { return _LastReBootTime; }
            set { SetProperty(ref _LastReBootTime, value); }
        }

        public DateTime ReBootTime
        {
            get { return _ReBootTime; }
            set { SetProperty(ref _ReBootTime, value); }
        }

        #endregion Properties - Public

        #region Methods - Public

        /// <summary>
        /// Replaces both channel items with fresh defaults; the voltage and reboot times keep their
        /// values.
        /// </summary>
        public void SetDefaultValues()
        {
            CH1SystemLog = SystemLogItemFactory.CreateDefault(Channel.One);
            CH2SystemLog = SystemLogItemFactory.CreateDefault(Channel.Two);
        }

        #endregion Methods - Public

        #region IShallowCloneable<SystemLog>

        public SystemLog ShallowClone()
        {
            return new SystemLog(this);
        }

        #endregion IShallowCloneable<SystemLog>

        #region IDisposable Support
        
        ~SystemLog()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only nulls the channel items, which SystemLogViewModel's Model setter relies on when it
        /// replaces a model; holders of the old instance then see null items.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            CH1SystemLog = null;
            CH2SystemLog = null;
            _Disposed = true;
        }

        #endregion IDisposable Support
    }

}
