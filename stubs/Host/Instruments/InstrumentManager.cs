// Stand-in for the host framework: helpers of the host's instrument manager.
using System;

namespace torneTec.Visualization.Instruments
{
    public static class InstrumentManager
    {
        /// <summary>The signed low word of a message parameter (an x coordinate).</summary>
        public static short ReadLowWord(IntPtr value)
        {
            return unchecked((short)(value.ToInt64() & 0xFFFF));
        }

        /// <summary>The signed high word of a message parameter (a y coordinate).</summary>
        public static short ReadHighWord(IntPtr value)
        {
            return unchecked((short)((value.ToInt64() >> 16) & 0xFFFF));
        }
    }
}
