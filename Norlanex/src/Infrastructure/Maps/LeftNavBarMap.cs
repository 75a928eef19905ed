/*
 * Builds the application's left navigation bar by creating item parameters for each top navigation
 * section and registering them through the base class's AddMapItem. The constructor runs six group
 * builders in turn. Each builder gets a factory tied to one top navigation button, looks up the
 * processes and view models it needs from the maps passed in, and binds their commands to touch
 * sub-commands, containers, single-line commands and navigation items. Some items get
 * hide-behavior monitors keyed on configuration values such as NumberOfChannels, NumberOfPositions
 * or UsesRotaryValve. Navigation items for pages get child factories keyed on their UniqueId, and
 * the sub-commands those factories make are returned to the caller or added directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Norlanex.Infrastructure.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Map;
using Belrador.Common.Modules.Navigation.LeftNavBar.Factory;
using Belrador.Common.Modules.Navigation.LeftNavBar.Enums;
using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
using Belrador.Common.Modules.Navigation.LeftNavBar.Factory.Parameters;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Norlanex.Modules.Sequence.ViewModels;
using Norlanex.Modules.Sampling.Process;
using Belrador.Common.Modules.HideBehavior;
using System.Diagnostics;
using Belrador.MVVM.Commands;
using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Navigation;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.FlowRateBenchmarks.ViewModels;
using Belrador.Common.Modules.Navigation.Utils;
using Norlanex.Modules.CS1200Calibration.Process;
using Norlanex.Modules.UnicardCalibration.ViewModels;
using Belrador.Common.Modules.Navigation.Item.Base;
using Norlanex.Modules.LeakCheck.Process;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Override.ViewModels;
using Norlanex.Modules.DataLog.ViewModels;
using Norlanex.Modules.FPCalibration.ViewModels;

namespace Norlanex.Infrastructure.Maps
{
    /// <summary>
    /// Specializes the left navigation map base for this application's process and view enums, so
    /// GetProcess and GetViewModel look items up by ProcessType and Views.
    /// </summary>
    internal sealed class LeftNavBarMap : LeftNavBarMapBase<ProcessType, Views>
    {     
        #region Constructor

        /// <summary>
        /// Gives the base class the process map, the view-model map and the shared TopNavBarMap
        /// instance, then fills the map one top-level section at a time. The builders depend on
        /// those maps already holding every ProcessType and Views entry they request, so a missing
        /// entry fails during construction rather than on first use.
        /// </summary>
        internal LeftNavBarMap(ProcessMap processMap, ViewModelMap viewModelMap)
            : base(processMap, viewModelMap, TopNavBarMap.Instance)
        {
            AddSequenceLeftNavGroup();
            AddViewLeftNavGroup();
            AddMethodLeftNavGroup();
            AddReportsLeftNavGroup();
            AddLeakCheckLeftNavGroup();
            AddSettingsLeftNavGroup();
        }


        #endregion

        #region Life Cycle - Initialization

        private void AddReportsLeftNavGroup()
        {
            // The factory is bound to the Reports top navigation button, so every item it creates
            // belongs to that section.
            LeftNavNavigationSectionFactory<Views> reportFactory = GetNewTopNavChildSectionFactory(TopNavButtonType.Reports);

            // The FILE container starts empty here and gets its children at the end, after every
            // export entry has been built.
            LeftNavItemContainerParameters fileLeftNavSubGroup = reportFactory.CreateItemContainer("FILE");

            // All eight export entries share this one ExportCommand and differ only in the
            // parameter they pass to it.
            DataLogSequenceViewModel sequenceDataLogViewModel = GetViewModel<DataLogSequenceViewModel>(Views.DataLog);

            // Each parameter is a comma-separated string holding format, date range and sort
            // order, and it matches its label. For example, "pdf,30,old" is Export to PDF, Last 30
            // Days, Ascending, and "xls,all,new" is XLS, All Dates, Descending. The separator
            // splits the PDF entries from the single XLS entry.
            List<ILeftNavBarItemParameters> reportSubCommands = new List<ILeftNavBarItemParameters>()
            {
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | Last 7 Days | Order by Descending", "pdf,7,new"),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | Last 7 Days | Order by Ascending", "pdf,7,old"),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | Last 30 Days | Order by Descending", "pdf,30,new"),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | Last 30 Days | Order by Ascending", "pdf,30,old"),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | All Dates | Order by Descending", "pdf,all,new"),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to PDF | All Dates | Order by Ascending", "pdf,all,old"),
                reportFactory.CreateSubCommandSeparator(),
                reportFactory.CreateTouchSubCommand(sequenceDataLogViewModel.ExportCommand, "Export to XLS | All Dates | Order by Descending", "xls,all,new")
            };

            // The list is attached to the container first, and only then is the container
            // registered, so it is added with its children already in place.
            fileLeftNavSubGroup.AddChildren(reportSubCommands);

            AddMapItem(fileLeftNavSubGroup);
        }

        /// <summary>
        /// The channel arrives as display text such as "1", used only to build the container label,
        /// for example "ABORT CH1". The start helper takes a Channel enum instead.
        /// </summary>
        private void AddSampleAbortCommandsContainer(LeftNavNavigationSectionFactory<Views> factory, SamplingProcess samplingProcess, String channel)
        {
            // Abort Sample uses the process's StopCommand and Abort Sequence uses its
            // StopRunCommand, so one container offers both levels of abort for the same sampling
            // process.
            var abortSubCommands = new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(samplingProcess.StopCommand, "Abort Sample"),
                factory.CreateTouchSubCommand(samplingProcess.StopRunCommand, "Abort Sequence")
            };

            // StopCommand is passed again as the container's own command, next to its
            // sub-commands, and true is given as the final flag.
            AddMapItem
            (
                factory.CreateItemContainer(string.Format("ABORT CH{0}", channel),
                abortSubCommands,
                samplingProcess.StopCommand, true)
            );
        }

        /// <summary>
        /// Builds the RUN container for one channel. All three run modes share one startCommand and
        /// are told apart by the SampleRunType value passed as the parameter.
        /// </summary>
        private void AddSampleStartCommandsContainer(LeftNavNavigationSectionFactory<Views> factory, ICommand startCommand, Channel channel)
        {
            // Keyed on this channel's byte id, the monitor is built from NumberOfPositions.One
            // with IdDoesNotMatch. It is shared by the two entries that work from a selected item,
            // so they get the same visibility rule.
            var numberOfPositionsIHideBehaviorMonitor = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfPositions, Byte>
            (
                NumberOfPositions.One,
                IdMatchBehavior.IdDoesNotMatch,
                "NumberOfPositions",
                channel.ToByte()
            );

            // Run Sequence - Auto has no monitor, while the start-item and selected-item entries
            // carry the positions monitor.
            var startSubCommands = new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(startCommand, "Run Sequence - Auto", SampleRunType.Sequence),
                factory.CreateTouchSubCommand(startCommand, "Run Sequence - Begin At Start Item", numberOfPositionsIHideBehaviorMonitor, SampleRunType.SequenceStartAtSelectedItem),
                factory.CreateTouchSubCommand(startCommand, "Run Selected Item", numberOfPositionsIHideBehaviorMonitor, SampleRunType.SelectedSample)
            };

            // Only channel two wraps its container in a NumberOfChannels.Two monitor. Channel
            // one's container is built through the overload without a monitor.
            if (channel == Channel.Two)
            {
                var numberOfChannelsIHideBehaviorMonitor = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfChannels>
                (
                    NumberOfChannels.Two,
                    IdMatchBehavior.IdMatches,
                    "NumberOfChannels"
                );

                // The label comes from the channel's display name, so Channel.Two yields "RUN CH"
                // followed by that name.
                AddMapItem
                (
                    factory.CreateItemContainer
                    (
                        String.Format("RUN CH{0}", channel.GetDisplayName()),
                        numberOfChannelsIHideBehaviorMonitor,
                        startSubCommands,
                        startCommand,
                        true
                    )
                );
            }
            else
            {
                // Built from the same label, sub-commands, startCommand and flag as the
                // channel-two branch, just without a hide monitor.
                AddMapItem
                (
                    factory.CreateItemContainer
                    (
                        String.Format("RUN CH{0}", channel.GetDisplayName()),
                        startSubCommands,
                        startCommand,
                        true
                    )
                );
            }
        }

        /// <summary>
        /// Registers the CHANNEL 1 calibration page in the shared group and builds its commands
        /// under that page. The final true argument matches the one given to the first item in the
        /// other groups, STATUS and CONFIG.
        /// </summary>
        private void AddChannel1CalibrationLeftNavGroup(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, FlowRateBenchmarksViewModel flowRateBenchmarksViewModel)
        {
            // The navigation item must be registered before the child factory is made from its
            // UniqueId, so the children below are keyed to this page.
            var ch1Nav = parentFactory.CreateNavigation(Views.CH1Calibration, groupId, "CHANNEL 1", false, null, true);
            AddMapItem(ch1Nav);

            // The child factory is keyed to this navigation item, and 50 is passed as its second
            // argument, as in the channel-two version.
            var factory = GetNewLeftNavChildSectionFactory(ch1Nav.UniqueId, 50);

            // Every command in this group comes from the CH1 calibration process, and nothing here
            // touches channel two.
            CS1200CalibrationProcess ch1CalibrationProcess = GetProcess<CS1200CalibrationProcess>(ProcessType.CH1CalibrationProcess);

            // All four entries call the same StartCommand and are told apart by their parameter
            // string, for example "MEASURE FLOW 100CC" for the 100cc ballast entry. The separator
            // sets Clear Current Benchmarks apart from the measurement runs.
            var subCommands = new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(ch1CalibrationProcess.StartCommand, "Clear Current Benchmarks", "CLEAR BENCHMARKS"),
                factory.CreateSubCommandSeparator(),
                factory.CreateTouchSubCommand(ch1CalibrationProcess.StartCommand, "Measure Flow Rate - No Ballast", "MEASURE FLOW"),
                factory.CreateTouchSubCommand(ch1CalibrationProcess.StartCommand, "Measure Flow Rate - 100cc Ballast", "MEASURE FLOW 100CC"),
                factory.CreateTouchSubCommand(ch1CalibrationProcess.StartCommand, "Measure Flow Rate - 600cc Ballast", "MEASURE FLOW 600CC")
            };

            // The COMMANDS container has no command of its own, only the list of sub-commands.
            AddMapItem
            (
                factory.CreateItemContainer("COMMANDS", subCommands)
            );

            // START calls the same StartCommand as the container entries, with "FLOWRATE
            // BENCHMARKS" as its second argument.
            AddMapItem
            (
                factory.CreateSingleLineCommand(ch1CalibrationProcess.StartCommand, "START", "FLOWRATE BENCHMARKS")
            );

            // CONTINUE and ABORT use the process's SkipCommand and StopCommand, so the calibration
            // run can be advanced or ended from the page.
            AddMapItem
            (
                factory.CreateSingleLineCommand(ch1CalibrationProcess.SkipCommand, "CONTINUE")
            );

            AddMapItem
            (
                factory.CreateSingleLineCommand(ch1CalibrationProcess.StopCommand, "ABORT")
            );
        }

        /// <summary>
        /// Mirrors the channel-one calibration group with the CH2 process and view. The difference
        /// is that the page's navigation item carries a two-channel monitor.
        /// </summary>
        private void AddChannel2CalibrationLeftNavGroup(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, FlowRateBenchmarksViewModel flowRateBenchmarksViewModel)
        {
            // Built from NumberOfChannels.Two with IdMatches, the same monitor used for the other
            // CH2 items in this map.
            var numberOfChannelsIHideBehaviorMonitor = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfChannels>
            (
                    NumberOfChannels.Two,
                    IdMatchBehavior.IdMatches,
                    "NumberOfChannels"
            );

            // Only the navigation item gets the monitor. The child commands below are created
            // without one.
            var ch2Nav = parentFactory.CreateNavigation(Views.CH2Calibration, groupId, "CHANNEL 2", numberOfChannelsIHideBehaviorMonitor);
            AddMapItem(ch2Nav);

            // Keyed to the CH2 page's UniqueId, with the same 50 argument as channel one.
            var factory = GetNewLeftNavChildSectionFactory(ch2Nav.UniqueId, 50);

            // Looked up by CH2CalibrationProcess, so these commands run the second channel's
            // calibration.
            CS1200CalibrationProcess ch2CalibrationProcess = GetProcess<CS1200CalibrationProcess>(ProcessType.CH2CalibrationProcess);

            // Same parameter strings as channel one, so both processes get identical command
            // arguments.
            var subCommands = new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(ch2CalibrationProcess.StartCommand, "Clear Current Benchmarks", "CLEAR BENCHMARKS"),
                factory.CreateSubCommandSeparator(),
                factory.CreateTouchSubCommand(ch2CalibrationProcess.StartCommand, "Measure Flow Rate - No Ballast", "MEASURE FLOW"),
                factory.CreateTouchSubCommand(ch2CalibrationProcess.StartCommand, "Measure Flow Rate - 100cc Ballast", "MEASURE FLOW 100CC"),
                factory.CreateTouchSubCommand(ch2CalibrationProcess.StartCommand, "Measure Flow Rate - 600cc Ballast", "MEASURE FLOW 600CC")
            };

            // The COMMANDS container is added to the CH2 child section.
            AddMapItem
            (
                factory.CreateItemContainer("COMMANDS", subCommands)
            );

            // START reuses StartCommand with the "FLOWRATE BENCHMARKS" second argument.
            AddMapItem
            (
                factory.CreateSingleLineCommand(ch2CalibrationProcess.StartCommand, "START", "FLOWRATE BENCHMARKS")
            );

            // CONTINUE is bound to the CH2 process's SkipCommand.
            AddMapItem
            (
                factory.CreateSingleLineCommand(ch2CalibrationProcess.SkipCommand, "CONTINUE")
            );

            // ABORT is bound to the CH2 process's StopCommand.
            AddMapItem
            (
                factory.CreateSingleLineCommand(ch2CalibrationProcess.StopCommand, "ABORT")
            );
        }

        /// <summary>
        /// Fills the LeakCheck section in order: the channel-one run, continue and abort, then a
        /// separator, the channel-two items, the CLEAR command and finally the leak test start and
        /// abort commands for both channels.
        /// </summary>
        private void AddLeakCheckLeftNavGroup()
        {
            // A single factory serves the whole section, and no child navigation pages are created
            // here.
            var leakCheckFactory = GetNewTopNavChildSectionFactory(TopNavButtonType.LeakCheck);

            // The channel-one process supplies both the CH1 commands and, further down, the CLEAR
            // command.
            LeakCheckProcess ch1LeakCheckProcess = GetProcess<LeakCheckProcess>(ProcessType.CH1LeakCheckProcess);

            // Both entries call one StartCommand, and the parameter "CANISTER" or "RESTRICTOR"
            // selects the kind of leak check.
            List<ILeftNavBarItemParameters> subCommands = new List<ILeftNavBarItemParameters>()
            {
                leakCheckFactory.CreateTouchSubCommand(ch1LeakCheckProcess.StartCommand, "Canister Leak Check", "CANISTER"),
                leakCheckFactory.CreateSubCommandSeparator(),
                leakCheckFactory.CreateTouchSubCommand(ch1LeakCheckProcess.StartCommand, "Restrictor Leak Check", "RESTRICTOR")
            };

            // Unlike the CH2 version below, this container gets no hide monitor.
            AddMapItem(leakCheckFactory.CreateItemContainer("RUN CH1", subCommands, ch1LeakCheckProcess.StartCommand));
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(ch1LeakCheckProcess.SkipCommand, "CONTINUE CH1"));
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(ch1LeakCheckProcess.StopCommand, "ABORT CH1"));

            // One monitor instance is reused for the separator and for every CH2 item in this
            // section.
            var twoChannelConfiguration = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfChannels>(NumberOfChannels.Two, IdMatchBehavior.IdMatches, "NumberOfChannels");

            // The separator takes the two-channel monitor, the same one the CH2 items below use.
            AddMapItem(leakCheckFactory.CreateNormalSeparator(twoChannelConfiguration));

            LeakCheckProcess ch2LeakCheckProcess = GetProcess<LeakCheckProcess>(ProcessType.CH2LeakCheckProcess);

            // Same parameters as channel one, bound to the CH2 process's StartCommand.
            List<ILeftNavBarItemParameters> subCommands2 = new List<ILeftNavBarItemParameters>()
            {
                leakCheckFactory.CreateTouchSubCommand(ch2LeakCheckProcess.StartCommand, "Canister Leak Check", "CANISTER"),
                leakCheckFactory.CreateSubCommandSeparator(),
                leakCheckFactory.CreateTouchSubCommand(ch2LeakCheckProcess.StartCommand, "Restrictor Leak Check", "RESTRICTOR")
            };

            // This overload takes the monitor as its second argument, before the sub-command list
            // and the container command.
            AddMapItem(leakCheckFactory.CreateItemContainer("RUN CH2", twoChannelConfiguration, subCommands2, ch2LeakCheckProcess.StartCommand));
            // The single-line overload takes the monitor last, after the command and label.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(ch2LeakCheckProcess.SkipCommand, "CONTINUE CH2", twoChannelConfiguration));
            // ABORT CH2 is bound to the CH2 process's StopCommand and carries the same monitor.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(ch2LeakCheckProcess.StopCommand, "ABORT CH2", twoChannelConfiguration));

            // CLEAR takes its command only from the channel-one process's LeakCheckViewModel and
            // has no channel monitor.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(ch1LeakCheckProcess.LeakCheckViewModel.LeakCheckClearCommand, "CLEAR"));

            // Each leak test line looks its process up again with GetProcess, using the fully
            // qualified LeakTestProcess type because its namespace is not imported.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(GetProcess<Modules.LeakTest.Process.LeakTestProcess>(ProcessType.CH1LeakTestProcess).StartCommand, "LEAK TEST CH1"));
            // The stop command comes from the same CH1 leak test process as the start command
            // above.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(GetProcess<Modules.LeakTest.Process.LeakTestProcess>(ProcessType.CH1LeakTestProcess).StopCommand, "ABORT LEAK TEST CH1"));
            // Both CH2 leak test lines carry the two-channel monitor, like the other CH2 items.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(GetProcess<Modules.LeakTest.Process.LeakTestProcess>(ProcessType.CH2LeakTestProcess).StartCommand, "LEAK TEST CH2", twoChannelConfiguration));
            // ABORT LEAK TEST CH2 is bound to the CH2 leak test process's StopCommand.
            AddMapItem(leakCheckFactory.CreateSingleLineCommand(GetProcess<Modules.LeakTest.Process.LeakTestProcess>(ProcessType.CH2LeakTestProcess).StopCommand, "ABORT LEAK TEST CH2", twoChannelConfiguration));
        }

        /// <summary>
        /// Builds the Method section, which holds the two calibration pages.
        /// </summary>
        private void AddMethodLeftNavGroup()
        {
            var methodFactory = GetNewTopNavChildSectionFactory(TopNavButtonType.Method);

            // A fresh Guid is shared by both calibration navigation items, so they form one group.
            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();

            // Taken from the CH1 calibration process and handed to both channel helpers.
            FlowRateBenchmarksViewModel flowRateBenchmarksViewModel = GetProcess<CS1200CalibrationProcess>(ProcessType.CH1CalibrationProcess).FlowRateBenchmarksViewModel;

            // Channel one is built first, so its items are added before channel two's.
            AddChannel1CalibrationLeftNavGroup(methodFactory, groupId, flowRateBenchmarksViewModel);
            AddChannel2CalibrationLeftNavGroup(methodFactory, groupId, flowRateBenchmarksViewModel);
        }

        /// <summary>
        /// Builds the Sequence section: RUN and ABORT containers for each channel, then the
        /// commands that act on the sequence view model.
        /// </summary>
        private void AddSequenceLeftNavGroup()
        {
            LeftNavNavigationSectionFactory<Views> sequenceFactory = GetNewTopNavChildSectionFactory(TopNavButtonType.Sequence);


            // The calls alternate start and abort per channel, so CH1's RUN and ABORT items are
            // added before CH2's.
            AddSampleStartCommandsContainer(sequenceFactory, GetProcess<SamplingProcess>(ProcessType.CH1SamplingProcess).StartCommand, Channel.One);
            AddSampleAbortCommandsContainer(sequenceFactory, GetProcess<SamplingProcess>(ProcessType.CH1SamplingProcess), "1");
            AddSampleStartCommandsContainer(sequenceFactory, GetProcess<SamplingProcess>(ProcessType.CH2SamplingProcess).StartCommand, Channel.Two);
            AddSampleAbortCommandsContainer(sequenceFactory, GetProcess<SamplingProcess>(ProcessType.CH2SamplingProcess), "2");

            // The remaining commands are bound to the Sequence view's view model, not to a
            // sampling process.
            SequenceViewModel sequenceViewModel = GetViewModel<SequenceViewModel>(Views.Sequence);

            // The multi-line command takes its label as two separate lines.
            AddMapItem(sequenceFactory.CreateMultiLineCommand(sequenceViewModel.SetAsStartItemCommand, "SET AS", "START ITEM"));
            AddMapItem(sequenceFactory.CreateSingleLineCommand(sequenceViewModel.FillCommand, "FILL"));

            // Clear Selected Items and Force Clear Selected Items share ClearCommand. Only the
            // forced entry passes the "FORCE" parameter.
            List<ILeftNavBarItemParameters> clearSubCommands = new List<ILeftNavBarItemParameters>()
            {
                sequenceFactory.CreateTouchSubCommand(sequenceViewModel.ClearAllCommand, "Clear All"),
                sequenceFactory.CreateTouchSubCommand(sequenceViewModel.ClearCommand, "Clear Selected Items"),
                sequenceFactory.CreateTouchSubCommand(sequenceViewModel.ClearCommand, "Force Clear Selected Items", "FORCE")
            };

            // The CLEAR container has no command of its own.
            AddMapItem(sequenceFactory.CreateItemContainer("CLEAR", clearSubCommands));
            // ENABLE and DISABLE are bound to the same DisableToggleCommand and differ only in the
            // bool parameter, false for ENABLE and true for DISABLE.
            AddMapItem(sequenceFactory.CreateSingleLineCommand(sequenceViewModel.DisableToggleCommand, "ENABLE", false));
            AddMapItem(sequenceFactory.CreateSingleLineCommand(sequenceViewModel.DisableToggleCommand, "DISABLE", true));
        }

        /// <summary>
        /// Registers the FLOWPROF. CAL navigation item as a side effect and returns its save
        /// sub-command for the caller to place in the Settings FILE container.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> AddSettingsFlowProfessorCalLeftNavGroup(
    LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            // Called without a hide monitor or flags, so this page uses the shortest
            // CreateNavigation overload.
            var flowProfessorNav = parentFactory.CreateNavigation(
                Views.FPCalibration, groupId, "FLOWPROF. CAL");
            AddMapItem(flowProfessorNav);

            // The child factory is made without the extra numeric argument that the calibration
            // pages pass.
            var factory = GetNewLeftNavChildSectionFactory(flowProfessorNav.UniqueId);

            // The list is built at once and returned as a List, so the caller gets a finished item
            // rather than a deferred sequence.
            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Flow Professor Calibration")
            };
        }

        /// <summary>
        /// Builds the Settings section. Each helper registers its own navigation page and returns
        /// its save sub-commands, which are gathered into one FILE container. The container is
        /// added last, after all the pages.
        /// </summary>
        private void AddSettingsLeftNavGroup()
        {
            var method1900Factory = GetNewTopNavChildSectionFactory(TopNavButtonType.Settings);

            // One Guid groups every Settings page: CONFIG, CH1 CONFIG, CH2 CONFIG, OVERRIDE,
            // UNICARD CAL and FLOWPROF. CAL.
            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();

            var fileSubGroup = method1900Factory.CreateItemContainer("FILE");

            var configViewModel = GetViewModel<ConfigurationViewModel>(Views.Configuration);

            // ToList makes a mutable list that the later AddRange calls extend. The order of these
            // calls sets both the page registration order and the order of the FILE entries.
            List<ILeftNavBarItemParameters> subCommands = CreateSettingsConfigurationNavigation(
                method1900Factory, groupId, configViewModel.SaveDefaultCommand).ToList();

            // All three configuration pages share the configuration view model's
            // SaveDefaultCommand.
            subCommands.AddRange(
                CreateChannel1ConfigurationNavigation(
                    method1900Factory, groupId,
                    configViewModel.SaveDefaultCommand));

            subCommands.AddRange(CreateChannel2ConfigurationNavigation(
                method1900Factory, groupId, configViewModel.SaveDefaultCommand));

            // The save command is read from the nested OverrideViewModel inside the tab view
            // model.
            var overrideViewModel = GetViewModel<TabOverrideViewModel>(Views.Override);

            subCommands.AddRange(CreateSettingsOverrideNavigation(method1900Factory, groupId, overrideViewModel.OverrideViewModel.SaveDefaultCommand));

            var unicardCalibrationViewModel = GetViewModel<TabUnicardCalibrationViewModel>(Views.UnicardCalibration);

            // The Unicard page's save command comes from its nested UnicardCalibrationViewModel.
            subCommands.AddRange(CreateSettingsUnicardCalNavigation(method1900Factory, groupId, unicardCalibrationViewModel.UnicardCalibrationViewModel.SaveUnicardCalibrationCommand));

            // FPCalibrationVM
            var fPCalibrationViewModel = GetViewModel<TabFPCalibrationViewModel>(Views.FPCalibration);

            // This helper registers its page the same way as the Create helpers and returns its
            // single save entry.
            subCommands.AddRange(AddSettingsFlowProfessorCalLeftNavGroup(
                method1900Factory, groupId, fPCalibrationViewModel.FPCalibrationViewModel.SaveDefaultCommand));

            // The children are attached before the container is registered, the same order used
            // for the Reports FILE container.
            fileSubGroup.AddChildren(subCommands);
            AddMapItem(fileSubGroup);
        }

        /// <summary>
        /// Builds the View section's navigation pages, all in one Guid group. Only STATUS passes
        /// true as the last flag.
        /// </summary>
        private void AddViewLeftNavGroup()
        {
            var viewFactory = GetNewTopNavChildSectionFactory(TopNavButtonType.View);

            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();

            // STATUS is the first page in this group and, like the first page in the Method and
            // Settings groups, passes true as its last argument.
            AddMapItem(viewFactory.CreateNavigation(Views.DiagnosticStatus, groupId, "STATUS", false, null, true));
            AddMapItem(viewFactory.CreateNavigation(Views.Diagnostic1900, groupId, "INSTRUMENT", false, null, false));
            AddMapItem(viewFactory.CreateNavigation(Views.DiagnosticFP, groupId, "CS1200", false, null, false));

            // This monitor uses a plain bool value, true, with IdMatches on "UsesRotaryValve" and
            // no channel id.
            var rotaryValveIHideBehaviorMonitor = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<bool>(true, IdMatchBehavior.IdMatches, "UsesRotaryValve");

            // Only the ROTARY VALVE page takes the rotary valve monitor, passed through the
            // overload that places it before the flags.
            AddMapItem(viewFactory.CreateNavigation(Views.DiagnosticRotaryValve, groupId, "ROTARY VALVE", rotaryValveIHideBehaviorMonitor, false, null, false));
            // LEAK TEST CH1 has no monitor.
            AddMapItem(viewFactory.CreateNavigation(Views.CH1LeakTest, groupId, "LEAK TEST CH1", false, null, false));
            // Like the other CH2 pages, LEAK TEST CH2 shows only on a two-channel station.
            var twoChannelConfiguration = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfChannels>(NumberOfChannels.Two, IdMatchBehavior.IdMatches, "NumberOfChannels");
            AddMapItem(viewFactory.CreateNavigation(Views.CH2LeakTest, groupId, "LEAK TEST CH2", twoChannelConfiguration, false, null, false));
        }

        /// <summary>
        /// Registers the CH1 CONFIG page and returns its Save Configuration entry, built by a child
        /// factory keyed to that page.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> CreateChannel1ConfigurationNavigation(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            // No hide monitor is given, unlike the CH2 page, so this page has no visibility
            // condition attached.
            var ch1ConfigNav = parentFactory.CreateNavigation(Views.CH1Configuration, groupId, "CH1 CONFIG");
            AddMapItem(ch1ConfigNav);

            var factory = GetNewLeftNavChildSectionFactory(ch1ConfigNav.UniqueId);

            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Configuration")
            };
        }

        /// <summary>
        /// Same as the CH1 version except that the navigation item carries a two-channel monitor.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> CreateChannel2ConfigurationNavigation(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            var numberOfChannelsIHideBehaviorMonitor = IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfChannels>
            (
                    NumberOfChannels.Two,
                    IdMatchBehavior.IdMatches,
                    "NumberOfChannels"
            );

            // The monitor is attached to the page only. The returned save entry has none.
            var ch2ConfigNav = parentFactory.CreateNavigation(
                Views.CH2Configuration, groupId, "CH2 CONFIG", numberOfChannelsIHideBehaviorMonitor);
            AddMapItem(ch2ConfigNav);

            // The child factory is keyed to the CH2 page's UniqueId.
            var factory = GetNewLeftNavChildSectionFactory(ch2ConfigNav.UniqueId);

            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Configuration")
            };
        }

        /// <summary>
        /// Registers the main CONFIG page, the first Settings page. It passes true as its last
        /// flag, and the other Settings pages don't.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> CreateSettingsConfigurationNavigation(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            // Uses the same false, null, true argument pattern as STATUS and the CH1 calibration
            // page.
            var configNav = parentFactory.CreateNavigation(Views.Configuration, groupId, "CONFIG", false, null, true);
            AddMapItem(configNav);

            var factory = GetNewLeftNavChildSectionFactory(configNav.UniqueId);

            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Configuration")
            };
        }

        /// <summary>
        /// Registers the OVERRIDE page and returns two entries: the save command and a Device
        /// Manager launcher.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> CreateSettingsOverrideNavigation(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            var overrideNav = parentFactory.CreateNavigation(Views.Override, groupId, "OVERRIDE");
            AddMapItem(overrideNav);

            var factory = GetNewLeftNavChildSectionFactory(overrideNav.UniqueId);

            // The Device Manager entry wraps Process.Start("devmgmt.msc") in a BelradorCommand,
            // which opens the Windows Device Manager console.
            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Override"),
                factory.CreateSubCommandSeparator(),
                factory.CreateTouchSubCommand(new BelradorCommand((o) => System.Diagnostics.Process.Start("devmgmt.msc")), "Device Manager")
            };
        }

        /// <summary>
        /// Registers the UNICARD CAL page under a combined monitor and returns its save entry.
        /// </summary>
        private IEnumerable<ILeftNavBarItemParameters> CreateSettingsUnicardCalNavigation(LeftNavNavigationSectionFactory<Views> parentFactory, Guid groupId, ICommand saveCommand)
        {
            // The aggregate monitor is named "showIfAnyChannelHas8Positions", and the two monitors
            // added below make up its parts.
            var hideMonitor = IAggregateHideBehaviorMonitorFactory.Create("showIfAnyChannelHas8Positions");

            // The two monitors are identical apart from the byte id, 1 here and 2 below, so
            // together they test NumberOfPositions.Eight on both channels.
            hideMonitor.AddHideBehaviorMonitor(
                IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfPositions, Byte>(
                    NumberOfPositions.Eight,
                    IdMatchBehavior.IdMatches,
                    "NumberOfPositions",
                    1
                )
            );
            // This second monitor uses channel id 2.
            hideMonitor.AddHideBehaviorMonitor(
                IHideBehaviorMonitorFactory.CreateSingleValueMonitor<NumberOfPositions, Byte>(
                    NumberOfPositions.Eight,
                    IdMatchBehavior.IdMatches,
                    "NumberOfPositions",
                    2
                )
            );
            // ShowIfAny is set only after both monitors have been added, so the aggregate combines
            // the two channel checks with "any".
            hideMonitor.SetAggregateHideBehavior(AggregateHideBehavior.ShowIfAny);


            // The aggregate monitor is passed in the same position that the single monitors take
            // in the CH2 pages.
            var uniCardNav = parentFactory.CreateNavigation(Views.UnicardCalibration, groupId, "UNICARD CAL", hideMonitor);
            AddMapItem(uniCardNav);

            // The child factory is keyed to the Unicard page.
            var factory = GetNewLeftNavChildSectionFactory(uniCardNav.UniqueId);

            return new List<ILeftNavBarItemParameters>()
            {
                factory.CreateTouchSubCommand(saveCommand, "Save Unicard Calibration")
            };
        }

        #endregion
    }
}
