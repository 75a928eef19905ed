using Belrador.Common.Modules.Navigation.TabControl.Map;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Enums;
using Belrador.Common.Modules.Navigation.TabControl.Enums;



namespace Norlanex.Infrastructure.Maps
{

    #region TabItemViewMap Class...

    /// <summary>The concrete implementation of <see cref="TabItemViewMapBase{T}"/>.</summary>
    internal sealed class TabItemViewMap : TabItemViewMapBase<Views>
    {
        #region Constructors

        /// <summary>Don't let the compiler create a default public constructor.</summary>
        static TabItemViewMap()
        {
            // Created once in the static constructor, so the single instance is built the first
            // time the type is touched and every caller shares it.
            Instance = new TabItemViewMap();
        }

        /// <summary>Initializes an instance of <see cref="TabItemViewMap"/>.</summary>
        TabItemViewMap()
        {
            //When specified View is selected in the tab control 
            //set the tab control ViewType to None.
            base.MapViewToTabItem(Views.CH1Calibration, ViewType.None);
            // Every view listed here sets the tab control ViewType to None when selected; a view
            // added to Views but not mapped here gets no such entry.
            base.MapViewToTabItem(Views.CH2Calibration, ViewType.None);
            base.MapViewToTabItem(Views.DataLog, ViewType.None);
            base.MapViewToTabItem(Views.DiagnosticStatus, ViewType.None);
            base.MapViewToTabItem(Views.Diagnostic1900, ViewType.None);
            base.MapViewToTabItem(Views.DiagnosticFP, ViewType.None);
            base.MapViewToTabItem(Views.DiagnosticRotaryValve, ViewType.None);
            base.MapViewToTabItem(Views.Sequence, ViewType.None);
            base.MapViewToTabItem(Views.LeakCheck, ViewType.None);
            base.MapViewToTabItem(Views.Configuration, ViewType.None);
            base.MapViewToTabItem(Views.CH1Configuration, ViewType.None);
            base.MapViewToTabItem(Views.CH2Configuration, ViewType.None);
            base.MapViewToTabItem(Views.Override, ViewType.None);
            base.MapViewToTabItem(Views.UnicardCalibration, ViewType.None);
            base.MapViewToTabItem(Views.FPCalibration, ViewType.None);
            base.MapViewToTabItem(Views.CH1LeakTest, ViewType.None);
            base.MapViewToTabItem(Views.CH2LeakTest, ViewType.None);
                      
           
        }

        #endregion

        #region Properties...

        /// <summary>Gets a singleton instance of <see cref="TabItemViewMap"/>.</summary>
        public static TabItemViewMap Instance { get; }

        #endregion

    }

    #endregion

}
