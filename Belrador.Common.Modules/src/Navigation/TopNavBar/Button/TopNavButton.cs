namespace Belrador.Common.Modules.Navigation.TopNavBar.Button
{
    using Belrador.Common.Modules.Navigation.Button.Base;
    using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
    using Prism.Events;
    using System;
    using System.Windows.Media;

    /// <summary>
    ///     Represent a view model/view pair.
    /// </summary>
    /// <typeparam name="TView"> The type of view to host. </typeparam>
    /// <remarks>
    ///     Intance of this class are added to any Navigation Bar that
    ///     takes a collection of nav bar items, usualy INavBarElements.
    /// </remarks>
    public sealed class TopNavButton<TView> : NavButtonBase<TView>, ITopNavButtonParameters<TView>, IDisposable
    {
        /// <summary> Constructor. </summary>
        /// <param name="parameters"> Initialization parameters. </param>
        public TopNavButton( IEventAggregator eventAggregator, ITopNavButtonParameters<TView> parameters ) : 
            base( eventAggregator, parameters )
        {
            // The button is made visible as soon as it is constructed, so it shows in the bar
            // without any further call.
            this.SetIsVisible( true );
        }

        /// <summary>
        ///      Gets a value indicating whether this instance is image visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is image visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsImageVisible
        {
            get
            {
                // Only HeaderOnly buttons hide their image; every other button type shows one,
                // even if the factory gave it the fallback image.
                return this.Parameters.TopNavButtonType != TopNavButtonType.HeaderOnly;
            }
        }

        /// <summary>
        ///     Gets the button checked image source.
        /// </summary>
        /// <value>
        ///     The button checked image source.
        /// </value>
        public ImageSource ButtonCheckedImage
        {
            get
            {
                return this.Parameters.ButtonCheckedImage;
            }
        }

        /// <summary>
        ///     Gets the button unchecked image source.
        /// </summary>
        /// <value>
        ///     The button unchecked image source.
        /// </value>
        public ImageSource ButtonUncheckedImage
        {
            get
            {
                return this.Parameters.ButtonUncheckedImage;
            }
        }

        /// <summary>
        ///     Gets the current image to display.
        /// </summary>
        /// <value>
        ///     The current image to display.
        /// </value>
        public ImageSource CurrentImage
        {
            get
            {
                // The image follows IsSelected, so it switches whenever the selection changes;
                // OnIsSelectedChanged raises the notification that makes the binding re-read it.
                return
                    this.IsSelected
                    ? this.ButtonCheckedImage
                    : this.ButtonUncheckedImage;
            }
        }

        /// <summary> Raises the change notification for the current image. </summary>
        protected override void OnIsSelectedChanged()
        {
            // Without this notification the view would keep showing the old checked or unchecked
            // image after a selection change.
            this.RaisePropertyChanged( nameof( this.CurrentImage ) );
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is the last button.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is the last button in the left nav bar; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastButton
        {
            get
            {
                return this.Parameters.IsLastButton;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this <see cref="TopNavButton{TView}"/> navigates to left nav.
        /// </summary>
        /// <value>
        ///   <c>true</c> if navigates to left nav; otherwise, <c>false</c>.
        /// </value>
        public bool NavigatesToLeftNav
        {
            get
            {
                return this.Parameters.NavigatesToLeftNav;
            }
        }

        /// <summary>
        ///     Gets the type of the top nav button.
        /// </summary>
        /// <value>
        ///     The type of the top nav button.
        /// </value>
        public TopNavButtonType TopNavButtonType
        {
            get
            {
                return this.Parameters.TopNavButtonType;
            }
        }

        /// <summary>
        /// This re-reads the base parameters as the top nav interface. The constructor only accepts
        /// that interface, so the cast holds for parameters passed through it.
        /// </summary>
        private ITopNavButtonParameters<TView> Parameters
        {
            get
            {
                return base.Parameters as ITopNavButtonParameters<TView>;
            }
        }

        /// <summary>
        ///     The unique name for this button/left nav pair.
        /// </summary>
        public string UniqueName
        {
            get
            {
                return this.Parameters.UniqueName;
            }
        }

        #region IDisposable Treatment
        /// <summary> Dispose method. </summary>
        protected override void Dispose( bool disposing )
        {
            // Repeated Dispose calls return here, so base.Dispose runs at most once per instance.
            if( this._Disposed ) return;

            base.Dispose( disposing );

            // The flag is set only after the base has disposed, so a throw in the base leaves the
            // instance not marked as disposed.
            this._Disposed = true;
        }

        /// <summary> Disposed flag. </summary>
        private bool _Disposed;
        #endregion
    }
}
