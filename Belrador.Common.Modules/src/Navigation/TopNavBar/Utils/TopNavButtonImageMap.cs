/*
 * Supplies shared WPF BitmapImage objects for top navigation buttons, found either by pack URI
 * string or by button type and checked state. The static constructor first builds one image per
 * URI into a string-keyed map. Next it builds two button-type maps whose entries are those same
 * instances, then a bool-keyed map that chooses between the two. Neither public lookup throws for
 * an unknown key: both fall back to the unchecked Home image. Every map is built once, wrapped
 * read-only and shared by all callers.
 */
using Belrador.Common.Modules.Navigation.TopNavBar.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Belrador.Common.Modules.Navigation.TopNavBar.Utils
{
    public static class TopNavButtonImageMap
    {

        /// <summary>
        /// Runs once, at the type's first use. Any exception thrown while building a map leaves the
        /// class unusable: every later access throws TypeInitializationException.
        /// </summary>
        static TopNavButtonImageMap()
        {
            // This must come first, because both button-type builders index into it. Before this
            // assignment the field is null, and indexing it would throw.
            _TopNavButtonImageByUriString = CreateTopNavButtonImageByUriString();
            _TopNavButtonCheckedImageByButtonType = CreateTopNavButtonCheckedImageByButtonType();
            _TopNavButtonUncheckedImageByButtonType = CreateTopNavButtonUncheckedImageByButtonType();
            // This must come last. The dictionary stores the field values current at this moment,
            // not a link to the fields. If it ran before the two lines above it would hold null
            // for both states, and every button lookup would end in the catch and return the
            // default.
            _TopNavButtonImageMapsByIsChecked = CreateTopNavButtonImageMapsByIsChecked();
        }
        /// <summary>
        /// Checked images keyed by button type. Each value is the same object as the matching "-on"
        /// entry of the URI map.
        /// </summary>
        private static IReadOnlyDictionary<TopNavButtonType, BitmapImage> _TopNavButtonCheckedImageByButtonType;

        /// <summary>
        /// The one place images are created: 24 entries, one on image and one off image for each of
        /// the twelve button types mapped below. Lookup uses the default string comparer, so a key
        /// matches only when it is exact and has the same case.
        /// </summary>
        private static IReadOnlyDictionary<string, BitmapImage> _TopNavButtonImageByUriString;
        /// <summary>
        /// Holds exactly two entries, true for the checked map and false for the unchecked map.
        /// Indexing it with any bool therefore succeeds, and only the inner button lookup can fail.
        /// </summary>
        private static IReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, BitmapImage>> _TopNavButtonImageMapsByIsChecked;
        /// <summary>
        /// Unchecked images keyed by button type, each the same object as the matching "-off" entry
        /// of the URI map.
        /// </summary>
        private static IReadOnlyDictionary<TopNavButtonType, BitmapImage> _TopNavButtonUncheckedImageByButtonType;
        /// <summary>
        /// Returns the home-off image, the same instance as the unchecked Home entry, so callers
        /// cannot tell a fallback from a real unchecked Home. This key must stay in the URI map.
        /// The unchecked map needs it during initialization, and both public fallbacks need it
        /// later. This method is itself called from inside a catch block, so nothing would catch it
        /// failing.
        /// </summary>
        private static BitmapImage GetDefaultImage()
        {
            return _TopNavButtonImageByUriString[
                        "pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-off-2X.png"];
        }
        /// <summary>
        /// Picks the state map first and then the button. For example, (Vase, true) gives the
        /// vase-on image and (Vase, false) gives vase-off. A button value missing from the inner
        /// map, such as an int cast to TopNavButtonType, throws KeyNotFoundException, and the catch
        /// turns that into the default image.
        /// </summary>
        public static BitmapImage GetImageByTopNavButtonAndCheckState(TopNavButtonType button, bool isChecked)
        {
            try
            {
                return _TopNavButtonImageMapsByIsChecked[isChecked][button];
            }
            catch
            {
                // The untyped catch handles every exception, not only a missing key. A null inner
                // map would land here too.
                return GetDefaultImage();
            }
        }
        /// <summary>
        /// Returns the cached image for an exact URI key, or the default image otherwise. Passing
        /// the home-on pack URI returns the very instance used for checked Home. The same URI with
        /// different letter case misses and gets the default.
        /// </summary>
        public static BitmapImage GetImageByUriString(string uriString)
        {
            // This check must come before ContainsKey, because a null key makes ContainsKey throw
            // ArgumentNullException. Empty or whitespace strings could never match a key, so they
            // also go straight to the default.
            if (string.IsNullOrWhiteSpace(uriString))
            {
                return GetDefaultImage();
            }

            if (_TopNavButtonImageByUriString.ContainsKey(uriString))
            {
                // Returns the shared instance, not a copy, so every caller asking for the same URI
                // gets the same object.
                return _TopNavButtonImageByUriString[uriString];
            }
            else
            {
                // An unknown but well-formed URI is not loaded on demand. Only the 24 prebuilt
                // images can ever be returned.
                return GetDefaultImage();
            }
        }
        /// <summary>
        /// Twelve entries, one per mapped button type, each taken from the URI map by its "-on"
        /// key. Procedure's key has no "2X" part, matching how it is spelled in the URI map. Every
        /// key used here must be present there exactly as written, or the indexer throws
        /// KeyNotFoundException during static initialization.
        /// </summary>
        private static ReadOnlyDictionary<TopNavButtonType, BitmapImage> CreateTopNavButtonCheckedImageByButtonType()
        {
            // The inner Dictionary is referenced nowhere else, so the read-only wrapper is the
            // only way in and the map cannot change after initialization.
            return new ReadOnlyDictionary<TopNavButtonType, BitmapImage>(
                    new Dictionary<TopNavButtonType, BitmapImage>
                    {
                        {TopNavButtonType.Home, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-on-2X.png"]},
                        {TopNavButtonType.View, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-on-2X.png"]},
                        {TopNavButtonType.Conditioner, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-on-2X.png"]},
                        {TopNavButtonType.Vase, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-on-2X.png"]},
                        {TopNavButtonType.Dilution, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-on-2X.png"]},
                        {TopNavButtonType.Sequence, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-on-2X.png"]},
                        {TopNavButtonType.Method, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-on-2X.png"]},
                        {TopNavButtonType.Settings, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-on-2X.png"]},
                        {TopNavButtonType.Reports, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-on-2X.png"]},
                        {TopNavButtonType.LeakCheck, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-on-2X.png"]},
                        {TopNavButtonType.Monitors, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-on-2X.png"]},
                        {TopNavButtonType.Procedure, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-on.png"]},
                    }
                );
        }
        /// <summary>
        /// Each key is repeated word for word as the Uri argument, so the lookup string and the
        /// image's source always name the same resource. The collection initializer calls Add, so a
        /// duplicated key would throw ArgumentException and fail static initialization. All 24
        /// BitmapImage objects are constructed when the class is first used, whether or not any
        /// caller ever asks for them.
        /// </summary>
        private static ReadOnlyDictionary<string, BitmapImage> CreateTopNavButtonImageByUriString()
        {
            return new ReadOnlyDictionary<string, BitmapImage>(
                    new Dictionary<string, BitmapImage>
                    {
                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-off-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-off-2X.png"))},


                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-on-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-on-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-off-2X.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-off-2X.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-on.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-on.png"))},

                        {"pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-off.png",
                                new BitmapImage(new Uri("pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-off.png"))},

                    }
                );
        }
        /// <summary>
        /// Must be called after both button-type maps are assigned. It stores the references those
        /// fields hold at call time, and a later reassignment of a field would not show up in it.
        /// </summary>
        private static ReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, BitmapImage>> CreateTopNavButtonImageMapsByIsChecked()
        {
            return new ReadOnlyDictionary<bool, IReadOnlyDictionary<TopNavButtonType, BitmapImage>>(
                    new Dictionary<bool, IReadOnlyDictionary<TopNavButtonType, BitmapImage>>
                    {
                        {true, _TopNavButtonCheckedImageByButtonType},
                        {false, _TopNavButtonUncheckedImageByButtonType},
                    }
                );
        }
        /// <summary>
        /// Mirrors the checked map using the "-off" keys. Its Home entry is the same instance
        /// GetDefaultImage returns.
        /// </summary>
        private static ReadOnlyDictionary<TopNavButtonType, BitmapImage> CreateTopNavButtonUncheckedImageByButtonType()
        {
            // Its key set should match the checked map's key set. A button type listed in only one
            // of the two maps would get the default image in the other state, with no error.
            return new ReadOnlyDictionary<TopNavButtonType, BitmapImage>(
                    new Dictionary<TopNavButtonType, BitmapImage>
                    {
                        {TopNavButtonType.Home, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/home-off-2X.png"]},
                        {TopNavButtonType.View, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/view-off-2X.png"]},
                        {TopNavButtonType.Conditioner, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/conditioner-off-2X.png"]},
                        {TopNavButtonType.Vase, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/vase-off-2X.png"]},
                        {TopNavButtonType.Dilution, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/dilution-off-2X.png"]},
                        {TopNavButtonType.Sequence, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/sequence-off-2X.png"]},
                        {TopNavButtonType.Method, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/method-off-2X.png"]},
                        {TopNavButtonType.Settings, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/settings-off-2X.png"]},
                        {TopNavButtonType.Reports, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/report-off-2X.png"]},
                        {TopNavButtonType.LeakCheck, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/leak-check-off-2X.png"]},
                        {TopNavButtonType.Monitors, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/monitors-off-2X.png"]},
                        {TopNavButtonType.Procedure, _TopNavButtonImageByUriString["pack://application:,,,/Belrador.Common.Modules;component/Navigation/TopNavBar/Resources/Images/procedure-off.png"]},
                    }
                );
        }
    }
}
