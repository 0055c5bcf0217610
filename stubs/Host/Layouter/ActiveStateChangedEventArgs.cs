// Stand-in for the host framework: the event data of an instrument's active-state change.
using System;

namespace torneTec.Visualization.Layouter
{
    public class ActiveStateChangedEventArgs : EventArgs
    {
        public ActiveStateChangedEventArgs(bool isActive)
        {
            this.IsActive = isActive;
        }

        public bool IsActive { get; }
    }
}
