using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Common.DataTypes;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray.Navigator;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.Instruments.Messages;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Navigator;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	/// <summary>
	/// Displays a standard variable read only or read and write to.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IViRow))]
	[ClassInterface(ClassInterfaceType.None)]
	[TableCellDefaultWidth(60)]
	public class VariableRow : Row, IViRow, IRowInternal, ISupportsAdditionalWriteVariablesInternal, ISupportsDisplaySettingsAndFormatsInternal, ISupportsValueAdjustmentAndIncrementsInternal, ISupportsMainVariableInternal, IRangeCheckOwner, ISupportsValueAsObjectInternal, INotifyListItemChanged, IValueChangeProviderInternal, INavigatorInfoAccess, ISupportsWriteModeInternal, IConnectableElement, ISupportsConnectionAssignment, ISupportsConnectionInternal, ISupportsAdditionalWriteConnectionsInternal
	{
		#region Fields

		private readonly RowNavigatorInfo rowNavigatorInfo;

		private DeserializedMatrixArrayRow deserializedMatrixArrayRow;

		private readonly IVariableManagerFactory variableManagerFactory;

		private bool disposed;

		private VisualizationState visualizationState;

		private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructors and Finalizers

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableRow"/> class.
        /// </summary>
        /// <param name="owner">
        /// The owning variable array instrument.
        /// </param>
        /// <param name="owningRowColl">
        /// The owning the row collection.
        /// </param>
        /// <param name="factory">
        /// The adapter to use.
        /// </param>
        public VariableRow(MultiVarArray owner, RowCollection owningRowColl, IVariableManagerFactory factory)
            : base(owner, owningRowColl)
        {
            this.variableManagerFactory = factory;
            // The cast assumes the factory hands back a VariableManagerVarArray. Any other manager
            // type throws InvalidCastException here, before the row has cells or navigator info.
            this.VariableManager = (VariableManagerVarArray)this.variableManagerFactory.CreateVariableManager();
            this.InitVariableRow();

            // The header is re-initialised before the cells are created, so that
            // CreateNewCellsForRow builds against the current header.
            this.Header.ReInit();
            this.CreateNewCellsForRow();

            // This is created after the cells exist, because OnSelectionStateChanged and the
            // variable-changed handler dereference it without a null check.
            this.rowNavigatorInfo = new RowNavigatorInfo(this);

            // MinMax events are only hooked when the manager provides a MinMaxValue. Deserialized
            // rows skip this constructor and are hooked later in OnEndCreating, so that method
            // must stay in step with this block.
            if (this.VariableManager.MinMaxValue != null)
            {
                this.VariableManager.MinMaxValue.MinValueChanged += this.MinMaxValue_MinValueChanged;
                this.VariableManager.MinMaxValue.MaxValueChanged += this.MinMaxValue_MaxValueChanged;
                this.UpdateMinMaxMacroEnabled();
            }
        }

#pragma warning disable SA1313 // Parameter names must begin with lower-case letter
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableRow"/> class.
        /// Constructor only used by the deserialization process.
        /// </summary>
        /// <param name="info">
        /// A <see cref="SerializationInfo"/> object which holds all serialized date.
        /// </param>
        /// <param name="context">
        /// A <see cref="StreamingContext"/> object which defines the source and destination of a given serialized stream.
        /// </param>
        protected VariableRow(SerializationInfo info, StreamingContext context)
            : base(info, context)
#pragma warning restore SA1313 // Parameter names must begin with lower-case letter
        {
            // These keys must match the names written in GetObjectData. Renaming either side
            // breaks loading of stored layouts.
            this.VariableManager = info.GetValue<VariableManagerVarArray>("VariableAdapter");
            this.variableManagerFactory = info.GetValue<IVariableManagerFactory>("IVariableManagerFactory");

            // Version 1 data has no range check object, so RangeChecker stays null for it. Version
            // 2 is the value GetObjectData writes now.
            if (info.GetInt32("VariableRowVersion") > 1)
            {
                this.RangeChecker = info.GetValue<RangeCheckObject>("VariableRowRangeCheckObject");
                // The stored object may be null, because GetObjectData always writes the current
                // RangeChecker, even a null one.
                this.RangeChecker?.InitRangeCheckObject();
            }

            // Cell and event wiring is left to OnDeserialization. Only the navigator info is built
            // here, so it is never null after either constructor.
            this.rowNavigatorInfo = new RowNavigatorInfo(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets AdditionalWriteConnections interface internal object.
        /// </summary>
        IViAdditionalWriteConnections ISupportsAdditionalWriteConnectionsInternal.AdditionalWriteConnections
        {
            get
            {
                return ((ISupportsAdditionalWriteConnectionsInternal)this.VariableManager).AdditionalWriteConnections;
            }
        }

        /// <summary>
        /// Gets or sets AdittionalWriteVariables interface internal object.
        /// </summary>
        IViAdditionalWriteVariables ISupportsAdditionalWriteVariablesInternal.AdditionalWriteVariables
        {
            get
            {
                IViAdditionalWriteVariables variableAccessInternal = null;
                ISupportsAdditionalWriteVariablesInternal manager = this.VariableManager;
                if (manager != null)
                {
                    variableAccessInternal = manager.AdditionalWriteVariables;
                }

                return variableAccessInternal;
            }
        }

        /// <summary>
        /// Gets or sets color of the background of a row (COM).
        /// </summary>
        int IRowInternal.BackgroundColor
        {
            get
            {
                return ColorTranslator.ToOle(this.BackgroundColor);
            }

            set
            {
                // The OLE value is clamped to 0..0xFFFFFF before conversion. For example, -5
                // becomes black (0) and 0x1FFFFFF becomes 0xFFFFFF. COM scripts therefore cannot
                // pass system-color or out-of-range values.
                this.BackgroundColor = ColorTranslator.FromOle(Math.Min(Math.Max(0, value), 0xffffff));
                // This notifies under the name IndividualRowColor rather than BackgroundColor, so
                // that listeners bound to that name refresh.
                this.OnPropertyChanged("IndividualRowColor");
            }
        }

        /// <summary>
        /// Gets or sets read only collection of cells assigned to a row.
        /// </summary>
        IViCells IRowInternal.Cells
        {
            get
            {
                return this.Cells;
            }
        }

        /// <summary>
        /// Gets or sets color of the foreground of a row (COM).
        /// </summary>
        int IRowInternal.ForegroundColor
        {
            get
            {
                return ColorTranslator.ToOle(this.ForegroundColor);
            }

            set
            {
                // This uses the same 0..0xFFFFFF clamp as the background color. Unlike the
                // background setter, it raises no property-changed notification.
                this.ForegroundColor = ColorTranslator.FromOle(Math.Min(Math.Max(0, value), 0xffffff));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether individiual row color is used.
        /// </summary>
        bool IRowInternal.UseCustomColor
        {
            get
            {
                return this.UseCustomColors;
            }

            set
            {
                this.UseCustomColors = value;
            }
        }

        #endregion

        /// <summary>
        /// Configures this instance.
        /// </summary>
        public override void Configure()
        {
            VariableArray.ConfigureObject(this, Properties.Resources.Row);
        }

        /// <summary>
        /// Gets the context menu bottom row
        /// </summary>
        public override ContextMenuStrip GetContextMenuBottom()
        {
            ContextMenuStrip menu = base.GetContextMenuBottom();

            // Merge the variable properties menu if and only if
            // exactly 1 variable manager is selected.
            VariableManagerBase[] selectedVariableManagers = this.GetSelectedVariableManagers();
            // Multiple selection would mix per-variable property entries, so the variable
            // properties menu is merged in only for a single selection.
            if (selectedVariableManagers.Length == 1)
            {
                menu = ContextMenuStripMerger.Merge(selectedVariableManagers[0].VariablePropertiesMenu, menu, false);
            }

            return menu;
        }

        /// <summary>
        /// Gets the context menu top row
        /// </summary>
        public override ContextMenuStrip GetContextMenuTop()
        {
            ContextMenuStrip menu = base.GetContextMenuTop();

            VariableManagerBase[] selectedVariableManagers = this.GetSelectedVariableManagers();

            // The menus are built from all selected rows' managers, but they are only attached
            // when this row itself has a manager.
            if (this.VariableManager != null)
            {
                menu = ContextMenuStripMerger.Merge(menu, this.VariableManager.GetDisplayValueMenu(selectedVariableManagers), false);
                menu = ContextMenuStripMerger.Merge(menu, this.VariableManager.GetWriteValueContextMenu(selectedVariableManagers), false);
                menu = ContextMenuStripMerger.Merge(menu, new torneTec.Visualization.Instruments.ContextMenus.CopyValueContextMenuStrip(selectedVariableManagers), false);
            }

            return menu;
        }

        /// <summary>
        /// Stores the data needed to serialize this row.
        /// </summary>
        /// <param name="info">The object to fill with data.</param>
        /// <param name="context">The destination of the serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Bump this number and extend the version check in the deserialization constructor
            // together when adding fields.
            info.AddValue("VariableRowVersion", 2);
            info.AddValue("VariableAdapter", this.VariableManager);
            info.AddValue("IVariableManagerFactory", this.variableManagerFactory);
            info.AddValue("VariableRowRangeCheckObject", this.RangeChecker);
        }

        /// <summary>
        /// Completes the row after the whole object graph has been deserialized.
        /// </summary>
        /// <param name="sender">The object that initiated the callback.</param>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Cell and event wiring runs only after the whole graph is deserialized, because base
            // state and the manager may not be complete inside the serialization constructor.
            this.InitVariableRow();
        }

        /// <summary>
        /// The event to use if value access has ended
        /// </summary>
        public event EventHandler EndValueChangeInternal;

        /// <summary>
        /// The event to use if fired for this element
        /// </summary>
        public event EventHandler ListItemChanged;

        /// <summary>
        /// The event to use if a range check event occurs
        /// </summary>
        public event EventHandler RangeExceededInternal;

        /// <summary>
        /// The event to use if value accesss has started
        /// </summary>
        public event EventHandler StartValueChangeInternal;

        /// <summary>
        /// The internal event if value has changed
        /// </summary>
        public event EventHandler ValueChangeInternal;

        #region Public Properties

        /// <summary>
        /// Gets or sets the range check object.
        /// </summary>
        [Browsable(false)]
        public RangeCheckObject RangeChecker
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the adapter interface used by this instrument.
        /// </summary>
        [Browsable(false)]
        public VariableManagerVarArray VariableManager { get; }

        /// <summary>
        /// Gets a value indicating whether the sample of write variable is invalid, i.e. it cannot be written while the write condition is active.
        /// </summary>
        [Browsable(false)]
        public bool IsConnectionInvalid
        {
            get
            {
                return this.VariableManager != null
                    && (this.VariableManager.IsMappingVariableInfo
                    ? !this.VariableManager.IsMappingValid
                    : (this.VariableManager.IsConnected && this.VariableManager.DataType == BaseType.VarArray));
            }
        }

        #endregion

        #region Visualization

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public override VisualizationState VisualizationState
        {
            get
            {
                return this.visualizationState;
            }
        }

        #endregion Visualization

        #region Internal Properties

        /// <summary>
        /// Event handler called if value access has ended.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Current event data.</param>
        public void OnEndValueChangeInternal(object sender, EventArgs e)
        {
            this.VariableArray?.OnEndValueChangeInternal(this, e);

            this.EndValueChangeInternal?.Invoke(this, e);
        }

        /// <summary>
        /// Event handler called if range exceeded event occured.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Data of this event.</param>
        public void OnRangeExceededInternal(object sender, EventArgs e)
        {
            IValueChangeProviderInternal parentObject = this.VariableArray;

            // Inform parent
            if (parentObject != null && this.RangeChecker != null && this.RangeChecker.RangeCheckState != RangeCheckState.Valid)
            {
                parentObject.OnRangeExceededInternal(this, e);
            }

            this.RangeExceededInternal?.Invoke(this, e);
        }

        /// <summary>
        /// The event to use if selection status has changed
        /// </summary>
        public override void OnSelectionStateChanged()
        {
            base.OnSelectionStateChanged();

            // The sink is absent until a navigator attaches, so selection changes are forwarded
            // only then.
            if (this.rowNavigatorInfo.NotificationSink != null)
            {
                this.rowNavigatorInfo.NotificationSink.OnSelectionStateChanged();
                this.rowNavigatorInfo.UpdateContent();
            }
        }

        /// <summary>
        /// Event handler called if value access has started.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Data of this event.</param>
        public void OnStartValueChangeInternal(object sender, EventArgs e)
        {
            this.VariableArray?.OnStartValueChangeInternal(this, e);

            this.StartValueChangeInternal?.Invoke(this, e);
        }

        /// <summary>
        /// Event handler called on value change.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Current event data.</param>
        public void OnValueChangeInternal(object sender, EventArgs e)
        {
            this.VariableArray?.OnValueChangeInternal(this, e);

            this.ValueChangeInternal?.Invoke(this, e);
        }

        #endregion

        /// <summary>
        /// Returns a display string that depends of the current (waveform) variable and value configuration.
        /// </summary>
        /// <returns>
        /// The string as displayed in the cell.
        /// </returns>
        public override string ToString()
        {
            // This assumes VariableManager is non-null, which both constructors guarantee when the
            // factory or the stored data supplies one. An empty display name means no variable is
            // connected.
            string text = this.VariableManager.DisplayName;

            if (text == string.Empty)
            {
                text = Properties.Resources.VARIABLEARRAY_DISPLAYNAME_ROW_NOTCONNECTED;
            }

            return text;
        }

        #region IRangeCheckOwner'ish

        /// <summary>
        /// Gets the connection of the cells variable.
        /// </summary>
        /// <returns>The variable connection instance.</returns>
        VariableManagerBase IRangeCheckOwner.VariableManager
        {
            get { return this.VariableManager; }
        }

        /// <summary>
        /// Removes the information about the initial range check state and refreshes the cell(s) if required.
        /// </summary>
        void IRangeCheckOwner.RangeCheckStateChanged()
        {
            // Only cells that themselves own a range check are refreshed. Other cell kinds are
            // ignored.
            foreach (IRangeCheckOwner cell in this.Cells.OfType<IRangeCheckOwner>())
            {
                cell.RangeCheckStateChanged();
            }
        }

        #endregion IRangeCheckOwner'ish

        #region Internal Methods
        /// <summary>
        /// The public method to use for changing cell types
        /// </summary>
        /// <param name="index">
        /// The index of the value cell which should be changed
        /// </param>
        /// <param name="variableArrayCellType">The exact other type of the cell</param>
        /// <exception cref="ArgumentException">Wrong column type.</exception>
        /// <returns>
        /// The new automation object
        /// </returns>
        object IRowInternal.ChangeCellType(int index, VariableArrayValueCellTypeConstants variableArrayCellType)
        {
            object newObject = null;
            // The index is not range-checked here, so an out-of-range index throws from the Cells
            // indexer before the column type check runs.
            if (this.Cells[index] is ValueColumnElement valueColumn)
            {
                // An unlisted cell type leaves newObject null, and null is returned with no
                // exception.
                switch (variableArrayCellType)
                {
                    case VariableArrayValueCellTypeConstants.vavcAlphanumericInput:
                        // The false argument is passed the same way for every type, so scripted
                        // type changes all follow one path.
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.Alphanumeric, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcBar:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.Bar, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcBitfield:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.Bitfield, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcCheckButton:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.CheckButton, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcDisplay:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.Display, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcLED:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.LED, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcOnOffButton:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.OnOffButton, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcPushButton:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.PushButton, false);
                        break;
                    case VariableArrayValueCellTypeConstants.vavcSlider:
                        newObject = valueColumn.ChangeCellType(ValueCellTypes.Slider, false);
                        break;
                }
            }
            else
            {
                throw new ArgumentException(@"Wrong column type. A ""VariableArrayColumnTypeConstants.ValueCell"" was required.");
            }

            return newObject;
        }

        /// <summary>
        /// Deletes the object.
        /// </summary>
        void IRowInternal.Delete()
        {
            this.Delete();
        }

        /// <summary>
        /// Called by the parent array if all new rows (stored in the configuration xml file) are created.
        /// </summary>
        internal void OnEndCreating()
        {
            // This repeats the constructor's MinMax hookup for rows created from the configuration
            // file. Calling it on a row built by the normal constructor subscribes the handlers
            // twice.
            if (this.VariableManager?.MinMaxValue != null)
            {
                this.VariableManager.MinMaxValue.MinValueChanged += this.MinMaxValue_MinValueChanged;
                this.VariableManager.MinMaxValue.MaxValueChanged += this.MinMaxValue_MaxValueChanged;
                this.UpdateMinMaxMacroEnabled();
            }
        }

        /// <summary>
        /// Updates the min max macro.
        /// </summary>
        internal void UpdateMinMaxMacroEnabled()
        {
            // MinMax tracking is enabled only while at least one label cell shows a min or max
            // placeholder. This keeps the cost of min/max tracking away from rows that do not
            // display it.
            bool enableMinMaxMacro = false;

            // Check all cells if a minmax macro if found
            if (this.Cells != null && this.Cells.Count > 0)
            {
                foreach (GridCell cellToCheck in this.Cells)
                {
                    if (cellToCheck is LabelCell cell)
                    {
                        if (VariableManagerBase.RegularExpressionMinValueMacro.IsMatch(cell.Label)
                            || VariableManagerBase.RegularExpressionMaxValueMacro.IsMatch(cell.Label))
                        {
                            enableMinMaxMacro = true;
                            break;
                        }
                    }
                }
            }

            // Write the value to the variable manager
            if (this.VariableManager?.MinMaxValue != null)
            {
                this.VariableManager.MinMaxValue.Enabled = enableMinMaxMacro;
            }
        }

        #endregion Internal Methods

        #region Protected Methods
        /// <summary>
        /// Gets all varaible managers of all selected rows.
        /// </summary>
        /// <returns>Array of all selected rows.</returns>
        protected internal VariableManagerBase[] GetSelectedVariableManagers()
        {
            // The array is sized by a first pass over the selection and filled by a second. The
            // selection must not change in between, or the indices overrun or leave null slots.
            VariableManagerBase[] result = new VariableManagerBase[this.RowCollection.Count(row => row.IsSelected)];
            int number = 0;
            foreach (Row row in this.RowCollection.Where(row => row.IsSelected))
            {
                // The cast assumes every selected row in the collection is a VariableRow. Any
                // other row type throws InvalidCastException.
                result[number] = ((VariableRow)row).VariableManager;
                number++;
            }

            return result;
        }
        #endregion Protected Methods

        #region Initialization

        /// <summary>
        /// Gets or sets the data of this row read from a layout of the older matrix array control.
        /// Its highlight settings become the row's custom colours.
        /// </summary>
        internal DeserializedMatrixArrayRow DeserializedMatrixArrayRow
        {
            get
            {
                return this.deserializedMatrixArrayRow;
            }

            set
            {
                this.deserializedMatrixArrayRow = value;
                if (value == null)
                {
                    return;
                }

                // Colours the old control did not store keep their defaults.
                if (value.HighlightedBackgroundColor.HasValue)
                {
                    this.BackgroundColor = value.HighlightedBackgroundColor.Value;
                }

                if (value.HighlightedForegroundColor.HasValue)
                {
                    this.ForegroundColor = value.HighlightedForegroundColor.Value;
                }

                if (value.HighLight.HasValue)
                {
                    this.UseCustomColors = value.HighLight.Value;
                }
            }
        }

        /// <summary>
        /// Joins the row and its variable manager: the manager learns its row, and the row follows
        /// the manager's state, read-only, value, conversion-mode and variable changes. Runs from
        /// the constructor and, for loaded rows, from OnDeserialization. The MinMax events are
        /// hooked separately (constructor, OnEndCreating).
        /// </summary>
        private void InitVariableRow()
        {
            VariableManagerVarArray manager = this.VariableManager;
            if (manager == null)
            {
                return;
            }

            // Automation events, FireValueChanged and the search for a variable find the row
            // through this link.
            manager.VariableRow = this;

            IVariableAdapterEvents adapterEvents = manager;
            adapterEvents.StateChanged += this.AdapterEvents_StateChanged;
            adapterEvents.VariableChanged += this.AdapterEvents_VariableChanged;
            manager.ReadOnlyStateChanged += this.ManagerEvents_ReadOnlyStateChanged;
            manager.ValueChanged += this.VariableManagerVarArray_ValueChanged;
            manager.ValueConversionModeChanged += this.VariableManagerVarArray_ValueConversionModeChanged;
            manager.VariableChanged += this.VariableManagerVarArray_VariableChanged;

            this.UpdateVisualizationState();
        }

        #endregion Initialization

        #region Private and Internal Methods

        /// <summary>
        /// Event handler called if the state of the variable object has changed.
        /// </summary>
        /// <param name="sender">Current sender.</param>
        /// <param name="e">Event data.</param>
        private void AdapterEvents_StateChanged(object sender, EventArgs e)
        {
            this.UpdateVisualizationState();
        }

        /// <summary>
        /// Notifies that the variable was changed.
        /// </summary>
        /// <param name="sender">Sender for this event.</param>
        /// <param name="e">Data of the event.</param>
        private void AdapterEvents_VariableChanged(object sender, EventArgs e)
        {
            this.UpdateVisualizationState();
        }

        /// <summary>
        /// The event handler used for read only state change.
        /// </summary>
        /// <param name="readOnly">True if read only, otherwise not.</param>
        private void ManagerEvents_ReadOnlyStateChanged(bool readOnly)
        {
            this.UpdateVisualizationState();
        }

        /// <summary>
        /// The event handler if the MinMax Value property has changed.
        /// </summary>
        /// <param name="sender">Sender of the Property.</param>
        /// <param name="e">Current event args.</param>
        private void MinMaxValue_MaxValueChanged(object sender, EventArgs e)
        {
            // Check all cells if a minmax macro if found
            if (this.Cells != null && this.Cells.Count > 0)
            {
                foreach (GridCell cellToUpdate in this.Cells)
                {
                    // Only labels with a max placeholder are redrawn, so labels showing just the
                    // min value are not refreshed on a max change.
                    if (cellToUpdate is LabelCell cell && VariableManagerBase.RegularExpressionMaxValueMacro.IsMatch(cell.Label))
                    {
                         cell.UpdateDisplayString();
                    }
                }
            }
        }

        /// <summary>
        /// The event handler if the MinMax Value property has changed.
        /// </summary>
        /// <param name="sender">Sender of the Property.</param>
        /// <param name="e">Current event args.</param>
        private void MinMaxValue_MinValueChanged(object sender, EventArgs e)
        {
            // Check all cells if a minmax macro if found
            if (this.Cells != null && this.Cells.Count > 0)
            {
                foreach (GridCell cellToUpdate in this.Cells)
                {
                    // Only labels with a min placeholder are redrawn. This mirrors the max
                    // handler.
                    if (cellToUpdate is LabelCell cell && VariableManagerBase.RegularExpressionMinValueMacro.IsMatch(cell.Label))
                    {
                         cell.UpdateDisplayString();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the visualization state.
        /// </summary>
        private void UpdateVisualizationState()
        {
            // Precedence is: disabled wins over read-only, and read-only wins over normal. The
            // state is reset first so that a previous state never lingers.
            this.visualizationState = VisualizationState.Normal;
            if (!this.VariableManager.Enabled)
            {
                this.visualizationState = VisualizationState.UnAvailable;
            }
            else if (this.VariableManager.ReadOnly)
            {
                this.visualizationState = VisualizationState.ReadOnly;
            }

            this.Invalidate();
        }

        /// <summary>
        /// Event handler called if the value of the variable manager changed.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Current event data.</param>
        private void VariableManagerVarArray_ValueChanged(object sender, EventArgs e)
        {
            this.ListItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Updates the content.
        /// </summary>
        /// <param name="newMode">The new mode.</param>
        private void VariableManagerVarArray_ValueConversionModeChanged(ValueConversionMode newMode)
        {
            this.ListItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event handler called if the variable manager variable has changed.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Current event data.</param>
        private void VariableManagerVarArray_VariableChanged(object sender, EventArgs e)
        {
            // The displayname has changed
            // Update the caption, this will cause a new OnPaint
            this.ListItemChanged?.Invoke(this, EventArgs.Empty);
            // VariableArray is dereferenced without a null check here, unlike in the value-change
            // handlers.
            this.VariableArray.OnContentChanged();
            this.rowNavigatorInfo.UpdateContent();

            // UpdateContent above already dereferences rowNavigatorInfo, so this check never
            // changes the outcome. The constructors always set the field.
            if (this.rowNavigatorInfo != null)
            {
                // A disabled variable marks the row as an alert in the navigator.
                this.rowNavigatorInfo.IsAlertInternal = !this.VariableManager.Enabled;
            }
        }

        /// <summary>
        /// Reads a value for an automation client on the STA thread, if the object is valid.
        /// </summary>
        /// <typeparam name="T">Type of the value.</typeparam>
        /// <param name="internalAccess">Reads the value from the internal interface.</param>
        /// <returns>The value read.</returns>
        private T GetAutomationValue<T>(Func<T> internalAccess)
        {
            // COM calls may arrive on other threads. The call is re-entered on the STA thread, and
            // the validity check and the access then run there.
            if (this.m_STAInvoker.InvokeRequired)
            {
                return this.m_STAInvoker.Call<T>(new STAInvoker.STACallWrapper<T>(() => this.GetAutomationValue(internalAccess)));
            }

            // The automation flag is held for the duration of the access and released by the using
            // block, even when the access or the validity check throws.
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return internalAccess();
                }

                // An invalid row surfaces to the script as a COMException rather than as a null
                // result.
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Runs an action for an automation client on the STA thread, if the object is valid.
        /// </summary>
        /// <param name="internalAction">Runs the action on the internal interface.</param>
        private void RunAutomationAction(Action internalAction)
        {
            // This is the same STA marshalling and validity rule as GetAutomationValue, applied to
            // void actions.
            if (this.m_STAInvoker.InvokeRequired)
            {
                this.m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(() => this.RunAutomationAction(internalAction)));
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    internalAction();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }
        #endregion Private and Internal Methods

        #region Explicit Interface Implementations

        /// <summary>
        /// Gets or sets object containing connection to access variable value (read only property).
        /// </summary>
        object ISupportsConnectionInternal.Connection
        {
            get
            {
                return (this.VariableManager?.GetVariableInfo() as IVariablePathSerialization)?.ConnectionAutomationObject;
            }

            set
            {
                ((ISupportsMainVariableInternal)this).MainVariable = value;
            }
        }

        /// <summary>
        /// Gets the ConnectionAssignment interface object.
        /// </summary>
        torneTec.Visualization.Automation.Internal.IConnectionAssignmentInternal ISupportsConnectionAssignment.ConnectionAssignment
        {
            get
            {
                return this.VariableManager?.ConnectionAssignment;
            }
        }

        #region IConnectableElement methods
        /// <summary>
        /// Gets the icon.
        /// </summary>
        System.Drawing.Bitmap IConnectableElement.Icon
        {
            get
            {
                return RowImage;
            }
        }

        /// <summary>
        /// Gets the navigation path.
        /// </summary>
        string IConnectableElement.Path
        {
            get
            {
                string result = string.Empty;
                if (this.Instrument is VariableArrayInstrument instrument)
                {
                    // The path is "<instrument name>/<display text>". For example, "Array1/Speed",
                    // or the not-connected resource text when no variable is bound. Other
                    // instruments yield an empty path.
                    result = $"{instrument.Name}/{this}";
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Gets the navigator info.
        /// </summary>
        /// <value>The navigator info.</value>
        INavigatorInfo INavigatorInfoAccess.NavigatorInfo
        {
            get
            {
                return this.rowNavigatorInfo;
            }
        }

        /// <summary>
        /// Gets or sets the value as Object (COM).
        /// </summary>
        /// <remarks>
        /// For internal purposes only.
        /// </remarks>
        object ISupportsValueAsObjectInternal.Value
        {
            get
            {
                object result = null;
                IValueAccessAsObject accessManager = this.VariableManager;
                if (accessManager != null)
                {
                    result = accessManager.Value;
                }

                return result;
            }

            set
            {
                // Start and end are always raised as a pair around the write. Value-changed fires
                // only when the value read back differs from the old one, so rejected or
                // clamped-to-same writes stay silent.
                this.OnStartValueChangeInternal(this, EventArgs.Empty);

                IValueAccessAsObject manager = this.VariableManager;
                object oldValue = manager.Value;
                // Any exception from the write skips the end notification, so subscribers may see
                // a start without an end.
                manager.Value = value;
                if (!object.Equals(manager.Value, oldValue))
                {
                    this.OnValueChangeInternal(this, EventArgs.Empty);
                }

                this.OnEndValueChangeInternal(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the write mode internal.
        /// </summary>
        WriteMode ISupportsWriteModeInternal.WriteMode
        {
            get
            {
                return this.VariableManager.WriteMode;
            }

            set
            {
                this.VariableManager.WriteMode = value;
            }
        }

        /// <summary>
        /// Gets Internal object for <see cref="DisplaySettings"/>.
        /// </summary>
        IViDisplaySettingsAndFormats ISupportsDisplaySettingsAndFormatsInternal.DisplaySettings
        {
            get
            {
                return this.VariableManager?.DisplaySettingsAndFormatsAccessor;
            }
        }

        /// <summary>
        /// Gets CustomValueConversions interface internal object.
        /// </summary>
        torneTec.Visualization.Automation.Internal.ICustomValueConversionInternal ISupportsMainVariableInternal.CustomValueConversion
        {
            get
            {
                return this.VariableManager.CustomValueConversion;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the sample of write variable is invalid, i.e. it cannot be written while the write condition is active (internal).
        /// </summary>
        bool ISupportsMainVariableInternal.IsMainVariableValid
        {
            get
            {
                ISupportsMainVariableInternal mainAccess = this.VariableManager;
                return mainAccess != null && mainAccess.IsMainVariableValid;
            }
        }

        /// <summary>
        /// Gets or sets current value of main variable connection.
        /// </summary>
        object ISupportsMainVariableInternal.MainVariable
        {
            get
            {
                object result = null;
                ISupportsMainVariableInternal mainAccess = this.VariableManager;
                if (mainAccess != null)
                {
                    result = mainAccess.MainVariable;
                }

                return result;
            }

            set
            {
                ISupportsMainVariableInternal mainAccess = this.VariableManager;
                if (mainAccess != null)
                {
                    mainAccess.MainVariable = value;
                }
            }
        }

        /// <summary>
        /// Gets ValueAdjustmentAndIncrements interface internal object.
        /// </summary>
        IViValueAdjustmentAndIncrements ISupportsValueAdjustmentAndIncrementsInternal.ValueAdjustment
        {
            get
            {
                return this.VariableManager.ValueAdjustmentAndIncrementsAccessor;
            }
        }
        #endregion Explicit Interface Implementations

        #region IViRow

        /// <summary>
        /// Gets the additional write connections (COM).
        /// </summary>
        IViAdditionalWriteConnections IViRow.AdditionalWriteConnections
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsAdditionalWriteConnectionsInternal)this).AdditionalWriteConnections);
            }
        }

        /// <summary>
        /// Gets the additional write variables (COM).
        /// </summary>
        IViAdditionalWriteVariables IViRow.AdditionalWriteVariables
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsAdditionalWriteVariablesInternal)this).AdditionalWriteVariables);
            }
        }

        /// <summary>
        /// Gets or sets the background color of the row (COM).
        /// </summary>
        int IViRow.BackgroundColor
        {
            get
            {
                return this.GetAutomationValue(() => ((IRowInternal)this).BackgroundColor);
            }

            set
            {
                this.RunAutomationAction(() => ((IRowInternal)this).BackgroundColor = value);
            }
        }

        /// <summary>
        /// Gets the cells of the row (COM).
        /// </summary>
        IViCells IViRow.Cells
        {
            get
            {
                return this.GetAutomationValue(() => ((IRowInternal)this).Cells);
            }
        }

        /// <summary>
        /// Gets or sets the connection of the row (COM).
        /// </summary>
        object IViRow.Connection
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsConnectionInternal)this).Connection);
            }

            set
            {
                this.RunAutomationAction(() => ((ISupportsConnectionInternal)this).Connection = value);
            }
        }

        /// <summary>
        /// Gets the connection assignment (COM).
        /// </summary>
        IViConnectionAssignment IViRow.ConnectionAssignment
        {
            get
            {
                // The cast assumes the internal assignment object also implements the COM
                // interface. A null manager yields null.
                return this.GetAutomationValue(() => (IViConnectionAssignment)((ISupportsConnectionAssignment)this).ConnectionAssignment);
            }
        }

        /// <summary>
        /// Gets the custom value conversion (COM).
        /// </summary>
        IViCustomValueConversion IViRow.CustomValueConversion
        {
            get
            {
                return this.GetAutomationValue(() => (IViCustomValueConversion)((ISupportsMainVariableInternal)this).CustomValueConversion);
            }
        }

        /// <summary>
        /// Gets the display settings (COM).
        /// </summary>
        IViDisplaySettingsAndFormats IViRow.DisplaySettings
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsDisplaySettingsAndFormatsInternal)this).DisplaySettings);
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the row (COM).
        /// </summary>
        int IViRow.ForegroundColor
        {
            get
            {
                return this.GetAutomationValue(() => ((IRowInternal)this).ForegroundColor);
            }

            set
            {
                this.RunAutomationAction(() => ((IRowInternal)this).ForegroundColor = value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the main variable is valid (COM).
        /// </summary>
        bool IViRow.IsMainVariableValid
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsMainVariableInternal)this).IsMainVariableValid);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the row is selected (COM).
        /// </summary>
        bool IViRow.IsSelected
        {
            get
            {
                return this.GetAutomationValue(() => ((IRowInternal)this).IsSelected);
            }
        }

        /// <summary>
        /// Gets or sets the main variable (COM).
        /// </summary>
        object IViRow.MainVariable
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsMainVariableInternal)this).MainVariable);
            }

            set
            {
                this.RunAutomationAction(() => ((ISupportsMainVariableInternal)this).MainVariable = value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the custom row colors are used (COM).
        /// </summary>
        bool IViRow.UseCustomColor
        {
            get
            {
                return this.GetAutomationValue(() => ((IRowInternal)this).UseCustomColor);
            }

            set
            {
                this.RunAutomationAction(() => ((IRowInternal)this).UseCustomColor = value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the row (COM).
        /// </summary>
        object IViRow.Value
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsValueAsObjectInternal)this).Value);
            }

            set
            {
                this.RunAutomationAction(() => ((ISupportsValueAsObjectInternal)this).Value = value);
            }
        }

        /// <summary>
        /// Gets the value adjustment and increments (COM).
        /// </summary>
        IViValueAdjustmentAndIncrements IViRow.ValueAdjustment
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsValueAdjustmentAndIncrementsInternal)this).ValueAdjustment);
            }
        }

        /// <summary>
        /// Gets or sets the write mode (COM).
        /// </summary>
        WriteMode IViRow.WriteMode
        {
            get
            {
                return this.GetAutomationValue(() => ((ISupportsWriteModeInternal)this).WriteMode);
            }

            set
            {
                this.RunAutomationAction(() => ((ISupportsWriteModeInternal)this).WriteMode = value);
            }
        }

        /// <summary>
        /// Changes the type of a value cell (COM).
        /// </summary>
        /// <param name="index">The index of the value cell.</param>
        /// <param name="variableArrayCellType">The new type of the cell.</param>
        /// <returns>The new automation object.</returns>
        object IViRow.ChangeCellType(int index, VariableArrayValueCellTypeConstants variableArrayCellType)
        {
            return this.GetAutomationValue(() => ((IRowInternal)this).ChangeCellType(index, variableArrayCellType));
        }

        /// <summary>
        /// Deletes the row (COM).
        /// </summary>
        void IViRow.Delete()
        {
            this.RunAutomationAction(() => ((IRowInternal)this).Delete());
        }

        /// <summary>
        /// Moves the row down (COM).
        /// </summary>
        void IViRow.MoveDown()
        {
            // Z-order calls go through IZOrderInternal, which this class does not list itself, so
            // the base row must implement it.
            this.RunAutomationAction(() => ((IZOrderInternal)this).MoveDown());
        }

        /// <summary>
        /// Moves the row to the bottom (COM).
        /// </summary>
        void IViRow.MoveToBottom()
        {
            this.RunAutomationAction(() => ((IZOrderInternal)this).MoveToBottom());
        }

        /// <summary>
        /// Moves the row to the top (COM).
        /// </summary>
        void IViRow.MoveToTop()
        {
            this.RunAutomationAction(() => ((IZOrderInternal)this).MoveToTop());
        }

        /// <summary>
        /// Moves the row up (COM).
        /// </summary>
        void IViRow.MoveUp()
        {
            this.RunAutomationAction(() => ((IZOrderInternal)this).MoveUp());
        }

        #endregion IViRow

        #region Icon Related
        private static readonly Bitmap RowImage = Properties.Resources.RowImage;
        #endregion Icon Related
    }
}
