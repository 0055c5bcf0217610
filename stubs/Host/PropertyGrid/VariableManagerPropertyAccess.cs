// Stand-in for the host framework: the property grid's view of a variable manager.
using System.ComponentModel;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>Shows a variable manager in the property grid as one expandable entry.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VariableManagerPropertyAccess
    {
        public VariableManagerPropertyAccess(VariableManagerBase variableManager)
        {
            VariableManager = variableManager;
        }

        [Browsable(false)]
        public VariableManagerBase VariableManager { get; }

        public override string ToString() => VariableManager?.DisplayName ?? string.Empty;
    }
}
