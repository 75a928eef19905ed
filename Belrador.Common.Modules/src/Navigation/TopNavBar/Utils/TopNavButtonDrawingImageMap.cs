namespace Belrador.Common.Modules.Navigation.TopNavBar.Utils
{
    using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media;
    using System.IO;
    using System.Windows.Markup;
    using System.Linq;

    /// <summary>
    /// This class maps button types to vector images from a XAML resource dictionary, with separate
    /// images for the checked and unchecked states.
    /// </summary>
    public static class TopNavButtonDrawingImageMap
    {
        /// <summary> Static constructor. </summary>
        static TopNavButtonDrawingImageMap()
        {
            // The order matters. The per-type maps index into the key map, and the check-state map
            // wraps the per-type maps, so each step needs the one before it already built.
            _TopNavButtonDrawingImageByKey = CreateTopNavButtonDrawingImageByKey();
            _TopNavButtonCheckedDrawingImageByButtonType = CreateTopNavButtonCheckedDrawingImageByButtonType();
            _TopNavButtonUncheckedDrawingImageByButtonType = CreateTopNavButtonUncheckedDrawingImageByButtonType();
            _TopNavButtonDrawingImageMapsByIsChecked = CreateTopNavButtonDrawingImageMapsByIsChecked();
        }

        /// <summary> 
        ///     Gets the image for given <see cref="TopNavButtonType"/>. 
        /// </summary>
        /// <param name="button"> The <see cref="TopNavButtonType"/> to get the image for. </param>
        /// <param name="isChecked"> A flag to indicate if the button is checked or unchecked. </param>
        /// <returns> A ImageSource, a valid image is guaranteed. </returns>
        public static DrawingImage GetDrawingImageByTopNavButtonAndCheckState( TopNavButtonType button, bool isChecked )
        {
            try
            {
                // A button type with no entry throws KeyNotFoundException, which is caught below
                // and turned into the default image.
                return _TopNavButtonDrawingImageMapsByIsChecked[isChecked][button];
            }
            catch
            {
                // This fallback itself indexes "Home_Off", so it throws if the resource file lacks
                // that key.
                return GetDefaultDrawingImage();
            }
        }

        public static DrawingImage GetDrawingImageByUriString( string uriString )
        {
            // A null, empty or whitespace key returns the default image instead of being looked
            // up.
            if( string.IsNullOrWhiteSpace( uriString ) ) return GetDefaultDrawingImage();

            if( _TopNavButtonDrawingImageByKey.ContainsKey(uriString) )
            {
                return _TopNavButtonDrawingImageByKey[uriString];
            }
            else
            {
                return GetDefaultDrawingImage();
            }
        }

        /// <summary> Creates the read only dictionary of image resources. </summary>
        private static ReadOnlyDictionary<TopNavButtonType, DrawingImage> CreateTopNavButtonCheckedDrawingImageByButtonType()
        {
            // The Conditioner and Vase types share the Vase images, and Method and Procedure share
            // the Procedure images. A missing key here throws while the static constructor runs.
            return
                new ReadOnlyDictionary<TopNavButtonType, DrawingImage>(
                        new Dictionary<TopNavButtonType, DrawingImage>
                        {
                            { TopNavButtonType.Analysis, _TopNavButtonDrawingImageByKey["Analysis_On"] },
                            { TopNavButtonType.SamplePrep, _TopNavButtonDrawingImageByKey["SamplePrep_On"] },
                            { TopNavButtonType.Home, _TopNavButtonDrawingImageByKey["Home_On"] },
                            { TopNavButtonType.View, _TopNavButtonDrawingImageByKey["View_On"] },
                            { TopNavButtonType.Conditioner, _TopNavButtonDrawingImageByKey["Vase_On"] },
                            { TopNavButtonType.Vase, _TopNavButtonDrawingImageByKey["Vase_On"] },
                            { TopNavButtonType.Dilution, _TopNavButtonDrawingImageByKey["Dilution_On"] },
                            { TopNavButtonType.Sequence, _TopNavButtonDrawingImageByKey["Sequence_On"] },
                            { TopNavButtonType.Method, _TopNavButtonDrawingImageByKey["Procedure_On"] },
                            { TopNavButtonType.Settings, _TopNavButtonDrawingImageByKey["Settings_On"] },
                            { TopNavButtonType.Reports, _TopNavButtonDrawingImageByKey["Report_On"] },
                            { TopNavButtonType.LeakCheck, _TopNavButtonDrawingImageByKey["LeakCheck_On"] },
                            { TopNavButtonType.Monitors, _TopNavButtonDrawingImageByKey["Monitors_On"] },
                            { TopNavButtonType.Procedure, _TopNavButtonDrawingImageByKey["Procedure_On"] }
                        } );
        }

        private static ReadOnlyDictionary<string, DrawingImage> CreateTopNavButtonDrawingImageByKey()
        {
            var styles = new Dictionary<string, DrawingImage>();
            
            // The pack URI loads the XAML from the Belrador.Common.Modules assembly, so this needs
            // a running Application and that assembly to be present.
            var info = Application.GetResourceStream( new System.Uri( "pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/TopNavButtons.xaml", System.UriKind.Absolute ) );
            
            // If no stream is found, the map stays empty and any later key lookup throws.
            if( info != null )
            {
                using( Stream stream = info.Stream )
                {
                    if( XamlReader.Load( stream ) is ResourceDictionary resource )
                    {
                        // Every key must be a string and every value a DrawingImage; any other
                        // entry makes the cast throw during type initialization.
                        styles = resource.Keys.Cast<string>()
                                                .ToDictionary( x => x, x => (DrawingImage)resource[x] );
                    }
                }
            }

            return new ReadOnlyDictionary<string, DrawingImage>( styles );
        }

        /// <summary> Creates the read only dictionary of dictionaries of image resources. </summary>
        private static ReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, DrawingImage>> CreateTopNavButtonDrawingImageMapsByIsChecked()
        {
            // The outer map is keyed by isChecked: true selects the checked map and false selects
            // the unchecked map.
            return
                new ReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, DrawingImage>>(
                        new Dictionary<bool, IReadOnlyDictionary<TopNavButtonType, DrawingImage>>
                        {
                            { true, _TopNavButtonCheckedDrawingImageByButtonType },
                            { false, _TopNavButtonUncheckedDrawingImageByButtonType }
                        } );
        }

        /// <summary> Creates the read only dictionary of image resources. </summary>
        private static ReadOnlyDictionary<TopNavButtonType, DrawingImage> CreateTopNavButtonUncheckedDrawingImageByButtonType()
        {
            return
                new ReadOnlyDictionary<TopNavButtonType, DrawingImage>(
                        new Dictionary<TopNavButtonType, DrawingImage>
                        {
                            { TopNavButtonType.Analysis, _TopNavButtonDrawingImageByKey["Analysis_Off"] },
                            { TopNavButtonType.SamplePrep, _TopNavButtonDrawingImageByKey["SamplePrep_Off"] },
                            { TopNavButtonType.Home, _TopNavButtonDrawingImageByKey["Home_Off"] },
                            { TopNavButtonType.View, _TopNavButtonDrawingImageByKey["View_Off"] },
                            { TopNavButtonType.Conditioner, _TopNavButtonDrawingImageByKey["Vase_Off"] },
                            { TopNavButtonType.Vase, _TopNavButtonDrawingImageByKey["Vase_Off"] },
                            { TopNavButtonType.Dilution, _TopNavButtonDrawingImageByKey["Dilution_Off"] },
                            { TopNavButtonType.Sequence, _TopNavButtonDrawingImageByKey["Sequence_Off"] },
                            { TopNavButtonType.Method, _TopNavButtonDrawingImageByKey["Procedure_Off"] },
                            { TopNavButtonType.Settings, _TopNavButtonDrawingImageByKey["Settings_Off"] },
                            { TopNavButtonType.Reports, _TopNavButtonDrawingImageByKey["Report_Off"] },
                            { TopNavButtonType.LeakCheck, _TopNavButtonDrawingImageByKey["LeakCheck_Off"] },
                            { TopNavButtonType.Monitors, _TopNavButtonDrawingImageByKey["Monitors_Off"] },
                            { TopNavButtonType.Procedure, _TopNavButtonDrawingImageByKey["Procedure_Off"] }
                        } );
        }

        /// <summary> Gets the default drawing image. </summary>
        public static DrawingImage GetDefaultDrawingImage()
        {
            // Home_Off is the fallback image for unmapped types, blank keys and header only
            // buttons.
            return _TopNavButtonDrawingImageByKey["Home_Off"];  //just throw home in there.
        }

        /// <summary> 
        ///     Member variable for holding the dictionary
        ///     of checked image resource by button type.
        /// </summary>
        private static IReadOnlyDictionary<TopNavButtonType, DrawingImage> _TopNavButtonCheckedDrawingImageByButtonType;

        /// <summary> Holds the dictionary of drawing image references. </summary>
        private static IReadOnlyDictionary<string, DrawingImage> _TopNavButtonDrawingImageByKey;
        
        /// <summary> 
        ///     Member variable for holding the dictionary
        ///     of dictionaries of of image resource by button type, by
        ///     check state.
        /// </summary>
        private static IReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, DrawingImage>> _TopNavButtonDrawingImageMapsByIsChecked;

        /// <summary> 
        ///     Member variable for holding the dictionary
        ///     of unchecked image resource by button type.
        /// </summary>
        private static IReadOnlyDictionary<TopNavButtonType, DrawingImage> _TopNavButtonUncheckedDrawingImageByButtonType;
    }
}
