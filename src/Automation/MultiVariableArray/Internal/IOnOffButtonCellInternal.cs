namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViOnOffButtonCell"/>. It declares no members; the shared members are in <see cref="ITwoStateButtonInternal"/>.
    /// </summary>
    public interface IOnOffButtonCellInternal
    {
    }
}
