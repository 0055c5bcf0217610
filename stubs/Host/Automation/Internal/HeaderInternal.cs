// Stand-in for the host framework: internal automation interfaces of instrument headers.
namespace torneTec.Visualization.Automation.Internal
{
    public interface IHeaderBaseInternal
    {
        string CustomHeaderText { get; set; }

        bool UseCustomHeaderSettings { get; set; }

        bool Visible { get; set; }
    }

    public interface IHeaderWithVarInfoInternal : IHeaderBaseInternal
    {
        bool DisplayVariableInfo { get; set; }
    }

    public interface ISupportsHeaderInternal
    {
        object Header { get; }
    }
}
