/*
 * Builds a small navigation setup from test maps and checks how each view ties a left-nav button
 * to a tab item. TestNavigationBuilder fills each build step with a test map. Build must run the
 * view-model map, process map and top-nav id steps before the left-nav map step that reads them.
 * The left-nav map holds two buttons, a FILE container with a report button and a Run command, and
 * a toggle button. The tab map gives Options a toggle view. The test then publishes the nav-button
 * selection event on the shared aggregator and checks which tab reacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrador.Common.Modules.Navigation.Builder;
using Belrador.Common.Modules.Navigation.Button;
using Belrador.Common.Modules.Navigation.LeftNavBar.Button.Navigation;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Belrador.Common.Modules.Navigation.LeftNavBar.Map;
using Belrador.Common.Modules.Navigation.Maps;
using Belrador.Common.Modules.Navigation.TabControl.Enums;
using Belrador.Common.Modules.Navigation.TabControl.Map;
using Belrador.Common.Modules.Navigation.TopNavBar.Map;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Common.Modules.Process.Commands;
using Belrador.Common.Modules.TabControl.ViewModels;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Modules
{
    public enum TestView { Sequence, Method, Report, Options }

    // Top nav buttons carry images (PresentationCore): the map stays empty, the parent is an id.
    internal sealed class TestTopNavBarMap : TopNavBarMapBase<TestView> { }

    /// <summary>
    /// Options has no view model entry. It is mapped only as a toggle view, which gets no tab.
    /// </summary>
    internal sealed class TestViewModelMap : ViewModelMapBase<TestView>
    {
        public TestViewModelMap()
        {
            AddMapItem(TestView.Sequence, "sequence view model");
            AddMapItem(TestView.Method, "method view model");
            AddMapItem(TestView.Report, "report view model");
        }
    }

    internal sealed class TestProcessMap : ProcessMapBase<string>
    {
        /// <summary>
        /// The Run process's work returns true. The left-nav map looks it up by this key to bind
        /// its StartCommand.
        /// </summary>
        public TestProcessMap() => AddMapItem("Run", new ProcessCommands(arg => true));
    }

    internal sealed class TestLeftNavBarMap : LeftNavBarMapBase<string, TestView>
    {
        public TestLeftNavBarMap(TestProcessMap processMap, TestViewModelMap viewModelMap, Guid topNavButtonId)
            : base(processMap, viewModelMap, new TestTopNavBarMap())
        {
            // Every item below shares one group id and is parented to the single top-nav button
            // id, which the test checks on each map value. Sequence is the default item.
            var factory = GetNewLeftNavChildSectionFactory(topNavButtonId);
            var groupId = GlobalGuidPool.Instance.GetNextUniqueGuid();
            AddMapItem(factory.CreateNavigation(TestView.Sequence, groupId, "Sequence", isDefault: true));
            AddMapItem(factory.CreateNavigation(TestView.Method, groupId, "Method"));
            var file = factory.CreateItemContainer("FILE");
            // The report button must stay the container's first child, because the test reaches it
            // through Collection.First().
            file.AddChildren(new List<ILeftNavBarItemParameters>
            {
                factory.CreateNavigation(TestView.Report, groupId, "Report"),
                factory.CreateTouchSubCommand(GetProcess<ProcessCommands>("Run").StartCommand, "Run")
            });
            AddMapItem(file);
            AddMapItem(factory.CreateNavigation(TestView.Options, groupId, "Options", canToggle: true));
        }
    }

    internal sealed class TestTabItemViewMap : TabItemViewMapBase<TestView>
    {
        public TestTabItemViewMap()
        {
            MapViewToTabItem(TestView.Sequence);
            MapViewToTabItem(TestView.Method);
            MapViewToTabItem(TestView.Report);
            // ToggleView is why Options is missing from the tab list and why GetTabItem returns
            // null for it.
            MapViewToTabItem(TestView.Options, ViewType.ToggleView);
        }
    }

    internal sealed class TestTabControlViewModel : TabControlViewModelBase<TestView>
    {
        public TestTabControlViewModel(IEventAggregator ea, TestTabItemViewMap tabs, TestViewModelMap vms) : base(ea, tabs, vms) { }
    }

    internal sealed class TestNavigationBuilder : NavigationBuilderBase
    {
        /// <summary>
        /// One aggregator is shared by the left-nav items and the tab control, so a selection
        /// published on it reaches the tabs.
        /// </summary>
        public readonly EventAggregator EventAggregator = new EventAggregator();
        public Guid TopNavButtonId;
        public TestViewModelMap ViewModelMap;
        public TestProcessMap ProcessMap;
        public TestLeftNavBarMap LeftNavBarMap;
        public List<LeftNavBarItemBase> LeftNavItems;
        public TestTabControlViewModel TabControl;

        protected override void BuildTopNavBarViewModel() => TopNavButtonId = GlobalGuidPool.Instance.GetNextUniqueGuid();
        protected override void BuildViewModelMap() => ViewModelMap = new TestViewModelMap();
        protected override void BuildProcessMap() => ProcessMap = new TestProcessMap();
        /// <summary>
        /// Reads ProcessMap, ViewModelMap and TopNavButtonId, so the steps that set them must run
        /// first or this map is built from unset values.
        /// </summary>
        protected override void BuildLeftNavBarMap() => LeftNavBarMap = new TestLeftNavBarMap(ProcessMap, ViewModelMap, TopNavButtonId);

        // As LeftNavBarViewModelBase creates its items (it also takes TopNavButtons: PresentationCore).
        protected override void BuildLeftNavBarViewModel()
            => LeftNavItems = LeftNavBarMap.Values.Cast<ILeftNavBarItemFactory>().Select(q => q.CreateLeftNavBarItem(EventAggregator)).ToList();

        /// <summary>
        /// The tab control gets the same view-model map, which is where the report tab's "report
        /// view model" comes from.
        /// </summary>
        protected override void BuildTabControlViewModel() => TabControl = new TestTabControlViewModel(EventAggregator, new TestTabItemViewMap(), ViewModelMap);
        protected override void Finish() { }
    }

    public class NavigationTests
    {
        [Fact]
        public void BuildMapsEachViewToItsLeftNavButtonAndTabAndTheTabFollowsTheButton()
        {
            var builder = new TestNavigationBuilder();
            builder.Build();

            // Only top-level map values are checked here. Container children are reached through
            // the built items below.
            Assert.All(builder.LeftNavBarMap.Values, q => Assert.Equal(new[] { builder.TopNavButtonId }, q.NavigationParentIds));

            // Container children are built with it; their buttons are in the navigation map.
            var container = Assert.Single(builder.LeftNavItems.OfType<ILeftNavHasChildren>());
            var reportButton = Assert.IsType<LeftNavNavigationButton<TestView>>(container.Collection.First());
            // The navigation map links a view to the ids of the buttons that open it. Report has
            // just this child button's id.
            Assert.Equal(new[] { reportButton.UniqueId }, NavigationMap<TestView>.Instance[TestView.Report]);

            // Toggle views get no tab; the others get "<View>Template" and their view model.
            Assert.Equal(new[] { "SequenceTemplate", "MethodTemplate", "ReportTemplate" }, builder.TabControl.Collection.Select(q => q.TemplateName));
            var reportTab = builder.TabControl.GetTabItem(TestView.Report);
            Assert.Equal("report view model", reportTab.ViewModel);
            Assert.Null(builder.TabControl.GetTabItem(TestView.Options));

            // The selection message a nav button publishes selects its tab and no other.
            var changed = new List<string>();
            reportTab.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var selected = builder.EventAggregator.GetEvent<NavButtonIsSelectedEvent>();
            // Selection is matched by button id, so only the report tab changes and it raises
            // IsSelected once.
            selected.Publish(new NavButtonIsSelectedEventArgs(true, reportButton.UniqueId));
            Assert.True(reportTab.IsSelected);
            Assert.False(builder.TabControl.GetTabItem(TestView.Sequence).IsSelected);
            Assert.Equal(new[] { "IsSelected" }, changed);
            // Publishing false for the same id deselects the tab again.
            selected.Publish(new NavButtonIsSelectedEventArgs(false, reportButton.UniqueId));
            Assert.False(reportTab.IsSelected);
        }
    }
}
