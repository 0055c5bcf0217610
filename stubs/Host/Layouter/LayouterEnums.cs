// Stand-in for the host framework: enums of the layouter (command support, hit-test regions).
namespace torneTec.Visualization.Layouter
{
    /// <summary>The answer of an instrument whether it handles a command string.</summary>
    public enum CommandIDSupportedType
    {
        CommandIDNotHandled = 0,
        CommandIDIsSupported = 1,
        CommandIDSupportProhibition = 2,
    }

    /// <summary>The result of a hit test on an instrument.</summary>
    public enum InstrRegionType
    {
        TestUnknown = 0,
        None,
        Void,
        Background,
        Titlebar,
        InstrRegionCaption,
        InstrRegionHeader,
        InstrRegionClient,
        Content,
        Area,
        Label,
        VariableLabel,
        Widget,
        Splitter,
        SplitterY,
    }
}
