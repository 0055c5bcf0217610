/*
 * Wraps whichever cell object is currently focused so that a property grid can show it as one
 * expandable complex property. Code in the same assembly pushes the cell in through
 * FocusedCellInternal, which stores it and raises ObjectChanged. The IConfigurable members forward
 * to the cell when it implements that interface and otherwise report an empty name or false.
 * Configure hands this holder, not the cell, to the owning MultiVarArray.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {

  using System;
  using PropertyGrid;
  using System.ComponentModel;
  using System.Drawing.Design;

  /// <summary>
  /// This class wraps a gridcell and can be returned as PropertyGridType. Therefore the wrapped
  /// gridcell appears as complex type in the PropertyGrid.
  /// </summary>
  public class CellHolder: INotifyObjectChanged, IConfigurable {

    /// <summary>
    /// The array is kept only for Configure; the focused cell stays null until FocusedCellInternal
    /// is first set.
    /// </summary>
    public
    CellHolder(MultiVarArray mVA) {
      m_MVA = mVA;
    }

    public
    event ObjectChangedEventHandler
    ObjectChanged;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public
    object
    FocusedCell {
      get {
        return m_FocusedCell;
      }
    }

    internal
    object
    FocusedCellInternal {
      // ObjectChanged is raised on every assignment, even when the same cell or null is assigned
      // again.
      set {
        m_FocusedCell = value;
        OnObjectChanged();
      }
    }

    public
    void
    Configure() {
      m_MVA.ConfigureObject(this,
        torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.
          VARIABLEARRAY_DISPLAYNAME_VALUECELL);
    }

    public
    string
    GetDisplayName() {
      string displayName = string.Empty;
      IConfigurable configurable = m_FocusedCell as IConfigurable;
      if (configurable != null) {
        displayName = configurable.GetDisplayName();
      }

      return displayName;
    }

    public
    bool
    IsConfigurable() {
      bool isConfigurable = false;
      IConfigurable configurable = m_FocusedCell as IConfigurable;
      if (configurable != null) {
        isConfigurable = configurable.IsConfigurable();
      }

      return isConfigurable;
    }

    public
    override
    string
    ToString() {
      // With no focused cell the base implementation is used, which returns the type name of this
      // holder.
      if (FocusedCell != null) {
        return FocusedCell.ToString();
      }
      else {
        return base.ToString();
      }
    }

    internal
    void
    OnObjectChanged() {
      if (ObjectChanged != null) {
        ObjectChanged(this, EventArgs.Empty);
      }
    }

    private readonly MultiVarArray m_MVA;
    private object m_FocusedCell;
  }
}
