namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViRangeCheckCell"/>. It declares no members.
    /// </summary>
    public interface IRangeCheckCellInternal
    {
    }
}
