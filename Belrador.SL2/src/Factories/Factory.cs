/*
 * Builds the per-board component models by reflection over an interface type: each public property
 * of the type becomes one model, created with the shared event aggregator and the board number.
 * Each model carries two names: its property name, and the component name that mapBase maps that
 * property name to. Each Get method returns a new dictionary keyed by the mapped component name,
 * so callers look components up by mapped name, not property name. Every method follows the same
 * steps and differs only in model type, in how properties are enumerated and in whether a virtual
 * flag is passed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Belrador.Common.Functions;
using Belrador.MVVM.Utils.Reflection;
using Belrador.SL2.Models.Base;
using Prism.Events;
using Belrador.SL2.Interfaces;

namespace Belrador.SL2.Factories
{
    /// <summary>
    /// Holds no state of its own, so the builders can be called in any order and repeated; each
    /// call returns a fresh dictionary of fresh models.
    /// </summary>
    internal static class Factory
    {
        /// <summary>
        /// Enumerates properties through ReflectionHelper.GetPublicProperties and marks an input
        /// virtual exactly when the property's declaring type is IVirtualAnalogIns; a property
        /// declared on any other type gives a non-virtual model.
        /// </summary>
        internal static Dictionary<string, Models.AnalogIn> GetAnalogIns(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);

            var rawItems = new Dictionary<string, Models.AnalogIn>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var Property in Properties)
            {
                var PropertyName = Property.Name;
                var IsVirtual = Property.DeclaringType == typeof(IVirtualAnalogIns);

                // The mapped name becomes the dictionary key, so two properties that map to the
                // same component name make Dictionary.Add throw ArgumentException and abort the
                // whole build.
                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myAnalogIn = new Models.AnalogIn(eventAggregator, boardNumber, PropertyName, ComponentName, IsVirtual);

                // Example: a property AnalogIn1 mapped to "OvenPressure" gets event publishing
                // switched on, while a property whose map value equals its own name keeps whatever
                // publishing setting the constructor gave it.
                if (PropertyName != ComponentName)
                {
                    myAnalogIn.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myAnalogIn);
            }

            return rawItems;
        }

        /// <summary>
        /// Same steps as GetAnalogIns; here the virtual flag is set only for properties declared by
        /// IVirtualAnalogOuts.
        /// </summary>
        internal static Dictionary<string, Models.AnalogOut> GetAnalogOuts(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);

            var rawItems = new Dictionary<string, Models.AnalogOut>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var Property in Properties)
            {
                var PropertyName = Property.Name;
                var IsVirtual = Property.DeclaringType == typeof(IVirtualAnalogOuts);

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myAnalogOut = new Models.AnalogOut(eventAggregator, boardNumber, PropertyName, ComponentName, IsVirtual);

                if (PropertyName != ComponentName)
                {
                    myAnalogOut.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myAnalogOut);
            }

            return rawItems;
        }

        /// <summary>
        /// Unlike the analog builders, this uses Type.GetProperties directly, and it computes no
        /// virtual flag. For an interface type that call returns only the properties declared on
        /// that interface, not those of interfaces it extends, and it promises no particular order.
        /// </summary>
        internal static Dictionary<string, Models.GCIn> GetGCIns(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.GCIn>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myGCIn = new Models.GCIn(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myGCIn.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myGCIn);
            }

            return rawItems;
        }

        /// <summary>
        /// Same enumeration as GetGCIns. A property whose mapped name differs from its own name
        /// yields an output model that publishes events.
        /// </summary>
        internal static Dictionary<string, Models.GCOut> GetGCOuts(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.GCOut>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myGCOut = new Models.GCOut(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myGCOut.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myGCOut);
            }

            return rawItems;
        }

        /// <summary>
        /// Example: an interface declaring MPOSBit1, MPOSBit2 and MPOSBit3, each mapped to a
        /// distinct name, yields a three-entry dictionary keyed by those mapped names.
        /// </summary>
        internal static Dictionary<string, Models.MPOSBit> GetMPOSBits(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.MPOSBit>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myMPOSBit = new Models.MPOSBit(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myMPOSBit.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myMPOSBit);
            }

            return rawItems;
        }

        /// <summary>
        /// Uses Type.GetProperties, so only properties declared directly on the given interface
        /// become LEDs.
        /// </summary>
        internal static Dictionary<string, Models.LED> GetLEDs(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.LED>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myLED = new Models.LED(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myLED.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myLED);
            }

            return rawItems;
        }

        /// <summary>
        /// One model per declared property. The models take no virtual flag, so every valve built
        /// here is created the same way apart from its names.
        /// </summary>
        internal static Dictionary<string, Models.MultiPositionValve> GetMultiPositionValves(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.MultiPositionValve>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myMultiPositionValve = new Models.MultiPositionValve(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myMultiPositionValve.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myMultiPositionValve);
            }

            return rawItems;
        }

        /// <summary>
        /// Virtual-aware like the analog builders: a sensor is virtual only when its property is
        /// declared by IVirtualPressureSensors.
        /// </summary>
        internal static Dictionary<string, Models.PressureSensor> GetPressureSensors(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);

            var rawItems = new Dictionary<string, Models.PressureSensor>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var Property in Properties)
            {
                var PropertyName = Property.Name;
                var IsVirtual = Property.DeclaringType == typeof(IVirtualPressureSensors);

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myPressureSensor = new Models.PressureSensor(eventAggregator, boardNumber, PropertyName, ComponentName, IsVirtual);

                if (PropertyName != ComponentName)
                {
                    myPressureSensor.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myPressureSensor);
            }

            return rawItems;
        }

        /// <summary>
        /// The virtual flag comes from whether IVirtualSolenoids declares the property. Mapping
        /// still decides both the dictionary key and event publishing.
        /// </summary>
        internal static Dictionary<string, Models.Solenoid> GetSolenoids(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.Solenoid>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var Property in Properties)
            {
                var PropertyName = Property.Name;
                var IsVirtual = Property.DeclaringType == typeof(IVirtualSolenoids);

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var mySolenoid = new Models.Solenoid(eventAggregator, boardNumber, PropertyName, ComponentName, IsVirtual);

                if (PropertyName != ComponentName)
                {
                    mySolenoid.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, mySolenoid);
            }

            return rawItems;
        }

        /// <summary>
        /// Temperature zones are built like the other virtual-aware components, with
        /// IVirtualTemperatureZones as the declaring type that marks a zone virtual.
        /// </summary>
        internal static Dictionary<string, Models.TemperatureZone> GetTemperatureZones(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);

            var rawItems = new Dictionary<string, Models.TemperatureZone>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var Property in Properties)
            {
                var PropertyName = Property.Name;
                var IsVirtual = Property.DeclaringType == typeof(IVirtualTemperatureZones);

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myTemperatureZone = new Models.TemperatureZone(eventAggregator, boardNumber, PropertyName, ComponentName, IsVirtual);

                if (PropertyName != ComponentName)
                {
                    myTemperatureZone.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myTemperatureZone);
            }

            return rawItems;
        }

        /// <summary>
        /// Enumerates through ReflectionHelper like the virtual-aware builders but always passes
        /// false, so no two-position valve built here is virtual, whichever interface declares its
        /// property.
        /// </summary>
        internal static Dictionary<string, Models.TwoPosValve> GetTwoPosValves(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.TwoPosValve>();

            var Properties = ReflectionHelper.GetPublicProperties(type);

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myTwoPosValve = new Models.TwoPosValve(eventAggregator, boardNumber, PropertyName, ComponentName, false);

                if (PropertyName != ComponentName)
                {
                    myTwoPosValve.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myTwoPosValve);
            }

            return rawItems;
        }

        /// <summary>
        /// Plain enumeration through Type.GetProperties with no virtual flag, matching the GC,
        /// MPOS, LED and multi-position valve builders.
        /// </summary>
        internal static Dictionary<string, Models.VoltageSensor> GetVoltageSensors(IEventAggregator eventAggregator, byte boardNumber, Type type, MapBase mapBase)
        {
            Information.IsTypeInterface(type);
            var rawItems = new Dictionary<string, Models.VoltageSensor>();

            var Properties = type.GetProperties();

            foreach (var item in Properties)
            {
                var PropertyName = item.Name;

                var ComponentName = GetComponentNameFromKey(mapBase, PropertyName);

                var myVoltageSensor = new Models.VoltageSensor(eventAggregator, boardNumber, PropertyName, ComponentName);

                if (PropertyName != ComponentName)
                {
                    myVoltageSensor.SetCanPublishEvents(true);
                }

                rawItems.Add(ComponentName, myVoltageSensor);
            }

            return rawItems;
        }

        /// <summary>
        /// Single point through which every builder resolves names; a change to this lookup changes
        /// both the dictionary keys and which models publish events.
        /// </summary>
        private static string GetComponentNameFromKey(MapBase mapBase, string key)
        {
            return mapBase.GetMapItemValue(key);
        }
    }
}
