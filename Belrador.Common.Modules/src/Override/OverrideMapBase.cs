using Belrador.Common.Modules.Map.Base;

namespace Belrador.Common.Modules.Override
{
    /// <summary>
    /// The override entries an instrument has, keyed by name, and the layout of the override
    /// screen. A loaded override file is scrubbed against these entries.
    /// </summary>
    public abstract class OverrideMapBase : GenericMapBase<string, OverrideItem>
    {
        public OverrideMapBase(OverrideLayout overrideLayout)
        {
            OverrideLayout = overrideLayout;
        }

        public OverrideLayout OverrideLayout { get; }

        /// <summary>
        /// Maps an entry under its device name and board number.
        /// </summary>
        protected void AddMapItem(IOverrideItemParameters parameters)
        {
            AddMapItem($"{parameters.DeviceName}{parameters.BoardNumber}", new OverrideItem(parameters));
        }
    }
}
