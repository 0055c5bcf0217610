/*
 * Gives the variable array instrument its icon by handing the VariableArrayInstrument_16 resource
 * to the InstrumentIcon base constructor.
 */
using System.Resources;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

public sealed class VariableArrayIcon : InstrumentIcon
{
    public VariableArrayIcon() : base(Resources.VariableArrayInstrument_16)
    {
    }
}
