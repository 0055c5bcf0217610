// Stand-in for the host framework: the state an instrument element is shown in.
namespace torneTec.Visualization.Common
{
    public enum VisualizationState
    {
        None = 0,
        Normal,
        Disabled,
        Invalid,
        ReadOnly,
        Running,
        UnAvailable,
    }

    public delegate void BooleanPropertyChangedEventHandler(bool newValue);
}
