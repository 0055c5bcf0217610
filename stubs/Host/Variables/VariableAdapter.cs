// Stand-in for the host framework: one connection of a variable manager to a platform variable.
using System;
using System.Runtime.Serialization;
using torneTec.Common.DataTypes;

namespace torneTec.Common.VariableAccessLib
{
    [Serializable]
    public class VariableAdapter : ISerializable
    {
        private IVaVariableAccessor accessor;
        private string path;
        [NonSerialized]
        private EventHandler valueChanged;
        [NonSerialized]
        private EventHandler stateChanged;

        public VariableAdapter()
        {
        }

        protected VariableAdapter(SerializationInfo info, StreamingContext context)
        {
            this.Guid = (Guid)info.GetValue("Guid", typeof(Guid));
            this.path = info.GetString("Path");
        }

        public Guid Guid { get; private set; } = Guid.NewGuid();

        public IVaVariableAccessor VariableAccessor => this.accessor;

        public bool IsConnected => this.accessor != null;

        /// <summary>Path of the connected variable, also kept while unresolved after loading.</summary>
        public string Path => this.accessor?.VariableInfo.Path ?? this.path;

        public string DisplayName => this.accessor?.VariableInfo.Name ?? string.Empty;

        public string UniqueName => this.Path ?? string.Empty;

        public BaseType DataType => this.accessor?.VariableInfo.DataType ?? BaseType.Double;

        public bool IsMappingVariableInfo => this.Mapping != null;

        public bool IsMappingValid => this.Mapping?.IsMappingValid ?? true;

        public bool IsMappingResolvedToVariable => this.IsConnected && (this.Mapping == null || this.Mapping.MappedVariable != null);

        /// <summary>The connected variable if it is a mapping item, else null.</summary>
        private PlatformVariable Mapping => this.accessor?.VariableInfo is PlatformVariable { IsMapping: true } mapping ? mapping : null;

        public event EventHandler ValueChanged
        {
            add => this.valueChanged += value;
            remove => this.valueChanged -= value;
        }

        public event EventHandler StateChanged
        {
            add => this.stateChanged += value;
            remove => this.stateChanged -= value;
        }

        public IVaVariableInfo GetVariableInfo() => this.accessor?.VariableInfo;

        public void Connect(IVaVariableAccessor newAccessor)
        {
            this.Disconnect();
            this.accessor = newAccessor;
            this.path = newAccessor?.VariableInfo.Path;
            if (this.accessor?.VariableInfo is PlatformVariable variable)
            {
                variable.ValueChanged += this.OnPlatformValueChanged;
                variable.StateChanged += this.OnPlatformStateChanged;
            }
        }

        public void Disconnect()
        {
            if (this.accessor?.VariableInfo is PlatformVariable variable)
            {
                variable.ValueChanged -= this.OnPlatformValueChanged;
                variable.StateChanged -= this.OnPlatformStateChanged;
            }

            this.accessor = null;
            this.path = null;
        }

        public object Read() => this.accessor?.Read();

        public void Write(object value) => this.accessor?.Write(value);

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Guid", this.Guid);
            info.AddValue("Path", this.Path);
        }

        private void OnPlatformValueChanged(object sender, EventArgs e)
        {
            this.valueChanged?.Invoke(this, e);
        }

        private void OnPlatformStateChanged(object sender, EventArgs e)
        {
            this.stateChanged?.Invoke(this, e);
        }
    }
}
