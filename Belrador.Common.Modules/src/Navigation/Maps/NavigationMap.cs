/*
 * Keeps one map per view type that links each target view to the ids of the navigation buttons
 * that lead to it. The static constructor runs once for each closed TView, and the private
 * constructor blocks other instances, so Instance is the only map for that view type.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Navigation.Button.Base;
using System;
using System.Collections.Generic;

namespace Belrador.Common.Modules.Navigation.Maps
{
    public sealed class NavigationMap<TView> : GenericMapBase<TView, List<Guid>>
    {
        static NavigationMap()
        {
            Instance = new NavigationMap<TView>();
        }
        private NavigationMap()
        { }
        public static NavigationMap<TView> Instance { get; }

        /// <summary>
        /// Appends to the existing list or starts a new one, and ignores repeats. For example,
        /// buttons A and B both targeting view X give X → [A, B]. Adding A again leaves the list
        /// unchanged.
        /// </summary>
        internal void AddNavigationItem(INavButtonParameters<TView> parameters)
        {
            if (ContainsKey(parameters.NavigatesTo))
            {
                var navButtonIds = this[parameters.NavigatesTo];

                if (navButtonIds.Contains(parameters.UniqueId))
                {
                    return;
                }

                navButtonIds.Add(parameters.UniqueId);
                return;
            }

            AddMapItem(
                    parameters.NavigatesTo,
                    new List<Guid> { parameters.UniqueId });
        }
    }
}
