using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Instrument
{
    /// <summary>
    /// Carries the selected rows as whole-row drag data and deletes them from the source after a
    /// move drop.
    /// </summary>
    public class DragDataMergerVariableArray : DragDataMerger, IContainerDragSource
    {
        private List<Row> dragRows;
        private readonly DragDropManager dragDropManager;

        public DragDataMergerVariableArray(DragDropManager dragDropManager)
        {
            this.dragDropManager = dragDropManager;
        }

        public override string Format => DragDropManager.VariableRowFormat;

        public override void MergeIntoDataObject(DataObject target)
        {
            var clipboardTarget = target as IClipboardDataContainer;

            // collect data for drag
            var rows = dragDropManager.VariableArrayInstrument.SelectedRows.ToList();
            // With no selected rows nothing is set or registered, so dragRows stays null and a
            // later move deletes nothing.
            if (rows != null && rows.Count > 0)
            {
                dragRows = rows;
                // The row list itself is stored as the payload, not a copy of the rows.
                clipboardTarget?.SetData(DragDropManager.VariableRowFormat, dragRows);
                clipboardTarget?.RegisterDragSource(Format, this);
            }
        }

        public void NotifyDropEffect(DragDropEffects effect)
        {
            // Only a move deletes the source rows; copy and none keep them. Rows that the drop has
            // already removed (a move inside the same instrument) are not deleted again.
            if ((effect == DragDropEffects.Move) && (dragRows != null))
            {
                foreach (var row in dragRows.Where(row => row.Index >= 0))
                {
                    row.Delete();
                }
            }
        }
    }
}
