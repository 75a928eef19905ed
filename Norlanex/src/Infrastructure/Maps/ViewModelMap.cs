/*
 * Builds the lookup from each Views value to the view model shown for it, through the base class's
 * AddMapItem. The configuration, sequence and data log entries reuse instances already held in
 * parameters.ViewModels, so the map hands out those same objects. Every other entry is created
 * here from the event aggregator, the instrument, core and the shared view models. Per-channel
 * views are two instances of one type that differ only in the Channel value and the
 * channel-specific data passed in. All dependencies are read in the constructor, so parameters,
 * core and their nested members must already be populated when it runs.
 */
using Belrador.Common.Modules.Navigation.Maps;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models;
using Norlanex.Models.Core;

using Norlanex.Modules.CS1200Calibration.ViewModels;

using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.Diagnostics.ViewModels;
using Norlanex.Modules.FPCalibration.ViewModels;
using Norlanex.Modules.Override.ViewModels;
using Norlanex.Modules.UnicardCalibration.ViewModels;
using Norlanex.Modules.LeakCheck.ViewModels;


namespace Norlanex.Infrastructure.Maps
{

    #region ViewModelMap Class...

    /// <summary>The concrete implementation of <see cref="ViewModelMapBase{T}"/>.</summary>
    internal sealed class ViewModelMap : ViewModelMapBase<Views>
    {

        #region Constructors...

        /// <summary>Initializes an instance of the <see cref="ViewModelMap"/> class.</summary>
        internal ViewModelMap(BootUpParameters parameters, CoreChannel coreCH1, Core core)
        {
            #region Configuration
            //....................................................Configuration...
            base.AddMapItem(Views.Configuration, parameters.ViewModels.ConfigurationViewModel);           
            #endregion

            #region Benchmark
            //...................................................Calibration...
            base.AddMapItem(Views.CH1Calibration, new TabCS1200CalibrationViewModel(
                parameters.EventAggregator, Enums.Channel.One,
                                                    parameters.ViewModels.FlowRateBenchmarksViewModel.CH1CollectionView));
            
            // Same view model type as the CH1 entry. Only the channel and the CH2 collection view
            // from the benchmarks view model differ, so each tab is bound to its own channel's
            // collection view.
            base.AddMapItem(Views.CH2Calibration, new TabCS1200CalibrationViewModel(
                 parameters.EventAggregator, Enums.Channel.Two,
                                                    parameters.ViewModels.FlowRateBenchmarksViewModel.CH2CollectionView));
            #endregion

            #region Configuration

            //...............................................Configuration PAGE 1...
            base.AddMapItem(Views.CH1Configuration, new TabChannelConfigurationViewModel( parameters.EventAggregator, parameters.ViewModels.ConfigurationViewModel, parameters.Instrument.FlowProfessor1));
            // Each channel tab wraps the one shared ConfigurationViewModel but gets its own
            // instrument object, FlowProfessor2 here for CH2.
            base.AddMapItem(Views.CH2Configuration, new TabChannelConfigurationViewModel( parameters.EventAggregator, parameters.ViewModels.ConfigurationViewModel, parameters.Instrument.FlowProfessor2));
          
            #endregion

            #region Diagnostics
            //................................................Diagnostics...
            base.AddMapItem(Views.DiagnosticStatus, new DiagnosticStatusViewModel( parameters.EventAggregator, core, parameters.Instrument, parameters.ViewModels.ConfigurationViewModel ) );
            // Unlike the other diagnostics entries, this one also takes the shared
            // SystemLogViewModel alongside the configuration view model.
            base.AddMapItem(Views.Diagnostic1900, new Diagnostics1900ViewModel( parameters.EventAggregator, parameters.Instrument, parameters.ViewModels.SystemLogViewModel, parameters.ViewModels.ConfigurationViewModel) );
            base.AddMapItem(Views.DiagnosticFP, new DiagnosticsFPViewModel( parameters.EventAggregator, parameters.Instrument ) );
            base.AddMapItem( Views.DiagnosticRotaryValve, new DiagnosticsRotaryValveViewModel( parameters.EventAggregator, parameters.Instrument, parameters.ViewModels.ConfigurationViewModel ) );
            #endregion

            #region Override
            //....................................................Override...
            var tabOverride = new TabOverrideViewModel( parameters.EventAggregator, parameters.ViewModels.OverrideViewModel );
            // Comports are loaded from the instrument before the tab is registered, so the view
            // model already holds them when the map hands it out.
            tabOverride.LoadCurrentComports( parameters.Instrument );
            base.AddMapItem( Views.Override, tabOverride );
            #endregion

            #region Unicard Calibration
            //................................................Unicard Calibration...
            base.AddMapItem( Views.UnicardCalibration, new TabUnicardCalibrationViewModel( coreCH1, parameters.Instrument ) );            
            #endregion

            #region FP Calibration
            //................................................FP Calibration...
            base.AddMapItem( Views.FPCalibration, new TabFPCalibrationViewModel( parameters.EventAggregator,parameters.Instrument,parameters.ViewModels.FPCalibrationViewModel ) );          
            #endregion

            #region LeakCheck
            //................................................LeakCheck...
            base.AddMapItem(Views.LeakCheck, new TabLeakCheckViewModel( parameters.EventAggregator, parameters.ViewModels.LeakCheckViewModel ) );
            // The tab gets this channel's configuration and core.CoreCH1.LeakTestProcess, the same
            // property that ProcessMap registers under CH1LeakTestProcess. It also gets the
            // Collection from LeakTestCollectionViewModel.
            base.AddMapItem(Views.CH1LeakTest, new Modules.LeakTest.ViewModels.TabLeakTestRunViewModel(parameters.EventAggregator, Enums.Channel.One, parameters.ViewModels.ConfigurationViewModel.Channel1Configuration, core.CoreCH1.LeakTestProcess, parameters.ViewModels.LeakTestCollectionViewModel.Collection));
            // Mirrors the CH1 entry with Channel.Two, Channel2Configuration and
            // core.CoreCH2.LeakTestProcess. The collection argument is the same one passed to the
            // CH1 tab, so both tabs are given one shared collection.
            base.AddMapItem(Views.CH2LeakTest, new Modules.LeakTest.ViewModels.TabLeakTestRunViewModel(parameters.EventAggregator, Enums.Channel.Two, parameters.ViewModels.ConfigurationViewModel.Channel2Configuration, core.CoreCH2.LeakTestProcess, parameters.ViewModels.LeakTestCollectionViewModel.Collection));
            #endregion

            #region Sequence
            //................................................Sequence...
            base.AddMapItem( Views.Sequence, parameters.ViewModels.SequenceViewModel );
            #endregion

            #region Datalog
            //................................................Datalog...
            base.AddMapItem( Views.DataLog, parameters.ViewModels.DataLogSequenceViewModel );
            #endregion


        }

        #endregion

    }

    #endregion

}
