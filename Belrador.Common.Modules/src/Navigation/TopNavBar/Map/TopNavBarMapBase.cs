using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.Navigation.Maps;
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Navigation.TopNavBar.Button;
using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
using System;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.TopNavBar.Map
{
    /// <summary>
    /// Base for a map that registers top nav buttons under a string key, either a TopNavButtonType
    /// name or a caller-given unique name. Each Add or Register call takes the next _Index value,
    /// so buttons display in the order they are registered.
    /// </summary>
    public abstract class TopNavBarMapBase<TView> : GenericMapBase<string, ITopNavButtonParameters<TView>>
    {
        /// <summary>
        /// Incremented once per registered button; it becomes the button's Index, which the view
        /// model sorts on. A subclass constructor calling AddVector..., then AddBitmap..., gives
        /// them Index 0 and 1.
        /// </summary>
        int _Index;

        public TopNavBarMapBase()
        {
        }

        internal Guid GetButtonId(TopNavButtonType topNavButton)
        {
            // SingleOrDefault throws if two buttons share the type. If no button has the type, the
            // default entry is null and reading UniqueId throws.
            return Values.SingleOrDefault(q => q.TopNavButtonType == topNavButton).UniqueId;
        }

        internal Guid GetButtonId(string name)
        {
            // Looks the button up by the same key it was added under; types are keyed by their
            // ToString name.
            return this[name].UniqueId;
        }

        void AddMapItem(TopNavButtonType key, ITopNavButtonParameters<TView> value)
        {
            // Enum buttons are keyed by their name, so a TopNavButtonType and a string unique name
            // with the same text share one key.
            var name = key.ToString();
            AddMapItem(name, value);
        }

        void AddMapItem(string key, ITopNavButtonParameters<TView> value)
        {
            base.AddMapItem(key, value);
        }

        /// <summary>
        /// A button that with a bitmap image as a header that is set to navigate to the specified view
        /// when clicked or selected with this control. This control has a unique ID that can be accessed with INavButtonMap.
        /// </summary>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        protected void AddBitmapButtonViewNavigation(TopNavButtonType topNavButton, TView navigatesTo, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // View buttons are also registered in NavigationMap so a TabItem for navigatesTo can
            // create its buttons; parent buttons skip this step.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.NavigatesToView(topNavButton, _Index++, navigatesTo, isLastButton, isSelectedByDefault);
            // Registration in NavigationMap happens before the local map entry, so NavigationMap
            // can already hold the item if the local add then fails.
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A button that with a bitmap image as a header that is set to navigate to the specified view and has a specified hide behavior
        /// when clicked or selected with this control. This control has a unique ID that can be accessed with INavButtonMap.
        /// </summary>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        protected void AddBitmapButtonViewNavigationWithHideBehavior(TopNavButtonType topNavButton, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Same as the plain view button, but the hide behavior monitor is handed to the
            // parameters to govern visibility.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.NavigatesToViewWithHideBehavior(topNavButton, _Index++, navigatesTo, hideBehaviorMonitor, isLastButton, isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A button that with a bitmap image as a header.
        /// This control has a unique ID that can be accessed with INavButtonMap.
        /// </summary>
        protected void AddBitmapButtonParentOfLeftNav(TopNavButtonType topNavButton, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Parent buttons open a side menu rather than a view, so they are not added to
            // NavigationMap and no TabItem will pick them up.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.ParentOfLeftNav(topNavButton, _Index++, isLastButton, isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A button that with a bitmap image as a header that has a specified hide behavior.
        /// This control has a unique ID that can be accessed with INavButtonMap.
        /// </summary>
        protected void AddBitmapButtonParentOfLeftNavWithHideBehavior(TopNavButtonType topNavButton, IHideBehaviorMonitor hideBehaviorMonitor, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Parent button with a hide behavior; like other parent buttons it is kept out of
            // NavigationMap.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.ParentOfLeftNavWithHideBehavior(topNavButton, _Index++, hideBehaviorMonitor, isLastButton, isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A custom navigation button that has a header and contains a bitmap image. This control has a unique id that can be accessed
        /// with INavButtonMap. The bitmap image name with an 'Image' extension must exist within the project or a DEBUG compile error
        /// will occur. This button is set to navigate to a view when clicked or selected.
        /// </summary>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddVectorButtonViewNavigation(TopNavButtonType topNavButton, TView navigatesTo, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Header lines are passed by name to the factory; both may be null.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.NavigatesToView(topNavButton, _Index++, navigatesTo, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A custom navigation button that has a header and contains a bitmap image. This control has a unique id that can be accessed
        /// with INavButtonMap. The bitmap image name with an 'Image' extension must exist within the project or a DEBUG compile error
        /// will occur. This button is set to navigate to a view when clicked or selected and has a specified hide behavior.
        /// </summary>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddVectorButtonViewNavigationWithHideBehavior(TopNavButtonType topNavButton, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Vector view button with a hide behavior; registered in NavigationMap like every view
            // button.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.NavigatesToViewWithHideBehavior(topNavButton, _Index++, navigatesTo, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A custom navigation button that has a header and contains a bitmap image. This control has a unique id that can be accessed
        /// with INavButtonMap. The bitmap image name with an 'Image' extension must exist within the project or a DEBUG compile error
        /// will occur.
        /// </summary>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddVectorButtonParentOfLeftNav(TopNavButtonType topNavButton, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Vector parent button; not added to NavigationMap.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.ParentOfLeftNav(topNavButton, _Index++, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A custom navigation button that has a header and contains a bitmap image. This control has a unique id that can be accessed
        /// with INavButtonMap. The bitmap image name with an 'Image' extension must exist within the project or a DEBUG compile error
        /// will occur. Has a specified hide behavior.
        /// </summary>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddVectorButtonParentOfLeftNavWithHideBehavior(TopNavButtonType topNavButton, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false)
        {
            // Vector parent button with a hide behavior; not added to NavigationMap.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.ParentOfLeftNavWithHideBehavior(topNavButton, _Index++, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// A navigation button that only has a header, does not contain an image or an icon.
        /// This control is set to navigate to a view when clicked or selected.
        /// </summary>
        /// <param name="uniqueName">Used to reference this button in the map</param>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddHeaderOnlyButtonViewNavigation(string uniqueName, TView navigatesTo, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false)
        {
            // Header-only buttons are keyed by uniqueName, so it must not repeat another key in
            // this map, including an enum name. They take hideSeparator instead of isLastButton.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.HeaderOnly.NavigatesToView(uniqueName, _Index++, navigatesTo, headerLine1: headerLine1, headerLine2: headerLine2, hideSeparator: hideSeparator, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(uniqueName, buttonParameters);
        }

        /// <summary>
        /// A navigation button that only has a header, does not contain an image or an icon.
        /// This control is set to navigate to a view when clicked or selected. This button also uses a IHideBehavior
        /// object to manage this buttons visibility.
        /// </summary>
        /// <param name="uniqueName">Used to reference this button in the map</param>
        /// <param name="navigatesTo">The view that will be navigated to when the header is clicked.</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddHeaderOnlyButtonViewNavigationWithHideBehavior(string uniqueName, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false)
        {
            // Header-only view button with a hide behavior; registered in NavigationMap like the
            // other view buttons.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.HeaderOnly.NavigatesToViewWithHideBehavior(uniqueName, _Index++, navigatesTo, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, hideSeparator: hideSeparator, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(uniqueName, buttonParameters);
        }

        /// <summary>
        /// A navigation button that only has a header, does not contain an image or an icon.
        /// </summary>
        /// <param name="uniqueName">Used to reference this button in the map</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddHeaderOnlyButtonParentOfLeftNav(string uniqueName, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false)
        {
            // Header-only parent button; not added to NavigationMap.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.HeaderOnly.ParentOfLeftNav(uniqueName, _Index++, headerLine1: headerLine1, headerLine2: headerLine2, hideSeparator: hideSeparator, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(uniqueName, buttonParameters);
        }

        /// <summary>
        /// A navigation button that only has a header, does not contain an image or an icon.
        /// This button uses a IHideBehavior object to manage this buttons visibility.
        /// </summary>
        /// <param name="uniqueName">Used to reference this button in the map</param>
        /// <param name="headerLine1">The first line of text that will appear on the header</param>
        /// <param name="headerLine2">The second line of text that will appear on the header</param>
        protected void AddHeaderOnlyButtonParentOfLeftNavWithHideBehavior(string uniqueName, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false)
        {
            // Header-only parent button with a hide behavior; not added to NavigationMap.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.HeaderOnly.ParentOfLeftNavWithHideBehavior(uniqueName, _Index++, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, hideSeparator: hideSeparator, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(uniqueName, buttonParameters);
        }

        /// <summary>
        /// Registers this button to be used as a parent button
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        protected void RegisterButton(TopNavButtonType topNavButton, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Builds the same parameters as AddBitmapButtonParentOfLeftNav; note that
            // isSelectedByDefault and isLastButton come in the opposite order here.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.ParentOfLeftNav(topNavButton, _Index++, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers this button to be used as a parent button
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        protected void RegisterButton(TopNavButtonType topNavButton, string headerLine1, string headerLine2 = null, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddVectorButtonParentOfLeftNav, with isSelectedByDefault placed before
            // isLastButton.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.ParentOfLeftNav(topNavButton, _Index++, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers this button to be used as a parent button with a hide behavior
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        protected void RegisterButton(TopNavButtonType topNavButton, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddVectorButtonParentOfLeftNavWithHideBehavior, with the flags in swapped
            // order.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.ParentOfLeftNavWithHideBehavior(topNavButton, _Index++, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers a button that points to a view
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        /// <param name="view">A view that will be navigated to</param>
        protected void RegisterButtonToView(TopNavButtonType topNavButton, TView view, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddBitmapButtonViewNavigation, with the flags in swapped order.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.NavigatesToView(topNavButton, _Index++, view, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers a button that points to a view
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        /// <param name="view">A view that will be navigated to</param>
        protected void RegisterButtonToView(TopNavButtonType topNavButton, TView view, string headerLine1, string headerLine2 = null, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddVectorButtonViewNavigation, with the flags in swapped order.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.NavigatesToView(topNavButton, _Index++, view, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers a button that points to a view with a hide behavior
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        /// <param name="view">A view that will be navigated to</param>
        protected void RegisterButtonToView(TopNavButtonType topNavButton, TView view, IHideBehaviorMonitor hideBehaviorMonitor, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddBitmapButtonViewNavigationWithHideBehavior, with the flags in swapped
            // order.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.BitmapImage.NavigatesToViewWithHideBehavior(topNavButton, _Index++, view, hideBehaviorMonitor, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }

        /// <summary>
        /// Registers a button that points to a view with a hide behavior
        /// </summary>
        /// <param name="isLastButton">Use for last button in sub map</param>
        /// <param name="view">A view that will be navigated to</param>
        protected void RegisterButtonToView(TopNavButtonType topNavButton, TView view, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool isSelectedByDefault = false, bool isLastButton = false)
        {
            // Same as AddVectorButtonViewNavigationWithHideBehavior, with the flags in swapped
            // order.
            var buttonParameters = TopNavButtonParametersFactory<TView>.CreateParameters.VectorImage.NavigatesToViewWithHideBehavior(topNavButton, _Index++, view, hideBehaviorMonitor, headerLine1: headerLine1, headerLine2: headerLine2, isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault);
            NavigationMap<TView>.Instance.AddNavigationItem(buttonParameters);
            AddMapItem(topNavButton, buttonParameters);
        }
    }
}
