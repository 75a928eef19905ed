/*
 * The commands a sequence table binds to fall into three groups. One group is the status commands,
 * each named after a SequenceStatus value. Another is the clipboard and row commands: append,
 * insert, delete, new and fill. The last is the pair that starts and ends an edit.
 */
using Belrador.MVVM.Commands;

namespace Belrador.Common.Modules.Sequence.ViewModels
{
    /// <summary>
    /// The editing and status commands of a sequence table.
    /// </summary>
    public interface ISequenceViewModelCommands
    {
        BelradorCommand AdvanceBlankCommand { get; }
        BelradorCommand AdvanceCanceledCommand { get; }
        BelradorCommand AdvanceQueCommand { get; }
        BelradorCommand AdvanceRepeatCommand { get; }
        BelradorCommand AdvanceSkippedCommand { get; }
        BelradorCommand AppendCommand { get; }
        BelradorCommand CopyCommand { get; }
        BelradorCommand CutCommand { get; }
        BelradorCommand DeleteCommand { get; }
        BelradorCommand FillAndIncrementCommand { get; }
        BelradorCommand InsertCommand { get; }
        BelradorCommand NewCommand { get; }
        BelradorCommand PasteCommand { get; }
        BelradorCommand StartEditCommand { get; }
        BelradorCommand EndEditCommand { get; }
    }
}
