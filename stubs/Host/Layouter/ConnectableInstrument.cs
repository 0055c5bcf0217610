// Stand-in for the host framework: the base of instruments that connect to variables (connection
// object, drag & drop data, navigator info, connection events, configuration dialog).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.UIAutomation;

namespace torneTec.Visualization.Layouter
{
    [Serializable]
    public abstract class ConnectableInstrument : InstrumentCore, IViConnectableInstrumentEvents, IInternalInstrumentServices
    {
        /// <summary>The drag format of variable information.</summary>
        public const string VariableInformationFormat = "torneTec Variable Information";

        [NonSerialized]
        private ConnectionStateBorder connectionStateBorder;

        [NonSerialized]
        private INavigatorInfo navigatorInfo;

        private ConnectionObject connectionObject;

        protected ConnectableInstrument()
        {
            this.connectionStateBorder = new ConnectionStateBorder(this);
        }

        protected ConnectableInstrument(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.connectionStateBorder = new ConnectionStateBorder(this);
            this.connectionObject = (ConnectionObject)info.GetValue("ConnectionObject", typeof(ConnectionObject));
        }

        /// <summary>Raised when the selection of variables inside the instrument changed.</summary>
        [field: NonSerialized]
        public event EventHandler VariableSelectionChanged;

        /// <summary>Opened configuration dialogs, once shown (lets the host or a test drive and close them).</summary>
        public static event EventHandler ConfigurationDialogShown;

        event IConnectableInstrumentEvents_ConnectionAdded_EventHandler IViConnectableInstrumentEvents.ConnectionAdded
        {
            add => this.AutomationEvents.Add("ConnectionAdded", value);
            remove => this.AutomationEvents.Remove("ConnectionAdded", value);
        }

        event IConnectableInstrumentEvents_ConnectionAdding_EventHandler IViConnectableInstrumentEvents.ConnectionAdding
        {
            add => this.AutomationEvents.Add("ConnectionAdding", value);
            remove => this.AutomationEvents.Remove("ConnectionAdding", value);
        }

        event IConnectableInstrumentEvents_ConnectionDeleted_EventHandler IViConnectableInstrumentEvents.ConnectionDeleted
        {
            add => this.AutomationEvents.Add("ConnectionDeleted", value);
            remove => this.AutomationEvents.Remove("ConnectionDeleted", value);
        }

        event IConnectableInstrumentEvents_ConnectionDeleting_EventHandler IViConnectableInstrumentEvents.ConnectionDeleting
        {
            add => this.AutomationEvents.Add("ConnectionDeleting", value);
            remove => this.AutomationEvents.Remove("ConnectionDeleting", value);
        }

        event IConnectableInstrumentEvents_ValidStateChanged_EventHandler IViConnectableInstrumentEvents.ValidStateChanged
        {
            add => this.AutomationEvents.Add("ValidStateChanged", value);
            remove => this.AutomationEvents.Remove("ValidStateChanged", value);
        }

        /// <summary>The instrument's connection object, made once by CreateConnectionObject.</summary>
        [Browsable(false)]
        public ConnectionObject ConnectionObject => this.connectionObject ??= this.CreateConnectionObject();

        [Browsable(false)]
        public ConnectionObject ConnectionObjectInternal => this.ConnectionObject;

        [Browsable(false)]
        public ConnectionStateBorder ConnectionStateBorder => this.connectionStateBorder;

        /// <summary>The instrument's entry in the host's navigator, made once by CreateNavigatorInfo.</summary>
        [Browsable(false)]
        public INavigatorInfo NavigatorInfo => this.navigatorInfo ??= this.CreateNavigatorInfo();

        [Browsable(false)]
        public virtual bool IsConnectionAssignmentSupported => false;

        public bool IsConnectionAssignmentEnabled()
        {
            return this.IsConnectionAssignmentSupported && this.IsActive && !this.IsLayoutLocked && !this.IsDeleted;
        }

