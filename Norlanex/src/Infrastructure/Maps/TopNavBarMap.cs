using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;

using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
using Belrador.Common.Modules.Navigation.TopNavBar.Map;
using Belrador.Logging;


namespace Norlanex.Infrastructure.Maps
{

    #region TopNavBarMap Class...

    /// <summary>
    /// A mapping of the menu options in the TopNavBarView.
    /// </summary>
    public sealed class TopNavBarMap : TopNavBarMapBase<Views>
    {

        #region Constructors

        /// <summary>Don't let the compiler create a default public constructor.</summary>
        static TopNavBarMap()
        {
            // Built once in the static constructor; any failure inside the instance constructor is
            // logged there rather than thrown, so Instance is still set.
            Instance = new TopNavBarMap();
        }

        /// <summary>Initializes an instance of a <see cref="TopNavBarMap"/>.</summary>
        TopNavBarMap()
        {
            // The order of the calls below is the order of the buttons in the nav bar, so moving a
            // line moves its button.
            try
            {
                //Note:  Order of Creation is order they appear in nav bar.

                //Main Menu Items
                base.AddVectorButtonViewNavigation(TopNavButtonType.Sequence, Views.Sequence, "SEQUENCE", null, false, true);
                // Diagnostics, Benchmark and Settings only open a left navigation; they name no
                // view of their own.
                base.AddVectorButtonParentOfLeftNav(TopNavButtonType.View, "DIAGNOSTICS", null, false, false);
                base.AddVectorButtonParentOfLeftNav(TopNavButtonType.Method, "BENCHMARK", null, false, false);
                base.AddVectorButtonViewNavigation(TopNavButtonType.Reports, Views.DataLog, "REPORTS", null, false ,false);
                base.AddVectorButtonViewNavigation(TopNavButtonType.LeakCheck, Views.LeakCheck, "LEAK CHECK", null,false, false);
                // Settings is the only button given true for the first flag, and Sequence the only
                // one given true for the second.
                base.AddVectorButtonParentOfLeftNav(TopNavButtonType.Settings, "SETTINGS", null, true, false);
                
            }
            catch (System.Exception ex)
            {
                // An exception here leaves the map holding only the buttons added before the
                // failing call.
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }

        }

        #endregion

        #region Properties...

        /// <summary>Gets a singleton instance of <see cref="TopNavBarMap"/>.</summary>
        public static TopNavBarMap Instance { get; }

        #endregion

    }

    #endregion

}
