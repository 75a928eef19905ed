/*
 * Serializable record of one component's calibration, identified by key and board number and
 * holding integer gain and zero.
 */
using System;

namespace Belrador.SL2.Models.Serializable
{
    public class CalibrationItem
    {
        public string Key
        {
            get; set;
        }
        public byte BoardNumber
        {
            get; set;
        }
        public int Gain 
        { 
            get; set;
        }
        public int Zero
        {
            get; set;
        }
    }
}
