namespace torneTec.Visualization.Automation.Internal
{
    using System.Collections;

    /// <summary>
    /// Internal twin of <see cref="IViLedStates"/>, called on the UI thread.
    /// </summary>
    public interface ILedStatesInternal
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
