// Stand-in for the host framework: automation interface of an instrument header that can show variable info.
namespace torneTec.Visualization.Automation
{
    public interface IViHeaderWithVarInfo
    {
        string CustomHeaderText { get; set; }

        bool DisplayVariableInfo { get; set; }

        bool UseCustomHeaderSettings { get; set; }

        bool Visible { get; set; }
    }
}
