// Stand-in for the host framework: internal automation interfaces of connected elements and their
// variable access (rows and variable managers implement them).
using System.Drawing;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Automation.Internal
{
    public interface IConnectableElement
    {
        Bitmap Icon { get; }

        string Path { get; }
    }

    public interface IConnectionAssignmentInternal
    {
    }

    public interface ICustomValueConversionInternal
    {
    }

    public interface ISupportsAdditionalWriteConnectionsInternal
    {
        IViAdditionalWriteConnections AdditionalWriteConnections { get; }
    }

    public interface ISupportsAdditionalWriteVariablesInternal
    {
        IViAdditionalWriteVariables AdditionalWriteVariables { get; }
    }

    public interface ISupportsConnectionAssignment
    {
        IConnectionAssignmentInternal ConnectionAssignment { get; }
    }

    public interface ISupportsConnectionInternal
    {
        object Connection { get; set; }
    }

    public interface ISupportsDisplaySettingsAndFormatsInternal
    {
        IViDisplaySettingsAndFormats DisplaySettings { get; }
    }

    public interface ISupportsMainVariableInternal
    {
        ICustomValueConversionInternal CustomValueConversion { get; }

        bool IsMainVariableValid { get; }

        object MainVariable { get; set; }
    }

    public interface ISupportsValueAdjustmentAndIncrementsInternal
    {
        IViValueAdjustmentAndIncrements ValueAdjustment { get; }
    }

    public interface ISupportsValueAsObjectInternal
    {
        object Value { get; set; }
    }

    public interface ISupportsWriteModeInternal
    {
        WriteMode WriteMode { get; set; }
    }
}
