// Stand-in for the host framework: the connection object of a connectable instrument. It connects
// the instrument's variable managers to platform variables and handles variable drag & drop.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Layouter;

namespace torneTec.Common.VariableAccessLib
{
    [Serializable]
    public abstract class ConnectionObject : ISerializable
    {
        private static readonly VariableDisplayFormat DefaultDisplayFormat = new VariableDisplayFormat("G6");
        [NonSerialized]
        private int lastKeyState;
        [NonSerialized]
        private bool rightButtonDrag;

        protected ConnectionObject(ConnectableInstrument owner)
        {
            this.Owner = owner;
        }

        protected ConnectionObject(SerializationInfo info, StreamingContext context)
        {
            this.Owner = (ConnectableInstrument)info.GetValue("Owner", typeof(ConnectableInstrument));
        }

        public ConnectableInstrument Owner { get; }

        /// <summary>The host's access manager if it serves one, else the default platform's.</summary>
        public IVaVariableAccessManager VarAccessManager => this.Owner?.GetClientComponent<IVaVariableAccessManager>() ?? VariableAccessManager.Default;

        /// <summary>Services for variable managers: this connection object and the access manager.</summary>
        public IServiceProvider ClientComponentAccessProvider => new ServiceProvider(this);

        /// <summary>The InstrumentAttributes attribute of the owner's type.</summary>
        public object OwningInstrumentsAttributes => this.Owner?.GetType().GetCustomAttributes(true).FirstOrDefault(a => a.GetType().Name == "InstrumentAttributesAttribute");

        public VariableDisplayFormat GlobalDisplayFormat => DefaultDisplayFormat;

        /// <summary>While set, connecting is allowed even where the owner would refuse it (import).</summary>
        public bool IgnoreConnectingAllowed { get; set; }

        // ---- support checks ----

        /// <summary>A variable is supported when its kind is listed in the owner's VariableCharacteristic attribute.</summary>
        public bool VariableIsSupported(IVaVariableInfo info)
        {
            if (info == null || info.VariableCharacteristics == VaVariableCharacteristicsConstants.vcInvalid)
            {
                return false;
            }

            var supported = this.SupportedCharacteristics();
            return supported == null || supported.Contains(info.VariableCharacteristics);
        }

        public virtual bool VariablesAreSupported(IVaVariableInfos variables)
        {
            return variables != null && variables.Count > 0 && variables.ToEnumerable().Any(this.VariableIsSupported);
        }

        protected virtual bool VariablesAreSupported(int keyState, int x, int y, IVaVariableInfos variables)
        {
            return this.VariablesAreSupported(variables);
        }

        public virtual bool VariableInfoIsSupportedForConversion(IVaVariableInfo variableInfo, VariableManagerBase variableManager)
        {
            return variableInfo == null || this.VariableIsSupported(variableInfo);
        }

        public virtual IEnumerable<IVaVariableInfo> ExtractVariablesForConnectionAssignment(IEnumerable<IVaVariableInfo> variables) => variables;

        public virtual bool IsSufficientConnected() => this.GetAllVariableManagers().All(m => m.IsConnected);

        protected virtual bool SupportsAdditionalWriteConnections() => false;

        // ---- managers ----

        protected virtual VariableManagerCollection GetAllVariableManagers() => new VariableManagerCollection();

        protected virtual VariableManagerCollection GetSelectedVariableManagers() => new VariableManagerCollection();

        public VariableManagerCollection GetAllVariableManagersInternal() => this.GetAllVariableManagers();

        public VariableManagerCollection GetSelectedVariableManagersInternal() => this.GetSelectedVariableManagers();

        // ---- connecting ----

        /// <summary>Connects the variables one by one to the owner's managers, in order.</summary>
        public virtual void ConnectWithVariables(IVaVariableInfos variables)
        {
            var managers = this.GetAllVariableManagers().ToList();
            var infos = variables?.ToEnumerable().Where(this.VariableIsSupported).ToList() ?? new List<IVaVariableInfo>();
            for (int i = 0; i < Math.Min(managers.Count, infos.Count); i++)
            {
                this.ConnectAsMainVariable(infos[i], managers[i]);
            }
        }

        protected virtual DragDropEffects ConnectWithVariables(int keyState, int x, int y, IVaVariableInfos variables)
        {
            this.ConnectWithVariables(variables);
            return DragDropEffects.Move;
        }

