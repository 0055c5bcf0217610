// Stand-in for the host framework: the collection of an instrument's operating elements.
using System;
using System.Collections.ObjectModel;

namespace torneTec.Visualization.Layouter
{
    [Serializable]
    public class OpEltCollection : Collection<object>
    {
    }
}
