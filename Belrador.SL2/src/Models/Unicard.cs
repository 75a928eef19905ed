/*
 * Models one controller board as a set of named hardware components, such as analog inputs and
 * outputs, solenoids, valves, sensors, LEDs and temperature zones, each kind kept in its own
 * dictionary. Construction builds every dictionary from factories using the board's map. Unless
 * the board number is 0, it then loads calibration from an XML file and settings from a settings
 * file, writing a default settings file first if none exists. Public properties turn logical names
 * into dictionary keys through MapBase. A link table pairs a component with a virtual one; while
 * virtual components are enabled, change events on one side are copied or converted onto the
 * other. Calibration can be written back to disk, and disposal detaches the link handlers and
 * disposes the temperature zones.
 */
using Belrador.Common.Enums;
using Belrador.Logging;
using Belrador.MVVM.Models.Base;
using Belrador.MVVM.Models;
using Belrador.MVVM.Utils.Reflection;
using Belrador.MVVM.Utils.Serialization;
using Belrador.SL2.Factories;
using Belrador.SL2.Handlers;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Models.Serializable;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Belrador.SL2.Models
{
	/// <summary>
	/// Each interface listed here matches one component group; Initialize passes that interface
	/// type to the factory that builds the group's dictionary.
	/// </summary>
	internal class Unicard : EventAggregatorBase, IDisposable, IAnalogIns, IVirtualAnalogIns, IAnalogOuts, IVirtualAnalogOuts, IGCIns, IGCOuts, IMPOSBits, ILEDs, IMultiPositionValves, IPressureSensors, IVirtualPressureSensors, ISolenoids, IVirtualSolenoids, ITemperatureZones, IVirtualTemperatureZones, ITwoPosValves, IVoltageSensors
	{
		#region PUBLIC API

		#region ANALOG INPUT
		/// <summary>
		/// The string given to GetMapItemValue is a logical name, and the map returns the
		/// dictionary key. If the key is not in the dictionary, the indexer throws
		/// KeyNotFoundException. The getter returns the live component object, so calibration
		/// changes made through it act on the board's own instance.
		/// </summary>
		public ICalibrationSetValue<double> AnalogIn1 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn1")]; } }
		public ICalibrationSetValue<double> AnalogIn2 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn2")]; } }
		public ICalibrationSetValue<double> AnalogIn3 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn3")]; } }
		public ICalibrationSetValue<double> AnalogIn4 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn4")]; } }
		public ICalibrationSetValue<double> AnalogIn5 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn5")]; } }
		public ICalibrationSetValue<double> AnalogIn6 { get { return _AnalogIns[MapBase.GetMapItemValue("AnalogIn6")]; } }
		#endregion

		#region ANALOG OUPUT
		public IComponentSetValue<byte> AnalogOut1 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut1")]; } }
		public IComponentSetValue<byte> AnalogOut2 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut2")]; } }
		public IComponentSetValue<byte> AnalogOut3 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut3")]; } }
		public IComponentSetValue<byte> AnalogOut4 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut4")]; } }
		public IComponentSetValue<byte> AnalogOut5 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut5")]; } }
		public IComponentSetValue<byte> AnalogOut6 { get { return _AnalogOuts[MapBase.GetMapItemValue("AnalogOut6")]; } }
		#endregion

		#region GC IN
		public bool GCIn1
		{
			// The bool properties read Value and write through SetValue on the component found by
			// the mapped key, so setting GCIn1 changes the same object that GetGCIn returns for
			// that key.
			get { return _GCIns[MapBase.GetMapItemValue("GCIn1")].Value; }
			set { _GCIns[MapBase.GetMapItemValue("GCIn1")].SetValue(value); }
		}
		public bool GCIn2
		{
			get { return _GCIns[MapBase.GetMapItemValue("GCIn2")].Value; }
			set { _GCIns[MapBase.GetMapItemValue("GCIn2")].SetValue(value); }
		}
		#endregion

		#region GC OUT
		public bool GCOut1
		{
			get { return _GCOuts[MapBase.GetMapItemValue("GCOut1")].Value; }
			set { _GCOuts[MapBase.GetMapItemValue("GCOut1")].SetValue(value); }
		}
		public bool GCOut2
		{
			get { return _GCOuts[MapBase.GetMapItemValue("GCOut2")].Value; }
			set { _GCOuts[MapBase.GetMapItemValue("GCOut2")].SetValue(value); }
		}
		#endregion

		#region LAST PROCESS
		public DateTime? LastProcess { get; internal set; }
		#endregion

		#region LED
		public bool LED1
		{
			get { return _LEDs[MapBase.GetMapItemValue("LED1")].Value; }
			set { _LEDs[MapBase.GetMapItemValue("LED1")].SetValue(value); }
		}
		public bool LED2
		{
			get { return _LEDs[MapBase.GetMapItemValue("LED2")].Value; }
			set { _LEDs[MapBase.GetMapItemValue("LED2")].SetValue(value); }
		}
		#endregion

		#region MPOSBit
		public bool MPOSBit1
		{
			get { return _MPOSBits[MapBase.GetMapItemValue("MPOSBit1")].Value; }
			set { _MPOSBits[MapBase.GetMapItemValue("MPOSBit1")].SetValue(value); }
		}
		public bool MPOSBit2
		{
			get { return _MPOSBits[MapBase.GetMapItemValue("MPOSBit2")].Value; }
			set { _MPOSBits[MapBase.GetMapItemValue("MPOSBit2")].SetValue(value); }
		}
		public bool MPOSBit3
		{
			get { return _MPOSBits[MapBase.GetMapItemValue("MPOSBit3")].Value; }
			set { _MPOSBits[MapBase.GetMapItemValue("MPOSBit3")].SetValue(value); }
		}
		#endregion

		#region MULTI POSITION VALVE
		/// <summary>
		/// Initialize sets this to 1 once the dictionaries are built, so the map must contain a
		/// "MultiPositionValve" entry or construction fails.
		/// </summary>
		public int MultiPositionValve
		{
			get { return _MultiPositionValves[MapBase.GetMapItemValue("MultiPositionValve")].Value; }
			set { _MultiPositionValves[MapBase.GetMapItemValue("MultiPositionValve")].SetValue(value); }
		}
		#endregion

		#region PRESSURE SENSOR
		public ICalibrationSetValue<double> PressureSensors1 { get { return _PressureSensors[MapBase.GetMapItemValue("PressureSensors1")]; } }
		public ICalibrationSetValue<double> PressureSensors2 { get { return _PressureSensors[MapBase.GetMapItemValue("PressureSensors2")]; } }
		#endregion

		#region SOLENOID
		public bool Solenoid1
		{
			get { return _Solenoids[MapBase.GetMapItemValue("Solenoid1")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("Solenoid1")].SetValue(value); }
		}
		public bool Solenoid2
		{
			get { return _Solenoids[MapBase.GetMapItemValue("Solenoid2")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("Solenoid2")].SetValue(value); }
		}
		public bool Solenoid3
		{
			get { return _Solenoids[MapBase.GetMapItemValue("Solenoid3")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("Solenoid3")].SetValue(value); }
		}
		public bool Solenoid4
		{
			get { return _Solenoids[MapBase.GetMapItemValue("Solenoid4")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("Solenoid4")].SetValue(value); }
		}
		#endregion

		#region TEMPERATURE ZONE
		public IComponentSetValue<double> TemperatureZone1 { get { return _TemperatureZones[MapBase.GetMapItemValue("TemperatureZone1")]; } }
		public IComponentSetValue<double> TemperatureZone2 { get { return _TemperatureZones[MapBase.GetMapItemValue("TemperatureZone2")]; } }
		public IComponentSetValue<double> TemperatureZone3 { get { return _TemperatureZones[MapBase.GetMapItemValue("TemperatureZone3")]; } }
		public IComponentSetValue<double> TemperatureZone4 { get { return _TemperatureZones[MapBase.GetMapItemValue("TemperatureZone4")]; } }
		#endregion

		#region TWO POS VALVE
		public bool TwoPosA
		{
			get { return _TwoPosValves[MapBase.GetMapItemValue("TwoPosA")].Value; }
			set { _TwoPosValves[MapBase.GetMapItemValue("TwoPosA")].SetValue(value); }
		}
		public bool TwoPosB
		{
			get { return _TwoPosValves[MapBase.GetMapItemValue("TwoPosB")].Value; }
			set { _TwoPosValves[MapBase.GetMapItemValue("TwoPosB")].SetValue(value); }
		}
		#endregion

		#region  VIRTUAL ANALOG INPUT
		/// <summary>
		/// Virtual components share the physical dictionaries: VirtualAnalogIn1 is looked up in
		/// _AnalogIns. As a result, GetAnalogIns, SaveCalibrationData and the link subscriptions
		/// all include the virtual entries.
		/// </summary>
		public ICalibrationSetValue<double> VirtualAnalogIn1 { get { return _AnalogIns[MapBase.GetMapItemValue("VirtualAnalogIn1")]; } }
		#endregion

		#region VIRTUAL ANALOG OUTPUT
		public IComponentSetValue<byte> VirtualAnalogOut1 { get { return _AnalogOuts[MapBase.GetMapItemValue("VirtualAnalogOut1")]; } }
		public IComponentSetValue<byte> VirtualAnalogOut2 { get { return _AnalogOuts[MapBase.GetMapItemValue("VirtualAnalogOut2")]; } }
		#endregion

		#region VIRTUAL PRESSURE SENSOR
		public ICalibrationSetValue<double> VirtualPressureSensors1 { get { return _PressureSensors[MapBase.GetMapItemValue("VirtualPressureSensors1")]; } }
		#endregion

		#region VITUAL SOLENOID
		public bool VirtualSolenoid1
		{
			get { return _Solenoids[MapBase.GetMapItemValue("VirtualSolenoid1")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("VirtualSolenoid1")].SetValue(value); }
		}
		public bool VirtualSolenoid2
		{
			get { return _Solenoids[MapBase.GetMapItemValue("VirtualSolenoid2")].Value; }
			set { _Solenoids[MapBase.GetMapItemValue("VirtualSolenoid2")].SetValue(value); }
		}
		#endregion

		#region VIRTUAL TEMPERATURE ZONE
		public IComponentSetValue<double> VirtualTemperatureZone1 { get { return _TemperatureZones[MapBase.GetMapItemValue("VirtualTemperatureZone1")]; } }
		public IComponentSetValue<double> VirtualTemperatureZone2 { get { return _TemperatureZones[MapBase.GetMapItemValue("VirtualTemperatureZone2")]; } }
		#endregion

		#region VOLTAGE SENSOR
		public ICalibrationSetValue<double> VoltageSensor1 { get { return _VoltageSensors[MapBase.GetMapItemValue("VoltageSensor1")]; } }
		public ICalibrationSetValue<double> VoltageSensor2 { get { return _VoltageSensors[MapBase.GetMapItemValue("VoltageSensor2")]; } }
		public ICalibrationSetValue<double> VoltageSensor3 { get { return _VoltageSensors[MapBase.GetMapItemValue("VoltageSensor3")]; } }
		#endregion

		#endregion

		#region INTERNAL API

		#region INTERNAL PROPERTIES
		/// <summary>
		/// The default settings file stores 2 here, and LoadSettings raises any lower value to 2.
		/// </summary>
		internal int CommFailCountThreshold { get; set; }

		/// <summary>
		/// Like the other settable flags here, this is filled by name from the settings file
		/// through reflection. If the property is renamed, its stored value is skipped without any
		/// error, because LoadSettings swallows the exception.
		/// </summary>
		internal ContactType GCReadyContactType { get; set; }

		internal bool IgnoreGCOut1Shutdown { get; set; }

		internal bool IgnoreGCOut2Shutdown { get; set; }

		internal bool InverseGCReady { get; set; }

		/// <summary>
		/// This flag is changed only through SetIsMPOSBitsEnabled, which stores it and does nothing
		/// else.
		/// </summary>
		internal bool IsMPOSBitsEnabled { get; private set; }

		internal bool IsSolenoidsInversed { get; set; }

		internal bool IsTwoPosValvesInversed { get; set; }

		/// <summary>
		/// This flag is changed through SetIsVitualComponentsEnabled, which also attaches or
		/// detaches the link handlers. Dispose reads it to decide whether to detach them.
		/// </summary>
		internal bool IsVitualComponentsEnabled { get; private set; }

		internal bool LinkActive { get; set; }
		#endregion

		#region INTERNAL METHODS
		/// <summary>
		/// The internal getters take the dictionary key itself, which is the mapped name and not
		/// the logical one. An unknown key throws KeyNotFoundException instead of returning null.
		/// </summary>
		internal AnalogIn GetAnalogIn(string componentName)
		{
			var key = componentName;
			return _AnalogIns[key];
		}

		/// <summary>
		/// The result is a live view of the dictionary's values, not a snapshot, and it includes
		/// any virtual analog inputs.
		/// </summary>
		internal Dictionary<string, AnalogIn>.ValueCollection GetAnalogIns()
		{
			return _AnalogIns.Values;
		}

		internal AnalogOut GetAnalogOut(string componentName)
		{
			var key = componentName;
			return _AnalogOuts[key];
		}

		internal Dictionary<string, AnalogOut>.ValueCollection GetAnalogOuts()
		{
			return _AnalogOuts.Values;
		}
		internal GCIn GetGCIn(string componentName)
		{
			var key = componentName;
			return _GCIns[key];
		}

		internal GCOut GetGCOut(string componentName)
		{
			var key = componentName;
			return _GCOuts[key];
		}

		internal LED GetLED(string componentName)
		{
			var key = componentName;
			return _LEDs[key];
		}

		internal MPOSBit GetMPOSBit(string componentName)
		{
			var key = componentName;
			return _MPOSBits[key];
		}

		internal MultiPositionValve GetMultiPositionValve(string componentName)
		{
			var key = componentName;
			return _MultiPositionValves[key];
		}

		internal PressureSensor GetPressureSensor(string componentName)
		{
			var key = componentName;
			return _PressureSensors[key];
		}
		internal Dictionary<string, PressureSensor>.ValueCollection GetPressureSensors()
		{
			return _PressureSensors.Values;
		}
		internal Solenoid GetSolenoid(string componentName)
		{
			var key = componentName;
			return _Solenoids[key];
		}
		internal Dictionary<string, Solenoid>.ValueCollection GetSolenoids()
		{
			return _Solenoids.Values;
		}
		internal TemperatureZone GetTemperatureZone(string componentName)
		{
			var key = componentName;
			return _TemperatureZones[key];
		}
		internal Dictionary<string, TemperatureZone>.ValueCollection GetTemperatureZones()
		{
			return _TemperatureZones.Values;
		}
		internal TwoPosValve GetTwoPosValve(string componentName)
		{
			var key = componentName;
			return _TwoPosValves[key];
		}
		internal Dictionary<string, TwoPosValve>.ValueCollection GetTwoPosValves()
		{
			return _TwoPosValves.Values;
		}
		internal VoltageSensor GetVoltageSensor(string componentName)
		{
			var key = componentName;
			return _VoltageSensors[key];
		}
		/// <summary>
		/// A blank name throws ArgumentException. An unknown name throws NotImplementedException
		/// from GetComponent. A component that does not implement IRefreshable is left alone.
		/// </summary>
		internal void RefreshComponent(string componentName)
		{
			if (string.IsNullOrWhiteSpace(componentName)) { throw new ArgumentException("componentName cannot be null or empty"); };
			if (GetComponent(componentName) is IRefreshable component)
			{
				component.Refresh();
			}
		}
		/// <summary>
		/// Gathers one calibration item per component, in this group order: analog inputs, pressure
		/// sensors, voltage sensors, then temperature zones. The items are serialized to
		/// CalibrationFileName, which LoadCalibrationData reads back during construction.
		/// </summary>
		internal void SaveCalibrationData()
		{
			try
			{
				var CalibrationCollections = new CalibrationCollections();

				foreach (var analogInPair in _AnalogIns)
				{
					CalibrationCollections.CalibrationItems.Add(analogInPair.Value.GetCalibrationItem());
				}

				foreach (var pressureSensorPair in _PressureSensors)
				{
					CalibrationCollections.CalibrationItems.Add(pressureSensorPair.Value.GetCalibrationItem());
				}

				foreach (var voltageSensorPair in _VoltageSensors)
				{
					CalibrationCollections.CalibrationItems.Add(voltageSensorPair.Value.GetCalibrationItem());
				}
				foreach (var heaterPair in _TemperatureZones)
				{
					CalibrationCollections.CalibrationItems.Add(heaterPair.Value.GetCalibrationItem());
				}
				// The serializer writes into _CalibrationDirectory, so the folder is created first
				// in case it does not exist yet.
				if (!Directory.Exists(_CalibrationDirectory))
				{
					Directory.CreateDirectory(_CalibrationDirectory);
				}
				var fileHelper = new BelradorFileSerializationHelper<CalibrationCollections>();
				fileHelper.Serialize(CalibrationFileName, CalibrationCollections);
				// The collection is a local that is discarded afterwards, so clearing it has no
				// effect on later saves.
				CalibrationCollections.CalibrationItems.Clear();
			}
			catch (Exception e)
			{
				// Failures are logged under the tag "Unicard" plus the board number and are not
				// rethrown. A caller cannot tell from this method whether the file was written.
				DebugLog.WriteToLog(_LogDirectory, e, $"Unicard{BoardNumber}");
			}
		}
		#endregion

		#endregion

		#region Properties
		/// <summary>
		/// Board number 0 marks the null board, for which Initialize skips loading calibration and
		/// settings. The number also appears in file names and log tags.
		/// </summary>
		public readonly byte BoardNumber;
		internal MapBase MapBase { get; private set; }
		/// <summary>
		/// The directory is joined with no separator added, so it must end with one. For example,
		/// "cal/" with board 3 gives "cal/Unicard3.xml".
		/// </summary>
		private string CalibrationFileName => string.Format("{0}Unicard{1}.xml", _CalibrationDirectory, BoardNumber);
		private string SettingsFileName => string.Format("{0}Unicard{1}Settings.xml", _SettingsDirectory, BoardNumber);
		#endregion

		#region Fields
		private Dictionary<string, AnalogIn> _AnalogIns;

		private Dictionary<string, AnalogOut> _AnalogOuts;

		private Dictionary<string, GCIn> _GCIns;

		private Dictionary<string, GCOut> _GCOuts;

		private Dictionary<string, LED> _LEDs;

		/// <summary>
		/// Maps a component name, the key, to the name of the virtual component linked to it, the
		/// value. Keys are unique, but one virtual name can appear under several keys.
		/// </summary>
		private Dictionary<string, string> _LinkedComponents;

		private Dictionary<string, MPOSBit> _MPOSBits;

		private Dictionary<string, MultiPositionValve> _MultiPositionValves;

		private Dictionary<string, PressureSensor> _PressureSensors;

		private Dictionary<string, Solenoid> _Solenoids;

		private Dictionary<string, TemperatureZone> _TemperatureZones;

		private Dictionary<string, TwoPosValve> _TwoPosValves;

		private Dictionary<string, VoltageSensor> _VoltageSensors;

		/// <summary>
		/// When no log directory is given, the constructor falls back to the map's calibration
		/// path.
		/// </summary>
		readonly string _LogDirectory;
		readonly string _SettingsDirectory;
		readonly string _CalibrationDirectory;

		/// <summary>
		/// Set by the first Dispose call, so later calls do nothing.
		/// </summary>
		private bool disposedValue;

		#endregion

		#region Constructors
		/// <summary>
		/// Unpacks the parameter object and forwards its fields unchanged to the main constructor.
		/// </summary>
		public Unicard(IUnicardParameters parameters) : this(parameters.EventAggregator, parameters.Map, parameters.BoardNumber, parameters.LogDirectory, parameters.CalibrationDirectory, parameters.SettingsDirectory) { }
		public Unicard(IEventAggregator eventAggregator, MapBase map, byte boardNumber, string logDirectory = null, string calibrationDirectory = null, string settingsDirectory = null) : base(eventAggregator)
		{
			// Null arguments fall back to the map's paths: both log and calibration use
			// map.CalibrationPath, and settings uses map.SettingsPath.
			_LogDirectory = logDirectory != null ? logDirectory : map.CalibrationPath;
			_CalibrationDirectory = calibrationDirectory != null ? calibrationDirectory : map.CalibrationPath;
			_SettingsDirectory = settingsDirectory != null ? settingsDirectory : map.SettingsPath;

			BoardNumber = boardNumber;
			this.MapBase = map;

			try
			{
				// Initialization errors are logged, and rethrown only when a component group was
				// not built, so the object never exists with dictionaries still null.
				Initialize();
			}
			catch (Exception e)
			{
				DebugLog.WriteToLog(_LogDirectory, e, $"Unicard{BoardNumber}");
				if (_VoltageSensors == null)
				{
					throw;
				}
			}
		}
		#endregion

		#region Commands

		#region ADD LINK COMPONENT
		/// <summary>
		/// Both names must resolve through GetComponent, which throws for an unknown name. Both
		/// must be one of the five kinds that SupportedVirtualComponent accepts, and the second
		/// must report IsVirtualComponent. The link is stored, but no values are copied until a
		/// later change event fires with virtual components enabled.
		/// </summary>
		public void AddLinkComponent(string componentName, string virtualComponentName)
		{
			var component = GetComponent(componentName);
			var virtualComponent = GetComponent(virtualComponentName);

			SupportedVirtualComponent(component);
			SupportedVirtualComponent(virtualComponent);

			if (!(virtualComponent as IVirtualUnicardComponent).IsVirtualComponent)
			{
				throw new Exception(string.Format("{0} is not a virtual component.", virtualComponentName));
			}
			// Dictionary.Add throws ArgumentException when componentName is already linked, so
			// each component can have only one virtual partner.
			_LinkedComponents.Add(componentName, virtualComponentName);
		}
		#endregion

		#region SET IS MPOS BITS ENABLED
		public void SetIsMPOSBitsEnabled(bool value)
		{
			IsMPOSBitsEnabled = value;
		}
		#endregion

		#region SET IS VIRTUAL COMPONENTS ENABLED
		public void SetIsVitualComponentsEnabled(bool value)
		{
			// Without this guard, enabling twice would attach every handler twice, so each change
			// would be propagated twice.
			if (IsVitualComponentsEnabled == value)
			{
				return;
			}

			IsVitualComponentsEnabled = value;

			if (value)
			{
				SubscribeVirtualComponentEvents();
			}
			else
			{
				UnsubscribeVirtualComponentEvents();
			}
		}
		#endregion

		#endregion

		#region METHODS

		#region LOAD

		#region CREAT DEFAULT SETTINGS
		/// <summary>
		/// Does nothing when no settings directory is configured. An existing settings file is
		/// never overwritten. Errors are logged and swallowed, so LoadSettings then runs against
		/// whatever file exists, if any.
		/// </summary>
		protected void CreateDefaultSettings()
		{
			if (string.IsNullOrWhiteSpace(_SettingsDirectory))
			{
				return;
			}

			try
			{
				if (!Directory.Exists(_SettingsDirectory))
				{
					Directory.CreateDirectory(_SettingsDirectory);
				}

				if (File.Exists(SettingsFileName))
				{
					return;
				}

				var settingsCollection = new SettingsCollection();

				// The default file holds four entries, each stamped with this board's number so
				// that LoadSettings applies them. The Name of each entry must match a property
				// name on this class.
				settingsCollection.Settings.Add(new SettingsItem() { BoardNumber = BoardNumber, Name = "InverseGCReady", Value = false });

				settingsCollection.Settings.Add(new SettingsItem() { BoardNumber = BoardNumber, Name = "GCReadyContactType", Value = ContactType.Normal_Open });

				settingsCollection.Settings.Add(new SettingsItem() { BoardNumber = BoardNumber, Name = "IsSolenoidsInversed", Value = false });

				settingsCollection.Settings.Add(new SettingsItem() { BoardNumber = BoardNumber, Name = "CommFailCountThreshold", Value = 2 });

				var fileHelper = new BelradorFileSerializationHelper<SettingsCollection>();
				fileHelper.Serialize(SettingsFileName, settingsCollection);
				settingsCollection.Settings.Clear();
			}
			catch (Exception e)
			{
				DebugLog.WriteToLog(_LogDirectory, e, $"Unicard{BoardNumber}");
			}
		}
		#endregion

		#region EVENTS

		#region OBJECT EVENTS
		#region ANALOG IN PROPERTY CHANGED
		/// <summary>
		/// Reacts to any property change, not only Value. It copies Zero, Gain and the raw DAC
		/// reading from the source input to its linked analog input. Only the key-to-value
		/// direction is handled here, and only when the target is also an analog input.
		/// </summary>
		void AnalogIn_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (sender is AnalogIn component)
			{
				if (_LinkedComponents.ContainsKey(component.Name))
				{

					var key = _LinkedComponents[component.Name];

					if (_AnalogIns.ContainsKey(key))
					{
						var analogin = GetAnalogIn(_LinkedComponents[component.Name]);
						analogin.Zero.SetValue(component.Zero.Value);
						analogin.Gain.SetValue(component.Gain.Value);
						analogin.SetValue(component.DAC);
					}
				}
			}
		}

		#endregion

		#region ANALOG OUTS PROPERTY CHANGED
		/// <summary>
		/// Only changes to "Value" are propagated. If the sender is a link key, its single target
		/// is updated. Otherwise, every key linked to the sender as a value is updated. Because the
		/// key check comes first, a name that is both a key and a value only propagates forward.
		/// </summary>
		private void AnalogOuts_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (e.PropertyName == "Value")
			{
				var analogout = sender as AnalogOut;

				if (_LinkedComponents.ContainsKey(analogout.Name))
				{

					var key = _LinkedComponents[analogout.Name];
					if (_AnalogOuts.ContainsKey(key))
					{
						GetAnalogOut(_LinkedComponents[analogout.Name]).SetValue(analogout.Value);
						return;
					}

					// A target of a different kind gets a converted value: a solenoid reacts only
					// to 255 or 0, and a temperature zone is turned fully on for 255 and off for
					// anything else.
					var component = GetComponent(key);

					if (component is Solenoid)
					{
						SetSolenoidFromAnalogOut(component, analogout.Value);
					}
					else if (component is TemperatureZone)
					{
						SetTemperatureZoneFromAnalogOut(component, analogout.Value);
					}
				}
				else if (_LinkedComponents.ContainsValue(analogout.Name))
				{
					// Walks the entire link table, because one virtual output can be the target of
					// several keys. The continue statement moves on to the next matching key after
					// a same-kind update.
					foreach (var item in _LinkedComponents)
					{
						if (item.Value != analogout.Name) { continue; }

						if (_AnalogOuts.ContainsKey(item.Key))
						{
							GetAnalogOut(item.Key).SetValue(analogout.Value);
							continue;
						}

						var component = GetComponent(item.Key);

						if (component is Solenoid)
						{
							SetSolenoidFromAnalogOut(component, analogout.Value);
						}
						else if (component is TemperatureZone)
						{
							SetTemperatureZoneFromAnalogOut(component, analogout.Value);
						}
					}
				}
			}
		}

		#endregion

		#region HEATER SETPOINT CHANGED
		/// <summary>
		/// The sender is a Heater whose Name is assumed to equal its zone's key, because the
		/// forward branch looks that zone up with GetTemperatureZone(heater.Name). The handler uses
		/// heater.Value rather than the value argument.
		/// </summary>
		void Heater_SetpointChanged(object sender, double value)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (sender is Heater heater)
			{
				if (_LinkedComponents.ContainsKey(heater.Name))
				{
					var key = _LinkedComponents[heater.Name];
					if (_TemperatureZones.ContainsKey(key))
					{
						// In the forward direction, Zero and Gain are copied from the source zone
						// before the setpoint, so the target uses the same calibration. The
						// reverse direction below copies only the setpoint.
						var linkedHeater = GetTemperatureZone(_LinkedComponents[heater.Name]);
						var thisTemperatureZone = GetTemperatureZone(heater.Name);
						linkedHeater.Zero.SetValue(thisTemperatureZone.Zero.Value);
						linkedHeater.Gain.SetValue(thisTemperatureZone.Gain.Value);
						linkedHeater.Controller.SetSetpoint(heater.Value);
						return;
					}

					var component = GetComponent(key);
					// Cross-kind targets treat a setpoint of double.MaxValue as on and
					// double.MinValue as off. Any other setpoint leaves them unchanged.
					if (component is Solenoid)
					{
						SetSolenoidFromTemperatureZone(component, heater.Value);
					}
					else if (component is AnalogOut)
					{
						SetAnalogOutFromTemperatureZone(component, heater.Value);
					}
				}
				else if (_LinkedComponents.ContainsValue(heater.Name))
				{
					foreach (var item in _LinkedComponents)
					{
						if (item.Value != heater.Name) { continue; }
						if (_TemperatureZones.ContainsKey(item.Key))
						{
							GetTemperatureZone(item.Key).Controller.SetSetpoint(heater.Value);
							continue;
						}

						var component = GetComponent(item.Key);
						if (component is Solenoid)
						{
							SetSolenoidFromTemperatureZone(component, heater.Value);
						}
						else if (component is AnalogOut)
						{
							SetAnalogOutFromTemperatureZone(component, heater.Value);
						}
					}
				}
			}
		}
		#endregion

		#region HEATER MAX CHANGED
		/// <summary>
		/// Propagates heater max only between temperature zones. Links to any other kind are
		/// ignored here.
		/// </summary>
		void HeaterMax_SetpointChanged(object sender, byte value)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (sender is Heater heater)
			{
				if (_LinkedComponents.ContainsKey(heater.Name))
				{
					var key = _LinkedComponents[heater.Name];
					if (_TemperatureZones.ContainsKey(key))
					{
						GetTemperatureZone(_LinkedComponents[heater.Name]).Controller.SetHeaterMax(heater.HeaterMax.Value);
						return;
					}
				}
				else if (_LinkedComponents.ContainsValue(heater.Name))
				{
					foreach (var item in _LinkedComponents)
					{
						if (item.Value != heater.Name) { continue; }
						if (_TemperatureZones.ContainsKey(item.Key))
						{
							GetTemperatureZone(item.Key).Controller.SetHeaterMax(heater.HeaterMax.Value);
							continue;
						}
					}
				}
			}
		}
		#endregion

		#region PRESSURE SENSOR PROPERTY CHANGED
		/// <summary>
		/// Mirrors AnalogIn_PropertyChanged for pressure sensors: it fires on any property change,
		/// copies Zero, Gain and DAC, works only forward, and only to another pressure sensor.
		/// </summary>
		void PressureSensor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (sender is PressureSensor component)
			{
				if (_LinkedComponents.ContainsKey(component.Name))
				{

					var key = _LinkedComponents[component.Name];

					if (_PressureSensors.ContainsKey(key))
					{
						var pressureSensor = GetPressureSensor(_LinkedComponents[component.Name]);
						pressureSensor.Zero.SetValue(component.Zero.Value);
						pressureSensor.Gain.SetValue(component.Gain.Value);
						pressureSensor.SetValue(component.DAC);
					}
				}
			}
		}
		#endregion

		#region SOLENOID PROPERTY CHANGED
		/// <summary>
		/// Only "Value" changes are propagated. The same pattern as the analog output handler is
		/// used: forward to one target, or in reverse to every key whose value is this solenoid.
		/// </summary>
		void Solenoid_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}

			if (e.PropertyName == "Value")
			{
				var solenoid = sender as Solenoid;

				if (_LinkedComponents.ContainsKey(solenoid.Name))
				{

					var key = _LinkedComponents[solenoid.Name];

					if (_Solenoids.ContainsKey(key))
					{
						GetSolenoid(key).SetValue(solenoid.Value);
						return;
					}

					var component = GetComponent(key);

					// An analog output target receives the bool through its bool SetValue. A
					// temperature zone target gets heater max 255 and is switched to match the
					// solenoid.
					if (component is AnalogOut)
					{
						SetAnalogOutFromSolenoid(component, solenoid.Value);
					}
					else if (component is TemperatureZone)
					{
						SetTemperatureZoneFromSolenoid(component, solenoid.Value);
					}
				}
				else if (_LinkedComponents.ContainsValue(solenoid.Name))
				{
					foreach (var item in _LinkedComponents)
					{
						if (item.Value != solenoid.Name) { continue; }

						if (_Solenoids.ContainsKey(item.Key))
						{
							GetSolenoid(item.Key).SetValue(solenoid.Value);
							continue;
						}

						var component = GetComponent(item.Key);

						if (component is AnalogOut)
						{
							SetAnalogOutFromSolenoid(component, solenoid.Value);
						}
						else if (component is TemperatureZone)
						{
							SetTemperatureZoneFromSolenoid(component, solenoid.Value);
						}
					}
				}
			}
		}

		#endregion

		#region THERMO COUPLE VALUE CHANGED
		/// <summary>
		/// Copies a thermocouple reading into the linked temperature zone's value, in either
		/// direction, but only between temperature zones.
		/// </summary>
		void ThermoCouple_ValueChanged(object sender, double value)
		{
			if (_LinkedComponents.Count == 0)
			{
				return;
			}
			if (sender is ThermoCouple component)
			{
				if (_LinkedComponents.ContainsKey(component.Name))
				{
					var key = _LinkedComponents[component.Name];
					if (_TemperatureZones.ContainsKey(key))
					{
						GetTemperatureZone(_LinkedComponents[component.Name]).SetValue(component.Value);
						return;
					}

				}
				else if (_LinkedComponents.ContainsValue(component.Name))
				{
					foreach (var item in _LinkedComponents)
					{
						if (item.Value != component.Name) { continue; }
						if (_TemperatureZones.ContainsKey(item.Key))
						{
							GetTemperatureZone(item.Key).SetValue(component.Value);
							continue;
						}
					}
				}
			}
		}
		#endregion
		#endregion

		#region SUBSCRIBE VIRTUAL COMPONENT EVENTS
		/// <summary>
		/// Every component in these five groups gets a handler, whether or not it is linked; each
		/// handler checks the link table itself. Groups with no handler, such as GC inputs and
		/// LEDs, never propagate changes.
		/// </summary>
		private void SubscribeVirtualComponentEvents()
		{
			foreach (var item in _Solenoids)
			{
				item.Value.PropertyChanged += Solenoid_PropertyChanged;
			}

			foreach (var item in _AnalogOuts)
			{
				item.Value.PropertyChanged += AnalogOuts_PropertyChanged;
			}

			foreach (var item in _TemperatureZones)
			{
				item.Value.SetpointChanged += Heater_SetpointChanged;
				item.Value.HeaterMaxChanged += HeaterMax_SetpointChanged;
				item.Value.ThermoCoupleChanged += ThermoCouple_ValueChanged;
			}

			foreach (var item in _PressureSensors)
			{
				item.Value.PropertyChanged += PressureSensor_PropertyChanged;
			}

			foreach (var item in _AnalogIns)
			{
				item.Value.PropertyChanged += AnalogIn_PropertyChanged;
			}
		}
		#endregion

		#region UNSUBSCRIBE VIRTUAL COMPONENT EVENTS
		/// <summary>
		/// Must detach exactly what SubscribeVirtualComponentEvents attached. Otherwise the
		/// components would keep calling back into this board after it is disabled or disposed.
		/// </summary>
		private void UnsubscribeVirtualComponentEvents()
		{
			foreach (var item in _Solenoids)
			{
				item.Value.PropertyChanged -= Solenoid_PropertyChanged;
			}

			foreach (var item in _AnalogOuts)
			{
				item.Value.PropertyChanged -= AnalogOuts_PropertyChanged;
			}

			foreach (var item in _TemperatureZones)
			{
				item.Value.SetpointChanged -= Heater_SetpointChanged;
				item.Value.HeaterMaxChanged -= HeaterMax_SetpointChanged;
				item.Value.ThermoCoupleChanged -= ThermoCouple_ValueChanged;
			}

			foreach (var item in _PressureSensors)
			{
				item.Value.PropertyChanged -= PressureSensor_PropertyChanged;
			}

			foreach (var item in _AnalogIns)
			{
				item.Value.PropertyChanged -= AnalogIn_PropertyChanged;
			}
		}
		#endregion

		#region WIRE UP LINK EVENT HANDLING

		/// <summary>
		/// The explicit cast to IComponentSetValue&lt;bool&gt; selects the analog output's bool
		/// setter rather than its byte one.
		/// </summary>
		private void SetAnalogOutFromSolenoid(object component, bool value)
		{
			if (component is AnalogOut analogOut)
			{
				((IComponentSetValue<bool>)analogOut).SetValue(value);
			}
		}

		/// <summary>
		/// Only the two extreme setpoints act: double.MaxValue sets the output on and
		/// double.MinValue sets it off. Any other setpoint is ignored.
		/// </summary>
		private void SetAnalogOutFromTemperatureZone(object component, double value)
		{
			if (component is AnalogOut)
			{
				IComponentSetValue<bool> analogOut = component as AnalogOut;
				if (value == double.MaxValue)
				{
					analogOut.SetValue(true);
				}
				else if (value == double.MinValue)
				{
					analogOut.SetValue(false);
				}
			}
		}

		/// <summary>
		/// A byte of 255 turns the solenoid on and 0 turns it off. A middle value such as 128
		/// leaves it unchanged.
		/// </summary>
		private void SetSolenoidFromAnalogOut(object component, byte value)
		{
			if (component is Solenoid solenoid)
			{
				if (value == 255)
				{
					solenoid.SetValue(true);
				}

				else if (value == 0)
				{
					solenoid.SetValue(false);
				}
			}
		}

		/// <summary>
		/// Uses the same extreme-value rule as SetAnalogOutFromTemperatureZone, applied to a
		/// solenoid.
		/// </summary>
		private void SetSolenoidFromTemperatureZone(object component, double value)
		{
			if (component is Solenoid solenoid)
			{
				if (value == double.MaxValue)
				{
					solenoid.SetValue(true);
				}
				else if (value == double.MinValue)
				{
					solenoid.SetValue(false);
				}
			}
		}

		/// <summary>
		/// Unlike the solenoid conversion, every value other than 255 switches the zone off. For
		/// example, 128 sets heater max 0 and the controller to false.
		/// </summary>
		private void SetTemperatureZoneFromAnalogOut(object component, byte value)
		{
			if (component is TemperatureZone)
			{
				ITemperatureZone<bool> tempZone = component as TemperatureZone;
				if (value == 255)
				{
					tempZone.Controller.SetHeaterMax(255);
					((IComponentSetValue<bool>)tempZone.Controller).SetValue(true);
				}
				else
				{
					tempZone.Controller.SetHeaterMax(0);
					((IComponentSetValue<bool>)tempZone.Controller).SetValue(false);
				}
			}
		}

		/// <summary>
		/// Heater max is always raised to 255 before switching, so turning the solenoid off leaves
		/// the zone at full max but with the controller off.
		/// </summary>
		private void SetTemperatureZoneFromSolenoid(object component, bool value)
		{
			if (component is TemperatureZone)
			{
				ITemperatureZone<bool> tempZone = component as TemperatureZone;
				tempZone.Controller.SetHeaterMax(255);
				((IComponentSetValue<bool>)tempZone.Controller).SetValue(value);
			}
		}

		#endregion

		#region SUPPORTED VIRTUAL COMPONENT
		/// <summary>
		/// Returns silently for the five kinds that the link handlers know how to convert. Any
		/// other kind throws with the component's name.
		/// </summary>
		private void SupportedVirtualComponent(object component)
		{
			if (component is Solenoid)
			{
				return;
			}
			if (component is AnalogIn)
			{
				return;
			}
			if (component is TemperatureZone)
			{
				return;
			}
			if (component is PressureSensor)
			{
				return;
			}
			if (component is AnalogOut)
			{
				return;
			}

			throw new Exception(String.Format("{0} unsupported component for virtual component.", (component as IComponentBase).Name));
		}
		#endregion

		#endregion

		#region GET COMPONENT
		/// <summary>
		/// Searches the groups in a fixed order and returns the first match, so a name present in
		/// two groups resolves to the earlier group. It never returns null: a name found in no
		/// group throws NotImplementedException.
		/// </summary>
		private object GetComponent(string componentName)
		{
			object component = this.GetFromDictionary<AnalogIn>(_AnalogIns, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<AnalogOut>(_AnalogOuts, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<GCIn>(_GCIns, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<GCOut>(_GCOuts, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<MPOSBit>(_MPOSBits, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<LED>(_LEDs, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<MultiPositionValve>(_MultiPositionValves, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<Solenoid>(_Solenoids, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<PressureSensor>(_PressureSensors, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<TemperatureZone>(_TemperatureZones, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<TwoPosValve>(_TwoPosValves, componentName);
			if (component != null) { return component; }
			component = this.GetFromDictionary<VoltageSensor>(_VoltageSensors, componentName);
			if (component != null) { return component; }
			throw new NotImplementedException("Component Not Found.");
		}

		/// <summary>
		/// Returns null instead of throwing, so that GetComponent can try each group in turn.
		/// </summary>
		private object GetFromDictionary<T>(Dictionary<string, T> dictonary, string componentName) where T : IComponentBase
		{
			if (dictonary.Keys.Contains(componentName))
			{
				return dictonary[componentName];

			}
			return null;
		}
		#endregion

		#region INIT
		/// <summary>
		/// Builds every component group, sets the multi-position valve to 1, and for any board
		/// other than 0 loads calibration, writes default settings if missing, and loads settings,
		/// in that order.
		/// </summary>
		private void Initialize()
		{
			// The link table is created before the factories run. If a factory throws, the
			// constructor logs and rethrows the error.
			_LinkedComponents = new Dictionary<string, string>();
			_AnalogIns = Factory.GetAnalogIns(EventAggregator, BoardNumber, typeof(IAnalogIns), MapBase);
			_AnalogOuts = Factory.GetAnalogOuts(EventAggregator, BoardNumber, typeof(IAnalogOuts), MapBase);
			_GCIns = Factory.GetGCIns(EventAggregator, BoardNumber, typeof(IGCIns), MapBase);
			_GCOuts = Factory.GetGCOuts(EventAggregator, BoardNumber, typeof(IGCOuts), MapBase);
			_MPOSBits = Factory.GetMPOSBits(EventAggregator, BoardNumber, typeof(IMPOSBits), MapBase);
			_LEDs = Factory.GetLEDs(EventAggregator, BoardNumber, typeof(ILEDs), MapBase);
			_MultiPositionValves = Factory.GetMultiPositionValves(EventAggregator, BoardNumber, typeof(IMultiPositionValves), MapBase);
			_PressureSensors = Factory.GetPressureSensors(EventAggregator, BoardNumber, typeof(IPressureSensors), MapBase);
			_Solenoids = Factory.GetSolenoids(EventAggregator, BoardNumber, typeof(ISolenoids), MapBase);
			_TemperatureZones = Factory.GetTemperatureZones(EventAggregator, BoardNumber, typeof(ITemperatureZones), MapBase);
			_TwoPosValves = Factory.GetTwoPosValves(EventAggregator, BoardNumber, typeof(ITwoPosValves), MapBase);
			_VoltageSensors = Factory.GetVoltageSensors(EventAggregator, BoardNumber, typeof(IVoltageSensors), MapBase);

			MultiPositionValve = 1;

			if (BoardNumber == 0)
			{
				// Don't load cal or settings. this is the null unicard
				return;
			}

			// Calibration is loaded before settings. CreateDefaultSettings runs before
			// LoadSettings, so on a first run the defaults it writes are read straight back.
			LoadCalibrationData();

			CreateDefaultSettings();
			LoadSettings();
		}
		#endregion

		#region LOAD CALIBRATION DATA
		/// <summary>
		/// A failed or missing file leaves every component's factory calibration unchanged. Each
		/// stored key is a logical name that is passed through the map before lookup.
		/// </summary>
		private void LoadCalibrationData()
		{

			var fileHelper = new BelradorFileSerializationHelper<CalibrationCollections>();
			var file = fileHelper.Deserialize(CalibrationFileName);
			if (!file.WasSuccessful)
			{
				return;
			}

			foreach (var item in file.DeserializedModel.CalibrationItems)
			{
				// GetComponent throws for a mapped name that no group holds, which aborts loading
				// and reaches the constructor's catch. A component that is not
				// ICalibration<double> becomes null through the cast and is skipped.
				var component = GetComponent(MapBase.GetMapItemValue(item.Key)) as ICalibration<double>;

				if (component != null)
				{
					component.Gain.SetValue(item.Gain);
					component.Zero.SetValue(item.Zero);
				}
			}
		}
		#endregion

		#region LOAD SETTINGS
		/// <summary>
		/// Only entries stamped with this board's number are applied, each assigned to the property
		/// of the same name. A failing entry is skipped silently, so the remaining entries still
		/// load.
		/// </summary>
		private void LoadSettings()
		{
			var fileHelper = new BelradorFileSerializationHelper<SettingsCollection>();
			var file = fileHelper.Deserialize(SettingsFileName);
			if (!file.WasSuccessful)
			{
				return;
			}

			foreach (var item in file.DeserializedModel.Settings)
			{
				if (item.BoardNumber == BoardNumber)
				{
					try
					{
						ReflectionHelper.SetPropertyValue(this, item.Name, item.Value);
					}
					catch (Exception)
					{
					}
				}
			}

			// Applies a floor even when the file omits the entry. For example, a stored 0 becomes
			// 2, while 5 stays 5.
			if(CommFailCountThreshold < 2)
			{
				CommFailCountThreshold = 2;
			}
		}
		#endregion

		#endregion

		#region TO STRING
		/// <summary>
		/// This string is the same text used as the log tag elsewhere in this class.
		/// </summary>
		public override string ToString()
		{
			return $"Unicard{BoardNumber.ToString()}";
		}
		#endregion

		#endregion
		#region IDisposable Support

		/// <summary>
		/// Performs the managed cleanup; this class declares no finalizer.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Only temperature zones are disposed here; the other components are just dropped.
		/// Handlers are detached first, and only if they were attached, so that a zone raising
		/// events during disposal does not call back into this board.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					if (IsVitualComponentsEnabled)
					{
						UnsubscribeVirtualComponentEvents();
					}

					foreach (var item in _TemperatureZones)
					{
						item.Value.Dispose();
					}
				}

				disposedValue = true;
			}
		}
		#endregion
	}
}
