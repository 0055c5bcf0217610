// Stand-in for the host framework: the concrete variable managers and their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

namespace torneTec.Common.VariableAccessLib
{
    /// <summary>A variable manager with one main variable.</summary>
    [Serializable]
    public class VariableManager : VariableManagerBase
    {
        public VariableManager()
        {
        }

        protected VariableManager(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>A variable manager whose writes also go to additional write variables.</summary>
    [Serializable]
    public class VariableManagerAdditionalWrite : VariableManager, ISupportsAdditionalWriteConnectionsInternal, ISupportsAdditionalWriteVariablesInternal
    {
        public VariableManagerAdditionalWrite()
        {
            this.AdditionalWriteConnections = new AdditionalWriteConnections(this);
        }

        protected VariableManagerAdditionalWrite(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.AdditionalWriteConnections = new AdditionalWriteConnections(this);
            var paths = (string[])info.GetValue("AdditionalWritePaths", typeof(string[]));
            this.AdditionalWriteConnections.PendingPaths.AddRange(paths ?? new string[0]);
        }

        public AdditionalWriteConnections AdditionalWriteConnections { get; }

        IViAdditionalWriteConnections ISupportsAdditionalWriteConnectionsInternal.AdditionalWriteConnections => this.AdditionalWriteConnections;

        IViAdditionalWriteVariables ISupportsAdditionalWriteVariablesInternal.AdditionalWriteVariables => this.AdditionalWriteConnections;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("AdditionalWritePaths", this.AdditionalWriteConnections.Cast<VariableAdapter>().Select(a => a.Path).Where(p => p != null).ToArray());
        }

        public override void LoadConnections()
        {
            base.LoadConnections();
            var manager = this.ConnectionObject?.VarAccessManager;
            if (manager != null && this.AdditionalWriteConnections.PendingPaths.Count > 0)
            {
                var accessors = this.AdditionalWriteConnections.PendingPaths
                    .Select(p => manager.GetVariableInfo(p)).Where(i => i != null)
                    .Select(i => manager.GetVariableAccessor(i, VaVariableAccessType.WriteValue)).ToList();
                this.AdditionalWriteConnections.PendingPaths.Clear();
                this.AdditionalWriteConnections.Add(accessors);
            }
        }

        protected override void WriteSourceValue(object source)
        {
            base.WriteSourceValue(source);
            foreach (VariableAdapter adapter in this.AdditionalWriteConnections)
            {
                if (adapter.IsConnected && !adapter.VariableAccessor.VariableInfo.Readonly)
                {
                    adapter.Write(source);
                }
            }
        }
    }

    /// <summary>The additional write variables of a manager (enumerates <see cref="VariableAdapter"/>s).</summary>
    public class AdditionalWriteConnections : IEnumerable, IViAdditionalWriteConnections, IViAdditionalWriteVariables
    {
        private readonly List<VariableAdapter> adapters = new List<VariableAdapter>();

        public AdditionalWriteConnections(VariableManagerBase variableManager)
        {
            this.VariableManager = variableManager;
        }

        public VariableManagerBase VariableManager { get; }

        public int Count => this.adapters.Count;

        internal List<string> PendingPaths { get; } = new List<string>();

        public event EventHandler Changed;

        /// <summary>Adds one adapter per accessor whose variable the manager supports.</summary>
        public void Add(List<IVaVariableAccessor> accessors)
        {
            bool added = false;
            foreach (var accessor in accessors ?? new List<IVaVariableAccessor>())
            {
                if (accessor == null || this.adapters.Any(a => a.Path == accessor.VariableInfo.Path))
                {
                    continue;
                }

                var adapter = new VariableAdapter();
                adapter.Connect(accessor);
                if (this.VariableManager.IsAdditionalWriteVariableSupported(adapter))
                {
                    this.adapters.Add(adapter);
                    added = true;
                }
                else
                {
                    adapter.Disconnect();
                }
            }

            if (added)
            {
                this.Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Clear()
        {
            foreach (var adapter in this.adapters)
            {
                adapter.Disconnect();
            }

            bool had = this.adapters.Count > 0;
            this.adapters.Clear();
            if (had)
            {
                this.Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerator GetEnumerator() => this.adapters.ToList().GetEnumerator();
    }

    public class VariableManagerCollection : IEnumerable<VariableManagerBase>
    {
        private readonly List<VariableManagerBase> managers = new List<VariableManagerBase>();

        public int Count => this.managers.Count;

        public VariableManagerBase this[int index] => this.managers[index];

        public void Add(VariableManagerBase manager)
        {
            if (manager != null)
            {
                this.managers.Add(manager);
            }
        }

        public IEnumerator<VariableManagerBase> GetEnumerator() => this.managers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.managers.GetEnumerator();
    }
}
