/*
 * Option model pairing a display name with a YesNoTypes value. Its behaviour comes from
 * OptionModelBase.
 */
using Belrador.Common.Collections.OptionModels;
using Belrador.Common.Collections.YesNoCollection.Enum;
using Belrador.MVVM;

namespace Belrador.Common.Collections.YesNoCollection.Models
{
    public class YesNoOption : OptionModelBase<YesNoTypes>
    {
        public YesNoOption() : base()
        {
            
        }

        /// <summary>
        /// Hands the name and value to the base constructor unchanged.
        /// </summary>
        public YesNoOption(string displayName, YesNoTypes yesNoValue) : base(displayName, yesNoValue)
        {
            
        }
    }
}
