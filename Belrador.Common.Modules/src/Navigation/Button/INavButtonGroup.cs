using System.Collections.Generic;

namespace Belrador.Common.Modules.Navigation.Button
{
    /// <summary>
    /// A button that deselects itself when another button of its group is selected.
    /// </summary>
    public interface INavButtonGroup
    {
        void SetButtonGroup(IEnumerable<INavButton> buttonGroup);
    }
}
