/*
 * Reads the current value cell type and changes it, optionally also optimizing the column.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IValueCellTypeAccess
    {
        ValueCellTypes CellType { get; }

        void ChangeCellType(ValueCellTypes type, bool optimizeColumn);
    }
}
