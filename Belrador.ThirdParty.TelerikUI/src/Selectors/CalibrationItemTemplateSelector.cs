/*
 * Chooses a data template for calibration items by testing the item against two interfaces in
 * turn. If neither matches, or the item is null, the thrown exception is swallowed and the base
 * selector's result is returned instead.
 */
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models.Base;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belrador.ThirdParty.TelerikUI.Selectors
{
    public class CalibrationItemTemplateSelector : DataTemplateSelector
    {

        /***************************************************************************/

        public DataTemplate TemperatureZoneCalibrationItem { get; set; }
        public DataTemplate DefaultCalibrationItem { get; set; }

        /***************************************************************************/

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {

                // Tested first, so an item implementing both interfaces gets the temperature zone
                // template; if that property is unset, null is returned without fallback.
                if(item is ITemperatureZone<double>)
                    return TemperatureZoneCalibrationItem;

                if (item is ICalibration<double>)
                    return DefaultCalibrationItem;

                // Caught just below, which sends control to base.SelectTemplate; no exception
                // leaves this method.
                throw new ArgumentNullException("Item must be of type ICalibration<double>");


            }
            catch (Exception)
            {

            }



            // Reached only for items matching neither interface.
            return base.SelectTemplate(item, container);

        }


    }
}
