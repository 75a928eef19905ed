/*
 * Serializable holder of calibration entries, created with an empty list whose contents callers
 * fill.
 */
using System;
using System.Collections.Generic;

namespace Belrador.SL2.Models.Serializable
{
    public class CalibrationCollections
    {
        public CalibrationCollections()
        {
            CalibrationItems = new List<CalibrationItem>();
        }

        public List<CalibrationItem> CalibrationItems
        {
            get; private set;
        }
    }
}
