namespace Belrador.Common.Modules.Navigation.TopNavBar.Button
{
    using Belrador.Common.Modules.HideBehavior;
    using Belrador.Common.Modules.Navigation.Button.Base;
    using Belrador.Common.Modules.Navigation.Enums;
    using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
    using Belrador.Common.Modules.Navigation.TopNavBar.Utils;
    using Belrador.Common.Modules.Navigation.Utils;
    using System;
    using System.Windows.Media;

    /// <summary> Object for holding construction parameters for an instance of a <see cref="TopNavButton{TView}"/> </summary>
    /// <typeparam name="TView"> The type of the view. </typeparam>
    public sealed class TopNavButtonParameters<TView> : NavButtonParametersBase<TView>, ITopNavButtonParameters<TView>
    {
        /// <summary> Constructor. </summary>
        /// <param name="topNavButton"> The top nav button. </param>
        /// <param name="uniqueName"> The name. </param>
        /// <param name="navigatesTo"> A navigates to. </param>
        /// <param name="navigatesToLeftNav"> true to navigates to left nav. </param>
        /// <param name="index"> Zero-based index of the. </param>
        /// <param name="hideBehaviorMonitor"> The hide behavior monitor. </param>
        /// <param name="buttonCheckedImage"> The button checked image. </param>
        /// <param name="buttonUncheckedImage"> The button unchecked image. </param>
        /// <param name="headerLine1"> The header line 1. </param>
        /// <param name="headerLine2"> The header line 2. </param>
        /// <param name="isLastButton"> true if this object is last button. </param>
        /// <param name="isSelectedByDefault">true if this object is selected by default</param>
        public TopNavButtonParameters( 
                TopNavButtonType topNavButton, 
                string uniqueName, 
                TView navigatesTo, 
                bool navigatesToLeftNav,
                int index,
                IHideBehaviorMonitor hideBehaviorMonitor,
                ImageSource buttonCheckedImage,
                ImageSource buttonUncheckedImage,
                string headerLine1 = null,
                string headerLine2 = null,
                bool isLastButton = false,
                bool isSelectedByDefault = false ) : 
            base( NavBarType.TopNav, GlobalGuidPool.Instance.GetNextUniqueGuid(), navigatesTo, index, headerLine1, hideBehaviorMonitor, headerLine2, isSelectedByDefault )
        {
            // Every field is assigned once here; the properties have no setters, so the parameters
            // cannot change after construction.
            this.TopNavButtonType = topNavButton;
            this.UniqueName = uniqueName;
            this.NavigatesToLeftNav = navigatesToLeftNav;
            this.ButtonCheckedImage = buttonCheckedImage;
            this.ButtonUncheckedImage = buttonUncheckedImage;
            this.IsLastButton = isLastButton;
        }

        /// <summary> Constructor. </summary>
        /// <param name="uniqueName"> The name. </param>
        /// <param name="navigatesTo"> A navigates to. </param>
        /// <param name="navigatesToLeftNav"> true to navigates to left nav. </param>
        /// <param name="index"> Zero-based index of the. </param>
        /// <param name="buttonCheckedImage"> The button checked image. </param>
        /// <param name="buttonUncheckedImage"> The button unchecked image. </param>
        /// <param name="headerLine1"> The header line 1. </param>
        /// <param name="headerLine2"> The header line 2. </param>
        /// <param name="isLastButton"> true if this button is last in the left nav. </param>
        /// <param name="isSelectedByDefault"> true if this object is selected by default. </param>
        public TopNavButtonParameters( 
                TopNavButtonType topNavButton,
                string uniqueName,
                TView navigatesTo,
                bool navigatesToLeftNav,
                int index,
                ImageSource buttonCheckedImage,
                ImageSource buttonUncheckedImage,
                string headerLine1 = null,
                string headerLine2 = null,
                bool isLastButton = false,
                bool isSelectedByDefault = false ) : 
            base( NavBarType.TopNav, GlobalGuidPool.Instance.GetNextUniqueGuid(), navigatesTo, index, headerLine1, headerLine2, isSelectedByDefault )
        {
            // This overload is the same as the one above but passes no hide behavior monitor to
            // the base.
            this.TopNavButtonType = topNavButton;
            this.UniqueName = uniqueName;
            this.NavigatesToLeftNav = navigatesToLeftNav;
            this.ButtonCheckedImage = buttonCheckedImage;
            this.ButtonUncheckedImage = buttonUncheckedImage;
            this.IsLastButton = isLastButton;
        }

