namespace torneTec.Visualization.Automation.Internal
{
    /// <summary>
    /// Internal twin of <see cref="IViBitfieldCell"/>. It declares no members.
    /// </summary>
    public interface IBitfieldCellInternal
    {
    }
}
