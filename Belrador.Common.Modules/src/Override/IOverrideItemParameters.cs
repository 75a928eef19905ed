using System.Collections.Generic;
using Belrador.Ftdi;

namespace Belrador.Common.Modules.Override
{
    /// <summary>
    /// One override entry: a board (a parent holds its ports as Children) and where it is shown.
    /// </summary>
    public interface IOverrideItemParameters
    {
        byte BoardNumber { get; }

        List<IOverrideItemParameters> Children { get; }

        string DeviceName { get; }

        string DisplayName { get; }

        byte Index { get; }

        bool IsParent { get; }

        LayoutLocation LayoutLocation { get; }

        FtdiChannel Port { get; }
    }
}
