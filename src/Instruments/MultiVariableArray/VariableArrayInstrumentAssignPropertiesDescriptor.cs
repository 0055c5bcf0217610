using torneTec.Visualization;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

/// <summary>Provides special property assignment handling for the instrument
/// <see cref="VariableArrayInstrument"/>.</summary>
/// <remarks>This supports the pasting of a value into the VariableArrayInstrument.</remarks>
public class VariableArrayInstrumentAssignPropertiesDescriptor : ConnectableInstrumentAssignPropertiesDescriptor
{
    /// <summary>Assigns all the values from the source instrument to the target instrument.</summary>
    /// <param name="assignPropertyInfo">The object containing all data needed for the assignment.</param>
    public override void AssignProperty(AssignPropertyInfo assignPropertyInfo)
    {
        // The base assignment runs first so the column widths below are applied after the
        // connectable properties have been copied.
        base.AssignProperty(assignPropertyInfo);

        VariableArrayInstrument sourceInstrument = assignPropertyInfo.SourceObject as VariableArrayInstrument;
        VariableArrayInstrument targetInstrument = assignPropertyInfo.TargetObject as VariableArrayInstrument;

        // Anything other than two variable array instruments keeps only the base assignment.
        if (sourceInstrument is null || targetInstrument is null)
        {
            return;
        }

        // Only columns present in both grids are copied, so a source with more or fewer columns
        // than the target never indexes past either collection.
        for (int i = 0; i < sourceInstrument.VariableRowArray.Columns.Count && i < targetInstrument.VariableRowArray.Columns.Count; i++)
        {
            targetInstrument.VariableRowArray.Columns[i].Width = sourceInstrument.VariableRowArray.Columns[i].Width;
        }
    }
}
