// Stand-in for the host framework: the undo stack a configuration dialog records into (only named
// by the project).
namespace torneTec.Common.UndoService
{
    public interface IUndoStack
    {
    }
}
