using System;
using System.Runtime.Serialization;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  /// <summary>
  /// Base class for cells that can deal with a value
  /// </summary>
  [Serializable]
  public abstract class ValueCell : VariableCellBase
  {
    /// <exclude />
    protected ValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol) : base(owner, owningRow, owningCol)
    {
      // The deserialization constructor skips this; OnDeserialization subscribes instead, so each
      // path subscribes once.
      InitValueCell();
    }


    /// <exclude />
    protected ValueCell(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }


    /// <exclude />
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("ValueCellVersion", 1);
    }


    /// <summary>
    /// Returns true if this cell can be configured.
    /// </summary>
    public override bool IsConfigurable()
    {
      return true;
    }

    /// <exclude />
    public override void OnDeserialization(object sender)
    {
      base.OnDeserialization(sender);
      InitValueCell();
    }


    /// <exclude />
    protected override void Dispose(bool disposing)
    {
      // Removes the subscription from InitValueCell so the variable manager does not keep calling
      // a disposed cell.
      VariableManager.ValueChanged -= ValueChanged;
      base.Dispose(disposing);
    }

    private void InitValueCell()
    {
      VariableManager.ValueChanged += ValueChanged;
    }
  }
}