        /// <summary>Connects (or, with null, disconnects) the main variable of a manager.</summary>
        public void ConnectAsMainVariable(IVaVariableInfo info, VariableManagerBase variableManager)
        {
            if (variableManager == null)
            {
                return;
            }

            variableManager.ConnectionObject = this;
            string oldPath = variableManager.MainVariable.Path;
            if (oldPath != null)
            {
                this.Owner?.RaiseConnectionDeleting(oldPath);
            }

            if (info != null)
            {
                this.Owner?.RaiseConnectionAdding(info.Path);
            }

            var accessor = info == null ? null : this.VarAccessManager.GetVariableAccessor(info, VaVariableAccessType.WriteValue);
            variableManager.ConnectMainVariable(accessor);
            if (oldPath != null)
            {
                this.Owner?.RaiseConnectionDeleted(oldPath);
            }

            if (info != null)
            {
                this.Owner?.RaiseConnectionAdded(info.Path);
            }

            this.Owner?.SetModified();
        }

        public void ConnectAsAdditionalWriteVariables(IVaVariableInfos variables, VariableManagerAdditionalWrite variableManager)
        {
            if (variables == null || variableManager == null)
            {
                return;
            }

            variableManager.ConnectionObject = this;
            var accessors = variables.ToEnumerable()
                .Where(i => i != null && !i.Readonly && !variableManager.IsSameVariable(i))
                .Select(i => this.VarAccessManager.GetVariableAccessor(i, VaVariableAccessType.WriteValue))
                .ToList();
            variableManager.AdditionalWriteConnections.Add(accessors);
            this.Owner?.SetModified();
        }

        public void DisconnectAllVariables(VariableManagerBase variableManager)
        {
            if (variableManager == null)
            {
                return;
            }

            (variableManager as VariableManagerAdditionalWrite)?.AdditionalWriteConnections.Clear();
            string oldPath = variableManager.MainVariable.Path;
            if (variableManager.IsConnected || oldPath != null)
            {
                this.Owner?.RaiseConnectionDeleting(oldPath);
                variableManager.ConnectMainVariable(null);
                this.Owner?.RaiseConnectionDeleted(oldPath);
            }

            this.Owner?.SetModified();
        }

        public void DisconnectVariables()
        {
            foreach (var manager in this.GetAllVariableManagers())
            {
                this.DisconnectAllVariables(manager);
            }
        }

        public virtual List<ConnectionInfo> ExportConnections(bool writeWithUnconnectedObjects) => new List<ConnectionInfo>();

        public virtual void ImportConnections(List<ConnectionInfo> connectionInfos, ConnectionImportType importType, bool keepInvalidConnections)
        {
        }

        public virtual void LoadConnections()
        {
        }

        public virtual void SaveConnections()
        {
        }

        protected void OnStartConnectionModification(ConnectionModificationType type)
        {
            this.Owner?.GetClientComponent<IConnectionModificationNotifier>()?.StartConnectionModification(type);
        }

        protected void OnEndConnectionModification(ConnectionModificationType type)
        {
            this.Owner?.GetClientComponent<IConnectionModificationNotifier>()?.EndConnectionModification(type);
        }

        // ---- automation ----

        protected IVaVariableInfo GetVariableInfoForAutomationObject(object variable) => this.VarAccessManager.GetVariableInfo(variable);

        /// <summary>Throws when an automation client names a variable that is unknown or unsupported.</summary>
        protected void CheckVariableForAutomation(object variable, VariableManagerBase variableManager)
        {
            if (variable == null)
            {
                return;
            }

            var info = this.GetVariableInfoForAutomationObject(variable);
            if (info == null)
            {
                throw new ArgumentException("Unknown variable: " + variable);
            }

            if (!this.VariableIsSupported(info) || !this.VariableInfoIsSupportedForConversion(info, variableManager))
            {
                throw new InvalidOperationException("The variable " + info.Path + " is not supported.");
            }
        }

        // ---- drag & drop ----

        public IVaVariableInfos GetVariablesFromDropObject(IDataObject data) => this.VarAccessManager.GetVariableDataObject(data).VariableInfos;

