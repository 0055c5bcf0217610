/*
 * Exposes the cell at a fixed row and column of a MultiVarArray as an expandable property-grid
 * value. The cell is looked up on every read, so the property follows whatever cell now sits at
 * those indices. The constructor subscribes to the array's FocusedCellTypeChanged event, and
 * Dispose must be called to detach that handler again.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {

  using System;
  using PropertyGrid;
  using System.ComponentModel;
  using System.Drawing.Design;

  public
  class MultiSelectableCellHolder: INotifyObjectChanged, IDisposable {
    public
    MultiSelectableCellHolder(int rowIndex, int colIndex, MultiVarArray mva) {
      this.rowIndex = rowIndex;
      this.colIndex = colIndex;
      this.mva = mva;
      this.mva.FocusedCellTypeChanged += FocusedCell_TypeChanged;
    }

    public
    event ObjectChangedEventHandler
    ObjectChanged;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public
    GridCell
    Cell {
      get {
        // The indices are not range-checked here, so they must still be valid in the array when
        // this property is read.
        return mva.Rows[rowIndex].Cells[colIndex];
      }
    }

    public
    void
    Dispose() {
      mva.FocusedCellTypeChanged -= FocusedCell_TypeChanged;
    }

    void
    FocusedCell_TypeChanged(object sender, EventArgs e) {
      // BeginInvoke posts the call to the array's UI thread and returns at once, so ObjectChanged
      // is raised later, after the current event handling finishes. It fires for a type change of
      // the focused cell, whichever cell that is.
      mva.BeginInvoke(new System.Windows.Forms.MethodInvoker(OnObjectChanged));
    }

    void
    OnObjectChanged() {
      if (ObjectChanged != null) {
        ObjectChanged(this, EventArgs.Empty);
      }
    }

    private readonly int colIndex;
    private readonly MultiVarArray mva;
    private readonly int rowIndex;
  }
}
