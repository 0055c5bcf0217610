// Stand-in for the host framework: the root of every instrument (identity, name, change notices, saving).
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

namespace torneTec.Visualization.Instruments
{
    [Serializable]
    public abstract class InstrumentRoot : ISerializable, IDeserializationCallback, INotifyPropertyChanged, IModifiedReciever
    {
        private static int lastUniqueId;

        private string name;

        protected InstrumentRoot()
        {
            this.UniqueID = Interlocked.Increment(ref lastUniqueId);
            this.name = this.GetType().Name;
        }

        protected InstrumentRoot(SerializationInfo info, StreamingContext context)
        {
            this.UniqueID = Interlocked.Increment(ref lastUniqueId);
            this.name = info.GetString("Name");
            this.Description = info.GetString("Description");
            this.CustomData = info.GetString("CustomData");
            this.ToolTip = info.GetString("ToolTip");
        }

        [field: NonSerialized]
        public event EventHandler NameChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the instrument reports a modification (the layout must be saved).</summary>
        [field: NonSerialized]
        public event EventHandler Modified;

        /// <summary>Raised when the instrument reports that its object changed (property grid, undo).</summary>
        [field: NonSerialized]
        public event EventHandler ObjectChanged;

        [Browsable(false)]
        public int UniqueID { get; }

        [Browsable(false)]
        public bool IsModified { get; private set; }

        [Browsable(false)]
        public virtual bool IsLayoutLocked => false;

        [Browsable(false)]
        public string Name
        {
            get => this.name;
            set
            {
                if (string.IsNullOrEmpty(value) || value == this.name)
                {
                    return;
                }

                this.name = value;
                this.NameChanged?.Invoke(this, EventArgs.Empty);
                this.OnPropertyChanged(nameof(this.Name));
                this.SetModified();
            }
        }

        [Browsable(false)]
        public string Description { get; set; } = string.Empty;

        [Browsable(false)]
        public string CustomData { get; set; } = string.Empty;

        [Browsable(false)]
        public string ToolTip { get; set; } = string.Empty;

        public void SetModified()
        {
            this.IsModified = true;
            this.Modified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called by the host after the layout was saved.</summary>
        public void ResetModified()
        {
            this.IsModified = false;
        }

        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnObjectChanged()
        {
            this.ObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.name);
            info.AddValue("Description", this.Description);
            info.AddValue("CustomData", this.CustomData);
            info.AddValue("ToolTip", this.ToolTip);
        }

        public virtual void OnDeserialization(object sender)
        {
            this.IsModified = false;
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
