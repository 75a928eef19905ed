/*
 * Holds one saved set of COM port overrides as bindable properties whose setters go through
 * SetProperty, so PropertyChanged is raised only when a value actually differs. When serialized to
 * XML the type is written under the name Override. SetDefaultValues puts the model back to no
 * ports and no overrides, and ShallowClone gives a separate copy of its current values.
 */
using System;
using System.Xml.Serialization;
using Belrador.MVVM.Models;
using Prism.Mvvm;

namespace Norlanex.Modules.Override.Models
{
    /// <summary>
    /// The COM ports to use for each device, and per device whether they override the ports found
    /// by USB detection. A port of 0 means none.
    /// </summary>
    [Serializable, XmlType(TypeName = "Override")]
    public sealed class OverrideModel : BindableBase, IOverrideModel, IFileModel<OverrideModel>
    {
        private byte _FP1Comport;
        private byte _FP2Comport;
        private byte _IMS1Comport;
        private byte _IMS2Comport;
        private byte _UnicardComport;
        private byte _ZenoLoggerComport;
        /// <summary>
        /// One flag covers both FP ports (FP1Comport and FP2Comport), and IsIMSOverrideEnabled
        /// likewise covers IMS1 and IMS2, so four flags govern six ports.
        /// </summary>
        private bool _IsFPOverrideEnabled;
        private bool _IsIMSOverrideEnabled;
        private bool _IsUnicardOverrideEnabled;
        private bool _IsZenoLoggerOverrideEnabled;

        public byte FP1Comport { get { return _FP1Comport; } set { SetProperty(ref _FP1Comport, value); } }

        public byte FP2Comport { get { return _FP2Comport; } set { SetProperty(ref _FP2Comport, value); } }

        public byte IMS1Comport { get { return _IMS1Comport; } set { SetProperty(ref _IMS1Comport, value); } }

        public byte IMS2Comport { get { return _IMS2Comport; } set { SetProperty(ref _IMS2Comport, value); } }

        public byte UnicardComport { get { return _UnicardComport; } set { SetProperty(ref _UnicardComport, value); } }

        public byte ZenoLoggerComport { get { return _ZenoLoggerComport; } set { SetProperty(ref _ZenoLoggerComport, value); } }

        public bool IsFPOverrideEnabled { get { return _IsFPOverrideEnabled; } set { SetProperty(ref _IsFPOverrideEnabled, value); } }

        public bool IsIMSOverrideEnabled { get { return _IsIMSOverrideEnabled; } set { SetProperty(ref _IsIMSOverrideEnabled, value); } }

        public bool IsUnicardOverrideEnabled { get { return _IsUnicardOverrideEnabled; } set { SetProperty(ref _IsUnicardOverrideEnabled, value); } }

        public bool IsZenoLoggerOverrideEnabled { get { return _IsZenoLoggerOverrideEnabled; } set { SetProperty(ref _IsZenoLoggerOverrideEnabled, value); } }

        /// <summary>
        /// No ports and no overrides, so the detected ports are used.
        /// </summary>
        public void SetDefaultValues()
        {
            // The chained assignment passes 0 through each setter from right to left, and only
            // ports that were not already 0 raise PropertyChanged.
            FP1Comport = FP2Comport = IMS1Comport = IMS2Comport = UnicardComport = ZenoLoggerComport = 0;
            IsFPOverrideEnabled = IsIMSOverrideEnabled = IsUnicardOverrideEnabled = IsZenoLoggerOverrideEnabled = false;
        }

        public OverrideModel ShallowClone()
        {
            // MemberwiseClone copies the ten byte and bool fields by value, so changing a port on
            // the clone leaves this model as it was.
            return MemberwiseClone() as OverrideModel;
        }
    }
}
