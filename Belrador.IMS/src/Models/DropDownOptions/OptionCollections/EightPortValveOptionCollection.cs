/*
 * Builds the list of position choices a dropdown offers for the eight-port valve type. The list
 * opens with an Unknown entry shown as "--Select--", acting as a placeholder, and follows it with
 * every whole and half position from 0 to 8 in ascending order. It is built once into a public
 * static ObservableCollection that every binding shares.
 */
using System.Collections.ObjectModel;

using Belrador.Common.Extensions;
using Belrador.IMS.Models.DropDownOptions.OptionModels;
using Belrador.IMS.Enums;

namespace Belrador.IMS.Models.DropDownOptions.OptionCollections
{
    /// <summary>
    /// Contains the allowed <see cref="ValvePositionOption"/>'s for selection
    /// in the UI for <see cref="ValveTypes.LabPro08Port"/> valve's.
    /// </summary>
    public static class EightPortValveOptionCollection
    {
        private const string POSITION_PREFIX = "Position ";

        /// <summary>
        /// Gets the allowed ValvePositionOption's for ValveTypes.LabPro08Port valve's.
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<ValvePositionOption> GetEightPortValveOptions()
        {
            // Entry order here is the order users see. Half positions sit between their whole
            // neighbours, so One, OneDotFive, Two runs in ascending numeric order. Only the
            // placeholder passes its own display text; the other entries get theirs from the
            // single-argument constructor.
            return new ObservableCollection<ValvePositionOption>()
            {
                new ValvePositionOption( CommonValvePosition.Unknown, "--Select--" ),
                new ValvePositionOption( CommonValvePosition.Zero ),
                new ValvePositionOption( CommonValvePosition.One ),
                new ValvePositionOption( CommonValvePosition.OneDotFive ),
                new ValvePositionOption( CommonValvePosition.Two ),
                new ValvePositionOption( CommonValvePosition.TwoDotFive ),
                new ValvePositionOption( CommonValvePosition.Three ),
                new ValvePositionOption( CommonValvePosition.ThreeDotFive ),
                new ValvePositionOption( CommonValvePosition.Four ),
                new ValvePositionOption( CommonValvePosition.FourDotFive ),
                new ValvePositionOption( CommonValvePosition.Five ),
                new ValvePositionOption( CommonValvePosition.FiveDotFive ),
                new ValvePositionOption( CommonValvePosition.Six ),
                new ValvePositionOption( CommonValvePosition.SixDotFive ),
                new ValvePositionOption( CommonValvePosition.Seven ),
                new ValvePositionOption( CommonValvePosition.SevenDotFive ),
                new ValvePositionOption( CommonValvePosition.Eight )
            };
        }

        /// <summary>
        /// The static initializer runs this once, when the class is first used, so every view reads
        /// the same collection instance. An item added or removed by one caller shows up in every
        /// bound dropdown, because ObservableCollection raises change notifications.
        /// </summary>
        public static ObservableCollection<ValvePositionOption> EightPortValveOptions = GetEightPortValveOptions();
    }
}
