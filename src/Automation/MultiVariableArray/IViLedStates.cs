namespace torneTec.Visualization.Automation
{
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Automation interface of the LED states of a multi-state LED cell.
    /// </summary>
    [ComVisible(true)]
    public interface IViLedStates
    {
        #region Properties

        /// <summary>
        /// Gets the number of states.
        /// </summary>
        int Count { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Adds a new state.
        /// </summary>
        IViLedState Add();

        /// <summary>
        /// Removes all states.
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns an enumerator over the states.
        /// </summary>
        IEnumerator GetEnumerator();

        /// <summary>
        /// Returns the state at the given index.
        /// </summary>
        IViLedState Item(int index);

        #endregion Methods
    }
}
