namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViValueCell"/>. It declares no members.
    /// </summary>
    public interface IValueCellInternal
    {
    }
}