        /// <summary>Whether the data holds supported variables; sets the effect to use.</summary>
        public virtual bool IsClipboardSupported(IDataObject data, DragDropEffects allowedEffect, ref DragDropEffects effect)
        {
            if (data == null || !this.VariablesAreSupported(this.GetVariablesFromDropObject(data)))
            {
                effect = DragDropEffects.None;
                return false;
            }

            effect = (allowedEffect & DragDropEffects.Move) != 0 ? DragDropEffects.Move
                : (allowedEffect & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy
                : allowedEffect & DragDropEffects.Link;
            return effect != DragDropEffects.None;
        }

        /// <summary>Entry point of the layout window for a drag entering the instrument.</summary>
        public void DragEnter(DragEventArgs e) => this.OnDragEnter(e);

        public void DragOver(DragEventArgs e) => this.OnDragOver(e);

        public void DragDrop(DragEventArgs e) => this.OnDragDrop(e);

        public void DragLeave(EventArgs e) => this.OnDragLeave(e);

        /// <summary>Adds the connection object's items to a drag & drop context menu.</summary>
        public void FillDragDropContextMenu(ref ContextMenuStrip menu, Point point, DragEventArgs e) => this.FillContextMenu(ref menu, point, e);

        public virtual void OnDragEnter(DragEventArgs e)
        {
            this.lastKeyState = e.KeyState;
            this.rightButtonDrag = (e.KeyState & 2) != 0;
            var effect = DragDropEffects.None;
            e.Effect = this.IsClipboardSupported(e.Data, e.AllowedEffect, ref effect) ? effect : DragDropEffects.None;
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
            if (e.KeyState != 0)
            {
                this.lastKeyState = e.KeyState;
            }

            var point = this.ToContainerPoint(e);
            var variables = this.GetVariablesFromDropObject(e.Data);
            var effect = DragDropEffects.None;
            this.IsClipboardSupported(e.Data, e.AllowedEffect, ref effect);
            if (this.VariablesAreSupported(this.lastKeyState, point.X, point.Y, variables))
            {
                e.Effect = effect != DragDropEffects.None ? effect : e.AllowedEffect & DragDropEffects.Move;
                this.HighlightSensitiveRegions(this.lastKeyState, point.X, point.Y, variables);
            }
            else
            {
                e.Effect = DragDropEffects.None;
                this.RemoveSensitiveRegions();
            }
        }

        public virtual void OnDragLeave(EventArgs e)
        {
            this.RemoveSensitiveRegions();
        }

        /// <summary>
        /// Drop: with the right button a menu is shown (the owner's drag & drop menu plus
        /// <see cref="FillContextMenu"/>), otherwise the variables are connected at the point.
        /// </summary>
        public virtual void OnDragDrop(DragEventArgs e)
        {
            int keyState = e.KeyState != 0 ? e.KeyState : this.lastKeyState;
            var point = this.ToContainerPoint(e);
            var variables = this.GetVariablesFromDropObject(e.Data);
            try
            {
                if (this.rightButtonDrag || (keyState & 2) != 0)
                {
                    var menu = this.Owner?.GetContextMenuDragDrop(point, e) ?? new ContextMenuStrip();
                    this.FillContextMenu(ref menu, point, e);
                    if (menu.Items.Count > 0)
                    {
                        menu.Show(Cursor.Position);
                    }
                }
                else if (this.VariablesAreSupported(keyState, point.X, point.Y, variables))
                {
                    this.HighlightSensitiveRegions(keyState, point.X, point.Y, variables);
                    e.Effect = this.ConnectWithVariables(keyState, point.X, point.Y, variables);
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            finally
            {
                this.rightButtonDrag = false;
                this.lastKeyState = 0;
                this.RemoveSensitiveRegions();
            }
        }

        protected virtual void FillContextMenu(ref ContextMenuStrip toFill, Point point, DragEventArgs e)
        {
        }

        protected virtual void HighlightSensitiveRegions(int keyState, int x, int y, IVaVariableInfos variables)
        {
        }

        protected virtual void RemoveSensitiveRegions()
        {
            if (this.Owner?.SensitiveRegion != null)
            {
                this.Owner.SensitiveRegion.Enabled = false;
            }
        }

        protected virtual void ShowToggleBits()
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Owner", this.Owner);
        }

        /// <summary>Screen coordinates of the drag event in the coordinates of the layout window.</summary>
        private Point ToContainerPoint(DragEventArgs e)
        {
            var window = this.Owner?.InstrumentContainer?.ContainerWindow;
            return window != null ? window.PointToClient(new Point(e.X, e.Y)) : new Point(e.X, e.Y);
        }

        private HashSet<VaVariableCharacteristicsConstants> SupportedCharacteristics()
        {
            for (var type = this.Owner?.GetType(); type != null; type = type.BaseType)
            {
                var data = CustomAttributeData.GetCustomAttributes(type).FirstOrDefault(a => a.Constructor.DeclaringType?.Name == "VariableCharacteristicAttribute");
                if (data != null && data.ConstructorArguments.Count > 0 && data.ConstructorArguments[0].Value is IEnumerable<CustomAttributeTypedArgument> values)
                {
                    return new HashSet<VaVariableCharacteristicsConstants>(values.Select(v => (VaVariableCharacteristicsConstants)Convert.ToInt32(v.Value)));
                }
            }

            return null;
        }

        private sealed class ServiceProvider : IServiceProvider
        {
            private readonly ConnectionObject owner;

            public ServiceProvider(ConnectionObject owner)
            {
                this.owner = owner;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(ConnectionObject))
                {
                    return this.owner;
                }

                if (serviceType == typeof(IVaVariableAccessManager))
                {
                    return this.owner.VarAccessManager;
                }

                return null;
            }
        }
    }
}
