/*
 * Exposes the eight position pressure readings held by a UnicardController. Positions 1 and 2 are
 * fetched from the controller's pressure sensor set, and positions 3 to 8 from its analog inputs.
 * Each one is looked up by string name on every access. GetPositionPressure turns a
 * ChannelPosition into the matching reading's Value, and Refresh asks the controller to refresh
 * all eight by name. The two collection properties return the value collections the controller
 * gives for each group.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Belrador.SL2.Controllers;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Interfaces;

namespace Norlanex.Infrastructure.Models
{
    public class PressureSensors : BindableBase, IPressureSensors, IRegularPressureSensors, IMFCPressureSensors
    {       
        #region Constructors

		internal PressureSensors(UnicardController controller)
        {
            _Controller = controller;
        }

        #endregion

		#region Fields

		private readonly UnicardController _Controller;

		#endregion

        #region Properties

    	/// <summary>
    	/// Positions 1 and 2 use GetPressureSensor, while positions 3 to 8 use GetAnalogIn; both
    	/// return ICalibration&lt;double&gt;.
    	/// </summary>
    	public ICalibration<double> Position1Pressure
        {
            get
            {
				return _Controller.GetPressureSensor("Position1Pressure");
			}
		}

        public ICalibration<double> Position2Pressure
        {
            get
            {
				return _Controller.GetPressureSensor("Position2Pressure");
			}
		}
	
        public ICalibration<double> Position3Pressure
        {
            get
            {
				return _Controller.GetAnalogIn("Position3Pressure");
			}
		}
		
        public ICalibration<double> Position4Pressure
        {
            get
            {
				return _Controller.GetAnalogIn("Position4Pressure");
			}
		}
		
        public ICalibration<double> Position5Pressure
        {
            get 
            {
				return _Controller.GetAnalogIn("Position5Pressure");
			}
		}
		
        public ICalibration<double> Position6Pressure
        {
            get
            {
				return _Controller.GetAnalogIn("Position6Pressure");
			}
		}
		
        public ICalibration<double> Position7Pressure
        {
            get
            {
				return _Controller.GetAnalogIn("Position7Pressure");
			}
		}
		
        public ICalibration<double> Position8Pressure
        {
            get
            {
				return _Controller.GetAnalogIn("Position8Pressure");
			}
		}
		
		/// <summary>
		/// A Dictionary ValueCollection is a view over the values of the dictionary it came from,
		/// so enumerating it shows that dictionary's contents at the time of enumeration.
		/// </summary>
		internal Dictionary<string, ICalibration<double>>.ValueCollection AnalogInPressureSensors
        {
            get
            {
                return _Controller.GetAnalogIns();
            }
        }

        internal Dictionary<string, ICalibration<double>>.ValueCollection RegularPressureSensors
        {
            get
            {
                return _Controller.GetPressureSensors();
            }
        }

        #endregion

        #region Methods

		/// <summary>
		/// The names listed here must stay in step with the names used by the property getters
		/// above.
		/// </summary>
		public void Refresh()
		{
			_Controller.RefreshComponent("Position1Pressure");
			_Controller.RefreshComponent("Position2Pressure");
			_Controller.RefreshComponent("Position3Pressure");
			_Controller.RefreshComponent("Position4Pressure");
			_Controller.RefreshComponent("Position5Pressure");
			_Controller.RefreshComponent("Position6Pressure");
			_Controller.RefreshComponent("Position7Pressure");
			_Controller.RefreshComponent("Position8Pressure");
		}

        /// <summary>
        /// Each case reads the sensor afresh through its property. Any position outside One to
        /// Eight throws NotSupportedException.
        /// </summary>
        internal double GetPositionPressure(ChannelPosition position)
        {
            switch (position)
            {
                case ChannelPosition.One: return Position1Pressure.Value;
                case ChannelPosition.Two: return Position2Pressure.Value;
                case ChannelPosition.Three: return Position3Pressure.Value;
                case ChannelPosition.Four: return Position4Pressure.Value;
                case ChannelPosition.Five: return Position5Pressure.Value;
                case ChannelPosition.Six: return Position6Pressure.Value;
                case ChannelPosition.Seven: return Position7Pressure.Value;
                case ChannelPosition.Eight: return Position8Pressure.Value;

                default:
                    throw new NotSupportedException("GetPostionPressure: position must be between 1-8");
            }
        }

        #endregion
    }
}
