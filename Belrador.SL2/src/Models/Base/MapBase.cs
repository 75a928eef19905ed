/*
 * Builds a map from each public property name of the listed IO interfaces (analog and GC ins and
 * outs, MPOS bits, LEDs, pressure and voltage sensors, solenoids, temperature zones, two-position
 * and multi-position valves) to the member of the derived class that claims it. Initialize first
 * maps every key to itself, then UpdateMap reads every interface property of the concrete type;
 * the getters call SetMapItemKey, which rewrites the entry to the calling member's name.
 * GetMapItemValue later looks entries up by the caller's member name.
 */
using Belrador.MVVM.Utils.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Interfaces = Belrador.SL2.Interfaces;

namespace Belrador.SL2.Models.Base
{
    public abstract class MapBase
    {
        private Dictionary<string, string> _MapItems;   // Store Map items to be used later in the IO cards

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapBase"/> class.
        /// </summary>
        public MapBase()
        {
            // Runs inside the base constructor, so the derived getters reached through UpdateMap
            // execute before any derived constructor body.
            Initialize();
        }

        #endregion

        #region Properties

        public abstract string CalibrationPath { get; }

        public abstract string SettingsPath { get; }

        #endregion

        #region Methods

        /// <summary>
        /// With no argument the key is the calling member's name; a name that is not in the map
        /// throws KeyNotFoundException.
        /// </summary>
        internal string GetMapItemValue([CallerMemberName] string key = "") => _MapItems[key];

        internal IEnumerable<string> GetMapItemValues() => _MapItems.Values;

        [Obsolete("Use SetMapItemKey")]
        protected T MapItem<T>(string key, [CallerMemberName]string componentName = null)
        {
            // A key still mapped to itself is unclaimed; a second claim throws, and a key missing
            // from the map throws KeyNotFoundException from the indexer.
            if (_MapItems[key] != key)
            {
                throw new Exception($"{key} Key is already mapped.");
            }

            _MapItems[key] = componentName;
            return default(T);                                          // Return default value to satisfy compiler
        }

        /// <summary>
        /// E.g. a getter named Vent calling SetMapItemKey with key Solenoid1 changes that entry
        /// from Solenoid1 to Vent.
        /// </summary>
        protected T SetMapItemKey<T>(string key, [CallerMemberName]string componentName = null)
        {
            if (_MapItems[key] != key)
            {
                throw new Exception($"{key} Key is already mapped.");
            }

            _MapItems[key] = componentName;
            return default(T);                                          // Return default value to satisfy compiler
        }

        protected void UpdateMap()
        {
            // GetInterfaces returns every interface the concrete type implements, inherited ones
            // included, so getters of all of them run.
            foreach(var i in GetType().GetInterfaces())            // For each interface
            {
                var name = i.Name;

                foreach (var p in i.GetProperties())                    // For each property
                {
                    var propertyName = p.Name;

                    p.GetValue(this);                                   // This will trigger the MapItem property to update the items
                }
            }
        }

        #endregion

        #region Methods

        private void AddMapItem(Type type)
        {
            foreach (var propery in ReflectionHelper.GetPublicProperties(type))
            {
                // Dictionary.Add throws ArgumentException if two of the listed interfaces share a
                // property name.
                _MapItems.Add(propery.Name, propery.Name);
            }
        }

        private void Initialize()
        {
            _MapItems = new Dictionary<string, string>();

            AddMapItem(typeof(Interfaces.IAnalogIns));
            AddMapItem(typeof(Interfaces.IAnalogOuts));
            AddMapItem(typeof(Interfaces.IGCIns));
            AddMapItem(typeof(Interfaces.IGCOuts));
            AddMapItem(typeof(Interfaces.IMPOSBits));
            AddMapItem(typeof(Interfaces.ILEDs));
            AddMapItem(typeof(Interfaces.IPressureSensors));
            AddMapItem(typeof(Interfaces.ISolenoids));
            AddMapItem(typeof(Interfaces.ITemperatureZones));
            AddMapItem(typeof(Interfaces.ITwoPosValves));
            AddMapItem(typeof(Interfaces.IVoltageSensors));
            AddMapItem(typeof(Interfaces.IMultiPositionValves));

            UpdateMap();
        }

        #endregion
    }
}