        /// <summary>
        /// Opens the configuration dialog for the objects: a form with a property grid that shows
        /// all of them, modal.
        /// </summary>
        public static void ConfigureObjects(object[] objects, string caption, ClientComponentAccessProvider clientComponentAccessProvider)
        {
            if (objects is null || objects.Length == 0)
            {
                return;
            }

            using (Form dialog = new Form())
            {
                dialog.Text = caption ?? string.Empty;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Size = new Size(420, 520);
                dialog.ShowInTaskbar = false;

                System.Windows.Forms.PropertyGrid grid = new System.Windows.Forms.PropertyGrid
                {
                    Dock = DockStyle.Fill,
                    SelectedObjects = objects,
                };

                Button closeButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                dialog.Controls.Add(grid);
                dialog.Controls.Add(closeButton);
                dialog.AcceptButton = closeButton;
                dialog.Shown += (sender, e) => ConfigurationDialogShown?.Invoke(dialog, EventArgs.Empty);

                IWin32Window owner = clientComponentAccessProvider?.GetClientComponent<IWin32Window>();
                dialog.ShowDialog(owner);
            }
        }

        /// <summary>The drag data providers for a drag that starts at the point (the base has none).</summary>
        public virtual IDragDataProvider[] GetContextRelatedDragDataProvider(Point p)
        {
            return new IDragDataProvider[0];
        }

        /// <summary>Raises the value events for the selected elements (the base has no values).</summary>
        public virtual void FireValueChanged(bool valueChanged)
        {
        }

        /// <summary>The menu shown when variables are dropped with the right mouse button.</summary>
        public virtual ContextMenuStrip GetContextMenuDragDrop(Point point, DragEventArgs dragEventArgs)
        {
            return new ContextMenuStrip();
        }

        /// <summary>The instrument's UI Automation provider (the base gives none).</summary>
        public virtual InstrumentCoreProvider GetUIAutomationProvider(IRawElementProviderFragmentRoot parent)
        {
            return null;
        }

        /// <summary>A merger for the drag format: variable information is merged by the variable access manager.</summary>
        public IDragDataMerger CreateDragDataMerger(string format)
        {
            if (format == VariableInformationFormat)
            {
                return new DragDataMergerVariables(this.GetClientComponent<IVaVariableAccessManager>());
            }

            return null;
        }

        /// <summary>Appends the variables of the selected elements to the merger.</summary>
        public void FillDataMerger(IDragDataMerger merger)
        {
            if (merger is null || this.ConnectionObject is null)
            {
                return;
            }

            foreach (VariableManagerBase manager in this.ConnectionObject.GetSelectedVariableManagersInternal())
            {
                if (manager.IsConnected)
                {
                    merger.Append(manager.GetVariableInfo());
                }
            }
        }

        /// <summary>Called by the connection object around connection changes.</summary>
        public void RaiseConnectionAdding(object connection)
        {
            this.AutomationEvents.Raise("ConnectionAdding", this, connection);
        }

        public void RaiseConnectionAdded(object connection)
        {
            this.AutomationEvents.Raise("ConnectionAdded", this, connection);
            this.connectionStateBorder.UpdateVisibility();
        }

        public void RaiseConnectionDeleting(object connection)
        {
            this.AutomationEvents.Raise("ConnectionDeleting", this, connection);
        }

        public void RaiseConnectionDeleted(object connection)
        {
            this.AutomationEvents.Raise("ConnectionDeleted", this, connection);
            this.connectionStateBorder.UpdateVisibility();
        }

        void IInternalInstrumentServices.OnVariableSelectionChanged()
        {
            this.VariableSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ConnectionObject", this.ConnectionObject, typeof(ConnectionObject));
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            this.connectionStateBorder.UpdateVisibility();
        }

        protected virtual ConnectionObject CreateConnectionObject()
        {
            return null;
        }

        protected virtual INavigatorInfo CreateNavigatorInfo()
        {
            return null;
        }

        protected override void Draw(PaintEventArgs e)
        {
            base.Draw(e);
            this.connectionStateBorder.Paint(e.Graphics);
        }

        protected override void OnValidStateChanged()
        {
            base.OnValidStateChanged();
            this.AutomationEvents.Raise("ValidStateChanged", this, this.IsValid);
        }
    }
}
