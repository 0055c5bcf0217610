/*
 * Describes a column with a settable left edge and width, change notification through
 * INotifyPropertyChanged, deletion, and several width-fitting operations.
 */
using System.ComponentModel;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public interface IColumn : INotifyPropertyChanged
    {
        int Left { get; set; }
        int Width { get; set; }

        void Delete();
        void MaximizeColumnWidth();
        void NotifyColumnCollectionLeftChanged();
        void OptimizeColumnWidth();
        void OptimizeColumnWidthLeft();
    }
}
