/*
 * Wraps a CommonValvePosition as a drop-down option, labelled either by the position's
 * GetDisplayName result or by a display name the caller supplies.
 */
using Belrador.IMS.Models.DropDownOptions.OptionModels.Base;
using Belrador.IMS.Enums;
using Belrador.IMS.RotaryValvePositions;

namespace Belrador.IMS.Models.DropDownOptions.OptionModels
{
    public class ValvePositionOption : OptionModelBase<CommonValvePosition>
    {
        public ValvePositionOption()
        {

        }

        public ValvePositionOption(CommonValvePosition position)
            : base(position.GetDisplayName(), position)
        {

        }

        /// <summary>
        /// Use this overload when the label shown should differ from GetDisplayName.
        /// </summary>
        public ValvePositionOption(CommonValvePosition position, string displayName)
            : base(displayName, position)
        {

        }
    }
}
