namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViBarCell"/>. It declares no members; the shared members are in <see cref="ILinearScaleCellInternal"/>.
    /// </summary>
    public interface IBarCellInternal
    {
    }
}
