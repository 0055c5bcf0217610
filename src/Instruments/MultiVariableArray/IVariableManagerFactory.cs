using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Creates the variable manager of each new variable row. The factory is stored and serialized
    /// with the row array, the row collection and every row, so rows added after loading get their
    /// manager the same way.
    /// </summary>
    public interface IVariableManagerFactory
    {
        /// <summary>
        /// Creates a new, initialized variable manager for one row. Variable rows cast the result
        /// to <see cref="VariableManagerVarArray"/>.
        /// </summary>
        /// <returns>The new variable manager.</returns>
        VariableManagerBase CreateVariableManager();
    }
}
