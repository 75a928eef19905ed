/*
 * Builds the two-entry list of choices for binding, with No first and Yes second.
 */
using Belrador.Common.Collections.YesNoCollection.Enum;
using Belrador.Common.Collections.YesNoCollection.Models;
using System.Collections.ObjectModel;

namespace Belrador.Common.Collections.YesNoCollection
{
    public static class YesNoOptionCollection
    {
        /// <summary>
        /// Each call creates a new collection and new option objects, so editing one list leaves
        /// the others alone.
        /// </summary>
        public static ObservableCollection<YesNoOption> GetYesNoOptions()
        {
            return new ObservableCollection<YesNoOption>()
            {
                    GetNoOption(),
                    GetYesOption(),
            };
        }

        private static YesNoOption GetNoOption()
        {
            return new YesNoOption("No", YesNoTypes.No);
        }

        private static YesNoOption GetYesOption()
        {
            return new YesNoOption("Yes", YesNoTypes.Yes);
        }
        
        /// <summary>
        /// Built once, when the type is initialised, and shared by every caller.
        /// </summary>
        public static ObservableCollection<YesNoOption> YesNoOptions = GetYesNoOptions();

    }
}
