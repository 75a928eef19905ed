/*
 * Read-only view of a file-select process: where it browses, what type it takes, and what was
 * chosen.
 */
using Belrador.MVVM.Commands;

namespace Belrador.Common.Modules.Process
{
    public interface IFileSelectProcess
    {
        string DefaultFolderPath { get; }

        string Extension { get; }

        string FileName { get; }

        BelradorCommand FileSelectCommand { get; }

        string SelectedFile { get; }

        string SelectedFileExt { get; }
    }
}