        /// <summary> Gets the button checked image source. </summary>
        public ImageSource ButtonCheckedImage { get; }

        /// <summary> Gets the button unchecked image source. </summary>
        public ImageSource ButtonUncheckedImage { get; }

        /// <summary> Gets a value indicating whether this object is last button. </summary>
        public bool IsLastButton { get; }

        /// <summary> Gets a value indicating whether this  navigates to left nav. </summary>
        public bool NavigatesToLeftNav { get; }

        /// <summary> Gets the type of the top nav button. </summary>
        public TopNavButtonType TopNavButtonType { get; }

        /// <summary> The unique name for this button/left nav pair. </summary>
        public string UniqueName { get; }
    }

    /// <summary> Creator for parameters based on intent. </summary>
    internal sealed class TopNavButtonParametersFactory<TView>
    {
        /// <summary>
        /// The single instance is built when the closed generic type is first used, so each TView
        /// gets its own factory.
        /// </summary>
        static TopNavButtonParametersFactory()
        {
            CreateParameters = new TopNavButtonParametersFactory<TView>();
        }

        /// <summary>
        /// The constructor is private, so CreateParameters is the only way to reach these
        /// sub-factories.
        /// </summary>
        private TopNavButtonParametersFactory() 
        {
            this.BitmapImage = new BitmapImageFactory();
            this.VectorImage = new VectorImageFactory();
            this.HeaderOnly = new HeaderOnlyFactory();
        }

        /// <summary> Gets the bitmap image factory. </summary>
        internal BitmapImageFactory BitmapImage { get; }

        /// <summary> Gets the vector image factory. </summary>
        internal VectorImageFactory VectorImage { get; }

        /// <summary> Gets the header only factory. </summary>
        internal HeaderOnlyFactory HeaderOnly { get; }

        /// <summary>  Gets the create parameters. </summary>
        internal static TopNavButtonParametersFactory<TView> CreateParameters { get; }

        /// <summary> Bitmap image. </summary>
        internal sealed class BitmapImageFactory
        {
            /// <summary> Parent of left nav. </summary>
            internal TopNavButtonParameters<TView> ParentOfLeftNav( TopNavButtonType topNavButton, int index, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                // A button that is a parent of the left nav navigates to default(TView) and sets
                // navigatesToLeftNav to true. Its unique name is the enum name, so two buttons of
                // the same type get the same name.
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            default( TView ),
                            true,
                            index,
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, false ),
                            isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault );
            }

