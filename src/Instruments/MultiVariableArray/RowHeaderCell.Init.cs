using System;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>
/// Initialization of the row header cell: the icon of the row's variable, kept up to date while
/// the variable changes.
/// </summary>
public partial class RowHeaderCell
{
    /// <summary>
    /// The manager whose VariableChanged event the cell is subscribed to. Kept so that a second
    /// initialization (ReInit, OnDeserialization) never subscribes twice.
    /// </summary>
    [NonSerialized]
    private VariableManagerVarArray subscribedManager;

    /// <summary>
    /// Loads the icon of the row's variable and follows variable changes. Rows without a variable
    /// manager (not yet set while the row's base constructor runs) are left as they are; the
    /// variable row calls ReInit once its manager exists.
    /// </summary>
    private void InitRowHeaderCell()
    {
        UnsubscribeVariableChanged();

        if ( this.row is VariableRow variableRow && variableRow.VariableManager != null )
        {
            this.subscribedManager = variableRow.VariableManager;
            this.subscribedManager.VariableChanged += RowHeaderCell_VariableChanged;
        }

        InitIcon();
    }

    private void UnsubscribeVariableChanged()
    {
        if ( this.subscribedManager != null )
        {
            this.subscribedManager.VariableChanged -= RowHeaderCell_VariableChanged;
            this.subscribedManager = null;
        }
    }
}
