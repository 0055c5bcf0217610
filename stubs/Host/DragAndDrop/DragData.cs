// Stand-in for the host framework: the drag data object and the variable drag data the host's
// variable browser and instruments produce.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.DragAndDrop
{
    /// <summary>A data object that drag sources fill and that tells them the drop effect.</summary>
    public class ClipboardDataContainer : DataObject, IClipboardDataContainer
    {
        private readonly List<IContainerDragSource> sources = new List<IContainerDragSource>();

        public void RegisterDragSource(string format, IContainerDragSource source)
        {
            if (source != null && !this.sources.Contains(source))
            {
                this.sources.Add(source);
            }
        }

        void IClipboardDataContainer.SetData(string format, object data) => this.SetData(format, false, data);

        /// <summary>Called by the drag origin after the drop: tells each registered source the effect.</summary>
        public void NotifyDropEffect(DragDropEffects effect)
        {
            foreach (var source in this.sources.ToList())
            {
                source.NotifyDropEffect(effect);
            }
        }

        /// <summary>Builds the drag data of providers: one merger per provider and supported format.</summary>
        public static ClipboardDataContainer FromProvider(params IDragDataProvider[] providers)
        {
            var container = new ClipboardDataContainer();
            foreach (IDragDataProvider provider in providers ?? new IDragDataProvider[0])
            {
                foreach (string format in provider?.GetSupportedDragFormats() ?? new string[0])
                {
                    var merger = provider.CreateDragDataMerger(format);
                    if (merger != null)
                    {
                        provider.InsertDragData(merger);
                        (merger as DragDataMerger)?.MergeIntoDataObject(container);
                    }
                }
            }

            return container;
        }
    }

    /// <summary>Merges variable infos (each variable once) into the variable format.</summary>
    public class DragDataMergerVariables : DragDataMerger
    {
        private readonly List<IVaVariableInfo> variables = new List<IVaVariableInfo>();

        public DragDataMergerVariables(IVaVariableAccessManager accessManager)
        {
            this.AccessManager = accessManager ?? VariableAccessManager.Default;
        }

        public IVaVariableAccessManager AccessManager { get; }

        public override string Format => VariableAccessManager.VariableFormat;

        public IEnumerable<IVaVariableInfo> Variables => this.variables;

        /// <summary>Appends an <see cref="IVaVariableInfo"/>, a list of them, or a path.</summary>
        public override void Append(object data)
        {
            switch (data)
            {
                case IVaVariableInfo info:
                    this.AddUnique(info);
                    break;
                case IVaVariableInfos infos:
                    foreach (IVaVariableInfo i in infos)
                    {
                        this.AddUnique(i);
                    }

                    break;
                case string path:
                    this.AddUnique(this.AccessManager.GetVariableInfo(path));
                    break;
            }
        }

        public override void MergeIntoDataObject(DataObject target)
        {
            if (target != null && this.variables.Count > 0)
            {
                target.SetData(this.Format, false, new VaVariableInfos(this.variables));
            }
        }

        private void AddUnique(IVaVariableInfo info)
        {
            if (info != null && !this.variables.Any(v => v.Path == info.Path))
            {
                this.variables.Add(info);
            }
        }
    }

    /// <summary>Drag data as the host's variable browser gives it for platform variables.</summary>
    public static class VariableDragData
    {
        public static ClipboardDataContainer Create(params IVaVariableInfo[] variables)
        {
            var merger = new DragDataMergerVariables(VariableAccessManager.Default);
            foreach (var variable in variables ?? new IVaVariableInfo[0])
            {
                merger.Append(variable);
            }

            var container = new ClipboardDataContainer();
            merger.MergeIntoDataObject(container);
            return container;
        }

        /// <summary>Drag data for the platform variables of the given paths.</summary>
        public static ClipboardDataContainer Create(VariablePlatform platform, params string[] paths)
        {
            return Create(paths.Select(p => (IVaVariableInfo)(platform ?? VariablePlatform.Default).GetVariable(p)).Where(v => v != null).ToArray());
        }
    }
}