            /// <summary>
            /// This is the same as ParentOfLeftNav but passes a hide behavior monitor, so the
            /// overload that takes one is chosen.
            /// </summary>
            internal TopNavButtonParameters<TView> ParentOfLeftNavWithHideBehavior( TopNavButtonType topNavButton, int index, IHideBehaviorMonitor hideBehaviorMonitor, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            default( TView ),
                            true,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, false ),
                            isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault );
            }

            /// <summary> Navigates to view. </summary>
            internal TopNavButtonParameters<TView> NavigatesToView( TopNavButtonType topNavButton, int index, TView navigatesTo, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                // A view button sets navigatesToLeftNav to false and targets the view given by the
                // caller.
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            navigatesTo,
                            false,
                            index,
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, false ),
                            isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault );
            }

            /// <summary>
            /// This is the same as NavigatesToView but with a hide behavior monitor.
            /// </summary>
            internal TopNavButtonParameters<TView> NavigatesToViewWithHideBehavior( TopNavButtonType topNavButton, int index, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            navigatesTo,
                            false,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonImageMap.GetImageByTopNavButtonAndCheckState( topNavButton, false ),
                            isLastButton: isLastButton, isSelectedByDefault: isSelectedByDefault );
            }
        }

        /// <summary> Vector image. </summary>
        internal sealed class VectorImageFactory
        {
            /// <summary> Parent of left nav. </summary>
            public TopNavButtonParameters<TView> ParentOfLeftNav( TopNavButtonType topNavButton, int index, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                // Vector buttons get both images from the drawing image map, which returns the
                // default image for any type it does not map. The header lines are passed through
                // to the button.
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            default( TView ),
                            true,
                            index,
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, false ),
                            headerLine1, headerLine2, isLastButton, isSelectedByDefault );
            }

            /// <summary>
            /// This is the vector left nav parent with a hide behavior monitor.
            /// </summary>
            public TopNavButtonParameters<TView> ParentOfLeftNavWithHideBehavior( TopNavButtonType topNavButton, int index, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            default( TView ),
                            true,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, false ),
                            headerLine1, headerLine2, isLastButton, isSelectedByDefault );
            }

            /// <summary> Navigates to view. </summary>
            public TopNavButtonParameters<TView> NavigatesToView( TopNavButtonType topNavButton, int index, TView navigatesTo, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                // This is the vector view button: navigatesToLeftNav is false and the header lines
                // are passed through.
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            navigatesTo,
                            false,
                            index,
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, false ),
                            headerLine1, headerLine2, isLastButton, isSelectedByDefault );
            }

            /// <summary>
            /// This is the vector view button with a hide behavior monitor.
            /// </summary>
            public TopNavButtonParameters<TView> NavigatesToViewWithHideBehavior( TopNavButtonType topNavButton, int index, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1 = null, string headerLine2 = null, bool isLastButton = false, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            topNavButton,
                            topNavButton.ToString(),
                            navigatesTo,
                            false,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, true ),
                            TopNavButtonDrawingImageMap.GetDrawingImageByTopNavButtonAndCheckState( topNavButton, false ),
                            headerLine1, headerLine2, isLastButton, isSelectedByDefault );
            }
        }

        /// <summary> Header only factory. </summary>
        internal sealed class HeaderOnlyFactory
        {
            /// <summary>
            /// The type is always HeaderOnly, and the unique name comes from the caller because no
            /// enum name is available. The default image is set for both states but is hidden
            /// because IsImageVisible is false. The value of hideSeparator is passed into the
            /// isLastButton slot.
            /// </summary>
            internal TopNavButtonParameters<TView> ParentOfLeftNav( string uniqueName, int index, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            TopNavButtonType.HeaderOnly,
                            uniqueName,
                            default( TView ),
                            true,
                            index,
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            headerLine1, headerLine2, hideSeparator, isSelectedByDefault );
            }

            /// <summary>
            /// This is the header only left nav parent with a hide behavior monitor; hideSeparator
            /// again fills isLastButton.
            /// </summary>
            internal TopNavButtonParameters<TView> ParentOfLeftNavWithHideBehavior( string uniqueName, int index, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            TopNavButtonType.HeaderOnly,
                            uniqueName,
                            default( TView ),
                            true,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            headerLine1, headerLine2, hideSeparator, isSelectedByDefault );
            }

            /// <summary>
            /// This is the header only view button; hideSeparator fills isLastButton.
            /// </summary>
            internal TopNavButtonParameters<TView> NavigatesToView( string uniqueName, int index, TView navigatesTo, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            TopNavButtonType.HeaderOnly,
                            uniqueName,
                            navigatesTo,
                            false,
                            index,
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            headerLine1, headerLine2, hideSeparator, isSelectedByDefault );
            }

            /// <summary>
            /// This is the header only view button with a hide behavior monitor.
            /// </summary>
            internal TopNavButtonParameters<TView> NavigatesToViewWithHideBehavior( string uniqueName, int index, TView navigatesTo, IHideBehaviorMonitor hideBehaviorMonitor, string headerLine1, string headerLine2 = null, bool hideSeparator = true, bool isSelectedByDefault = false )
            {
                return
                    new TopNavButtonParameters<TView>(
                            TopNavButtonType.HeaderOnly,
                            uniqueName,
                            navigatesTo,
                            false,
                            index,
                            hideBehaviorMonitor,
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            TopNavButtonDrawingImageMap.GetDefaultDrawingImage(),
                            headerLine1, headerLine2, hideSeparator, isSelectedByDefault );
            }
        }
    }
}
