/*
 * Builds the list of position choices a dropdown offers for the sixteen-port valve type: positions
 * One through Sixteen in ascending order. Unlike the eight-port list, it has no "--Select--"
 * placeholder and no Zero entry. The list is built once into a public static ObservableCollection
 * that all bindings share.
 */
using System.Collections.ObjectModel;

using Belrador.Common.Extensions;
using Belrador.IMS.Models.DropDownOptions.OptionModels;
using Belrador.IMS.Enums;

namespace Belrador.IMS.Models.DropDownOptions.OptionCollections
{
    /// <summary>
    /// Contains the allowed <see cref="ValvePositionOption"/>'s for selection
    /// in the UI for <see cref="ValveTypes.LabPro16Port"/> valve's.
    /// </summary>
    public static class SixteenPortValveOptionCollection
    {
        /// <summary>
        /// Gets the allowed ValvePositionOption's for ValveTypes.LabPro16Port valve's.
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<ValvePositionOption> GetSixteenPortValveOptions()
        {
            // The first entry is One, so a dropdown bound here starts with a real position
            // selected, not a placeholder. Each entry takes its display text from the
            // single-argument constructor.
            return new ObservableCollection<ValvePositionOption>()
            {
                new ValvePositionOption( CommonValvePosition.One ),
                new ValvePositionOption( CommonValvePosition.Two ),
                new ValvePositionOption( CommonValvePosition.Three ),
                new ValvePositionOption( CommonValvePosition.Four ),
                new ValvePositionOption( CommonValvePosition.Five ),
                new ValvePositionOption( CommonValvePosition.Six ),
                new ValvePositionOption( CommonValvePosition.Seven ),
                new ValvePositionOption( CommonValvePosition.Eight ),
                new ValvePositionOption( CommonValvePosition.Nine ),
                new ValvePositionOption( CommonValvePosition.Ten ),
                new ValvePositionOption( CommonValvePosition.Eleven ),
                new ValvePositionOption( CommonValvePosition.Twelve ),
                new ValvePositionOption( CommonValvePosition.Thirteen ),
                new ValvePositionOption( CommonValvePosition.Fourteen ),
                new ValvePositionOption( CommonValvePosition.Fifteen ),
                new ValvePositionOption( CommonValvePosition.Sixteen )
            };
        }

        /// <summary>
        /// The static initializer runs this once, when the class is first used. Every consumer gets
        /// the same instance, so any edit to it appears in all bound views.
        /// </summary>
        public static ObservableCollection<ValvePositionOption> SixteenPortValveOptions = GetSixteenPortValveOptions();
    }
}
