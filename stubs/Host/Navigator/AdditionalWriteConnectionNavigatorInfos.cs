// Stand-in for the host framework: the navigator entries of a variable manager's additional
// write connections.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Instruments.VarArray.Navigator
{
    /// <summary>One entry per additional write variable; the list reads the connections live.</summary>
    public class AdditionalWriteConnectionNavigatorInfos : INavigatorInfos
    {
        private readonly IEnumerable connections;
        private readonly Dictionary<VariableAdapter, AdditionalWriteConnectionNavigatorInfo> infos = new Dictionary<VariableAdapter, AdditionalWriteConnectionNavigatorInfo>();

        public AdditionalWriteConnectionNavigatorInfos(IEnumerable additionalWriteConnections)
        {
            connections = additionalWriteConnections;
            if (additionalWriteConnections is AdditionalWriteConnections list)
            {
                // The view shows the list again when a connection is added or removed.
                list.Changed += (s, e) => NavigatorInfosCallback?.OnCollectionChanged();
            }
        }

        public bool Expanded { get; set; }

        public int Count => Adapters.Count;

        public INavigatorInfo this[int index] => InfoOf(Adapters[index]);

        public INavigatorInfosCallback NavigatorInfosCallback { get; private set; }

        private List<VariableAdapter> Adapters => connections?.OfType<VariableAdapter>().ToList() ?? new List<VariableAdapter>();

        public void SetNotificationSink(INavigatorInfosCallback sink)
        {
            NavigatorInfosCallback = sink;
        }

        public IEnumerator<INavigatorInfo> GetEnumerator() => Adapters.Select(InfoOf).Cast<INavigatorInfo>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private AdditionalWriteConnectionNavigatorInfo InfoOf(VariableAdapter adapter)
        {
            if (!infos.TryGetValue(adapter, out var info))
            {
                info = new AdditionalWriteConnectionNavigatorInfo(adapter);
                infos[adapter] = info;
            }
            return info;
        }
    }

    /// <summary>The entry of one additional write variable: its name, in alert while unresolved.</summary>
    public class AdditionalWriteConnectionNavigatorInfo : NavigatorInfoBase
    {
        public AdditionalWriteConnectionNavigatorInfo(VariableAdapter adapter)
        {
            Adapter = adapter;
            ElementsInternal.Add(new NavigatorItemTextElement(adapter.DisplayName, adapter.UniqueName));
        }

        public VariableAdapter Adapter { get; }

        public override bool IsAlert => !Adapter.IsConnected;
    }
}
