/*
 * Builds the context menu for the multi-variable array's columns and sends each item's action to a
 * ColumnCollection at one fixed column index. The constructor creates the items in
 * InitializeComponent, then InitMenu adds separators, wires every Click handler and disables
 * delete when the index names no existing column. The value, range-check, min/max and indicator
 * entries insert a column of that type directly. The other add entries go through AddLabelColumn,
 * which inserts a label column and fills in a placeholder template and a header. Delete removes
 * the column at the index, configure opens a modal dialog, and the optimize entries resize the
 * owning MultiVarArray.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class ColumnContextMenu : ContextMenuStrip
    {
        /// <summary>
        /// Position that inserts and delete act on; the callers in this code pass owner.Count,
        /// which names no existing column.
        /// </summary>
        private readonly int columnIndex;

        private readonly ColumnCollection owner;

        private ToolStripMenuItem toolStripMenuItemAdd;

        private ToolStripMenuItem toolStripMenuItemAddConversionModeCol;

        private ToolStripMenuItem toolStripMenuItemAddDataTypeCol;

        private ToolStripMenuItem toolStripMenuItemAddDeviceCol;

        private ToolStripMenuItem toolStripMenuItemAddDisplayModeCol;

        private ToolStripMenuItem toolStripMenuItemAddIndicatorCol;

        private ToolStripMenuItem toolStripMenuItemAddLabelCol;

        private ToolStripMenuItem toolStripMenuItemAddMinMaxCol;

        private ToolStripMenuItem toolStripMenuItemAddRangeCheckCol;

        private ToolStripMenuItem toolStripMenuItemAddUnitCol;

        private ToolStripMenuItem toolStripMenuItemAddUnitDisplayModeCol;

        private ToolStripMenuItem toolStripMenuItemAddValueCol;

        private ToolStripMenuItem toolStripMenuItemAddVarBlockCol;

        private ToolStripMenuItem toolStripMenuItemAddVarLimitsCol;

        private ToolStripMenuItem toolStripMenuItemAddVarNameCol;

        private ToolStripMenuItem toolStripMenuItemAddVarOriginPathCol;

        private ToolStripMenuItem toolStripMenuItemAddVarPathCol;

        private ToolStripMenuItem toolStripMenuItemColumn;

        private ToolStripMenuItem toolStripMenuItemConfigure;

        private ToolStripMenuItem toolStripMenuItemDeleteColumn;

        private ToolStripMenuItem toolStripMenuItemOptimize;

        private ToolStripMenuItem toolStripMenuItemOptimizeHeight;

        private ToolStripMenuItem toolStripMenuItemOptimizeSize;

        private ToolStripMenuItem toolStripMenuItemOptimizeWith;

        private ToolStripSeparator toolStripSeparator1;

        public ColumnContextMenu(ColumnCollection owner, int columnIndex)
        {
            this.owner = owner;
            this.columnIndex = columnIndex;

            // InitializeComponent reads owner through Instrument, so both fields are assigned
            // before it runs; InitMenu then needs the items InitializeComponent creates.
            this.InitializeComponent();

            this.InitMenu();
        }

        /// <summary>
        /// Null when owner is null; the optimize handlers test for null before use.
        /// </summary>
        private MultiVarArray Instrument => this.owner?.VariableArray;

        /// <summary>
        /// Runs the insert and the three label settings inside one UpdateLock scope, which the
        /// using block releases even if a step throws. The column is read back from the same index
        /// after Insert, and if it is not a LabelColumn the settings are skipped.
        /// </summary>
        private void AddLabelColumn(string text, string header)
        {
            using (new UpdateLock(this.owner.VariableArray))
            {
                this.owner.Insert(this.columnIndex, ColumnTypes.Label);
                LabelColumn column = this.owner[this.columnIndex] as LabelColumn;
                if (column != null)
                {
                    column.Label = text;
                    column.PromoteLabelToCells();
                    column.Header.Text = header;
                }
            }
        }

        /// <summary>
        /// Optimize is enabled only when VisualizationFeatures.Full is true and, if there is an
        /// InstrumentRoot, its layout is not locked; with no InstrumentRoot only the feature flag
        /// decides.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColumnContextMenu));
            this.toolStripMenuItemDeleteColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemColumn = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddValueCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddRangeCheckCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddMinMaxCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddIndicatorCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddVarNameCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddUnitCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddVarPathCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddVarOriginPathCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddVarLimitsCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddVarBlockCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddDeviceCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddDataTypeCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddConversionModeCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddDisplayModeCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddUnitDisplayModeCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAddLabelCol = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemConfigure = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOptimize = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOptimizeWith = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOptimizeHeight = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemOptimizeSize = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // m_toolStripMenuItemDeleteColumn
            // 
            this.toolStripMenuItemDeleteColumn.Name = "toolStripMenuItemDeleteColumn";
            resources.ApplyResources(this.toolStripMenuItemDeleteColumn, "m_toolStripMenuItemDeleteColumn");
            // 
            // m_toolStripMenuItemColumn
            // 
            this.toolStripMenuItemColumn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                  this.toolStripMenuItemDeleteColumn,
                                  this.toolStripMenuItemAdd,
                                  this.toolStripMenuItemConfigure});
            this.toolStripMenuItemColumn.Name = "toolStripMenuItemColumn";
            this.toolStripMenuItemColumn.Enabled = VisualizationFeatures.Full;
            resources.ApplyResources(this.toolStripMenuItemColumn, "m_toolStripMenuItemColumn");
            // 
            // m_toolStripMenuItemAdd
            // 
            this.toolStripMenuItemAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                this.toolStripMenuItemAddValueCol,
                                this.toolStripMenuItemAddRangeCheckCol,
                                this.toolStripMenuItemAddMinMaxCol,
                                this.toolStripMenuItemAddIndicatorCol,
                                this.toolStripMenuItemAddVarNameCol,
                                this.toolStripMenuItemAddUnitCol,
                                this.toolStripMenuItemAddVarPathCol,
                                this.toolStripMenuItemAddVarOriginPathCol,
                                this.toolStripMenuItemAddVarLimitsCol,
                                this.toolStripMenuItemAddVarBlockCol,
                                this.toolStripMenuItemAddDeviceCol,
                                this.toolStripMenuItemAddDataTypeCol,
                                this.toolStripMenuItemAddConversionModeCol,
                                this.toolStripMenuItemAddDisplayModeCol,
                                this.toolStripMenuItemAddUnitDisplayModeCol,
                                this.toolStripMenuItemAddLabelCol});
            this.toolStripMenuItemAdd.Name = "toolStripMenuItemAdd";
            resources.ApplyResources(this.toolStripMenuItemAdd, "m_toolStripMenuItemAdd");
            // 
            // m_toolStripMenuItemAddValueCol
            // 
            this.toolStripMenuItemAddValueCol.Name = "toolStripMenuItemAddValueCol";
            resources.ApplyResources(this.toolStripMenuItemAddValueCol, "m_toolStripMenuItemAddValueCol");
            // 
            // m_toolStripMenuItemAddRangeCheckCol
            // 
            this.toolStripMenuItemAddRangeCheckCol.Name = "toolStripMenuItemAddRangeCheckCol";
            resources.ApplyResources(this.toolStripMenuItemAddRangeCheckCol, "m_toolStripMenuItemAddRangeCheckCol");
            // 
            // m_toolStripMenuItemAddMinMaxCol
            // 
            this.toolStripMenuItemAddMinMaxCol.Name = "toolStripMenuItemAddMinMaxCol";
            resources.ApplyResources(this.toolStripMenuItemAddMinMaxCol, "m_toolStripMenuItemAddMinMaxCol");
            // 
            // m_toolStripMenuItemAddIndicatorCol
            // 
            this.toolStripMenuItemAddIndicatorCol.Name = "toolStripMenuItemAddIndicatorCol";
            resources.ApplyResources(this.toolStripMenuItemAddIndicatorCol, "m_toolStripMenuItemAddIndicatorCol");
            // 
            // m_toolStripMenuItemAddVarNameCol
            // 
            this.toolStripMenuItemAddVarNameCol.Name = "toolStripMenuItemAddVarNameCol";
            resources.ApplyResources(this.toolStripMenuItemAddVarNameCol, "m_toolStripMenuItemAddVarNameCol");
            // 
            // m_toolStripMenuItemAddUnitCol
            // 
            this.toolStripMenuItemAddUnitCol.Name = "toolStripMenuItemAddUnitCol";
            resources.ApplyResources(this.toolStripMenuItemAddUnitCol, "m_toolStripMenuItemAddUnitCol");
            // 
            // m_toolStripMenuItemAddVarPathCol
            // 
            this.toolStripMenuItemAddVarPathCol.Name = "toolStripMenuItemAddVarPathCol";
            resources.ApplyResources(this.toolStripMenuItemAddVarPathCol, "m_toolStripMenuItemAddVarPathCol");
            // 
            // m_toolStripMenuItemAddVarOriginPathCol
            // 
            this.toolStripMenuItemAddVarOriginPathCol.Name = "toolStripMenuItemAddVarOriginPathCol";
            resources.ApplyResources(this.toolStripMenuItemAddVarOriginPathCol, "m_toolStripMenuItemAddVarOriginPathCol");
            // 
            // m_toolStripMenuItemAddVarLimitsCol
            // 
            this.toolStripMenuItemAddVarLimitsCol.Name = "toolStripMenuItemAddVarLimitsCol";
            resources.ApplyResources(this.toolStripMenuItemAddVarLimitsCol, "m_toolStripMenuItemAddVarLimitsCol");
            // 
            // m_toolStripMenuItemAddVarBlockCol
            // 
            this.toolStripMenuItemAddVarBlockCol.Name = "toolStripMenuItemAddVarBlockCol";
            resources.ApplyResources(this.toolStripMenuItemAddVarBlockCol, "m_toolStripMenuItemAddVarBlockCol");
            // 
            // m_toolStripMenuItemAddDeviceCol
            // 
            this.toolStripMenuItemAddDeviceCol.Name = "toolStripMenuItemAddDeviceCol";
            resources.ApplyResources(this.toolStripMenuItemAddDeviceCol, "m_toolStripMenuItemAddDeviceCol");
            // 
            // m_toolStripMenuItemAddDataTypeCol
            // 
            this.toolStripMenuItemAddDataTypeCol.Name = "toolStripMenuItemAddDataTypeCol";
            resources.ApplyResources(this.toolStripMenuItemAddDataTypeCol, "m_toolStripMenuItemAddDataTypeCol");
            // 
            // m_toolStripMenuItemAddConversionModeCol
            // 
            this.toolStripMenuItemAddConversionModeCol.Name = "toolStripMenuItemAddConversionModeCol";
            resources.ApplyResources(this.toolStripMenuItemAddConversionModeCol, "m_toolStripMenuItemAddConversionModeCol");
            // 
            // m_toolStripMenuItemAddDisplayModeCol
            // 
            this.toolStripMenuItemAddDisplayModeCol.Name = "toolStripMenuItemAddDisplayModeCol";
            resources.ApplyResources(this.toolStripMenuItemAddDisplayModeCol, "m_toolStripMenuItemAddDisplayModeCol");
            // 
            // m_toolStripMenuItemAddUnitDisplayModeCol
            // 
            this.toolStripMenuItemAddUnitDisplayModeCol.Name = "toolStripMenuItemAddUnitDisplayModeCol";
            resources.ApplyResources(this.toolStripMenuItemAddUnitDisplayModeCol, "m_toolStripMenuItemAddUnitDisplayModeCol");
            // 
            // m_toolStripMenuItemAddLabelCol
            // 
            this.toolStripMenuItemAddLabelCol.Name = "toolStripMenuItemAddLabelCol";
            resources.ApplyResources(this.toolStripMenuItemAddLabelCol, "m_toolStripMenuItemAddLabelCol");
            // 
            // m_toolStripMenuItemConfigure
            // 
            this.toolStripMenuItemConfigure.Name = "toolStripMenuItemConfigure";
            resources.ApplyResources(this.toolStripMenuItemConfigure, "m_toolStripMenuItemConfigure");

            bool isOptimizable = VisualizationFeatures.Full;
            InstrumentRoot instrument = this.Instrument.Instrument;
            if (instrument != null)
            {
                isOptimizable = isOptimizable && !instrument.IsLayoutLocked;
            }
            // 
            // m_toolStripMenuItemOptimize
            // 
            this.toolStripMenuItemOptimize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                          this.toolStripMenuItemOptimizeWith,
                                          this.toolStripMenuItemOptimizeHeight,
                                          this.toolStripSeparator1,
                                          this.toolStripMenuItemOptimizeSize});
            this.toolStripMenuItemOptimize.Name = "toolStripMenuItemOptimize";
            this.toolStripMenuItemOptimize.Enabled = isOptimizable;
            resources.ApplyResources(this.toolStripMenuItemOptimize, "m_toolStripMenuItemOptimize");
            // 
            // m_toolStripMenuItemOptimizeWith
            // 
            this.toolStripMenuItemOptimizeWith.Name = "toolStripMenuItemOptimizeWith";
            resources.ApplyResources(this.toolStripMenuItemOptimizeWith, "m_toolStripMenuItemOptimizeWith");
            // 
            // m_toolStripMenuItemOptimizeHeight
            // 
            this.toolStripMenuItemOptimizeHeight.Name = "toolStripMenuItemOptimizeHeight";
            resources.ApplyResources(this.toolStripMenuItemOptimizeHeight, "m_toolStripMenuItemOptimizeHeight");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_toolStripMenuItemOptimizeSize
            // 
            this.toolStripMenuItemOptimizeSize.Name = "toolStripMenuItemOptimizeSize";
            resources.ApplyResources(this.toolStripMenuItemOptimizeSize, "m_toolStripMenuItemOptimizeSize");
            // 
            // ColumnContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                  this.toolStripMenuItemColumn,
                                  this.toolStripMenuItemOptimize});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private void InitMenu()
        {
            // Each index counts the separators already inserted. The separator at 4 goes before
            // variable name, the one at 11 lands before device (shifted from 10), and the one at
            // 15 lands before display mode. Reordering the items in InitializeComponent moves
            // these breaks.
            this.toolStripMenuItemAdd.DropDownItems.Insert(4, new ToolStripSeparator());
            this.toolStripMenuItemAdd.DropDownItems.Insert(11, new ToolStripSeparator());
            this.toolStripMenuItemAdd.DropDownItems.Insert(15, new ToolStripSeparator());
            this.toolStripMenuItemDeleteColumn.Click += this.OnDeleteColumn;
            this.toolStripMenuItemConfigure.Click += this.OnConfigureColumn;
            this.toolStripMenuItemAddValueCol.Click += this.OnAddValueColumn;
            this.toolStripMenuItemAddRangeCheckCol.Click += this.OnAddRangeCheckColumn;
            this.toolStripMenuItemAddMinMaxCol.Click += this.OnAddMinMaxColumn;
            this.toolStripMenuItemAddIndicatorCol.Click += this.OnAddIndicatorColumn;
            this.toolStripMenuItemAddVarNameCol.Click += this.OnAddVariableNameColumn;
            this.toolStripMenuItemAddVarPathCol.Click += this.OnAddVariablePathColumn;
            this.toolStripMenuItemAddVarBlockCol.Click += this.OnAddVariableBlockColumn;
            this.toolStripMenuItemAddUnitCol.Click += this.OnAddUnitColumn;
            this.toolStripMenuItemAddUnitDisplayModeCol.Click += this.OnAddUnitDisplayModeColumn;
            this.toolStripMenuItemAddConversionModeCol.Click += this.OnAddConversionModeColumn;
            this.toolStripMenuItemAddLabelCol.Click += this.OnAddLabelColumn;
            this.toolStripMenuItemAddDisplayModeCol.Click += this.OnAddDisplayModeColumn;
            this.toolStripMenuItemAddDataTypeCol.Click += this.OnAddDataTypeColumn;
            this.toolStripMenuItemAddDeviceCol.Click += this.OnAddDeviceColumn;
            this.toolStripMenuItemAddVarOriginPathCol.Click += this.OnAddVariableOriginPathColumn;
            this.toolStripMenuItemAddVarLimitsCol.Click += this.OnAddVariableLimitsColumn;


            // With an index of Count or more there is no column to remove, so delete is disabled;
            // both providers in this code pass Count.
            if (this.owner.Count <= this.columnIndex)
            {
                this.toolStripMenuItemDeleteColumn.Enabled = false;
            }

            this.toolStripMenuItemOptimizeHeight.Click += this.ToolStripMenuItemOptimizeHeightClick;
            this.toolStripMenuItemOptimizeSize.Click += this.ToolStripMenuItemOptimizeSizeClick;
            this.toolStripMenuItemOptimizeWith.Click += this.ToolStripMenuItemOptimizeWithClick;
        }

        /// <summary>
        /// This handler and the other template handlers pass a placeholder string as the label and
        /// a header from resources.
        /// </summary>
        private void OnAddConversionModeColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%MODE%}", Properties.Resources.ConversionModeColumnHeader);
        }

        private void OnAddDataTypeColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%DATATYPE%}", Properties.Resources.DataTypeColumnHeader);
        }

        private void OnAddDeviceColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%DEVICE%}", Properties.Resources.DeviceColumnHeader);
        }

        private void OnAddDisplayModeColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%DISPLAYMODE%}", Properties.Resources.DisplayModeColumnHeader);
        }

        private void OnAddIndicatorColumn(object sender, System.EventArgs e)
        {
            // Typed columns are inserted without UpdateLock and with no label or header setup.
            this.owner.Insert(this.columnIndex, ColumnTypes.Indicator);
        }

        private void OnAddLabelColumn(object sender, System.EventArgs e)
        {
            // An empty template leaves the new label column with no text, only its header.
            this.AddLabelColumn(string.Empty, Properties.Resources.LabelColumnHeader);
        }

        private void OnAddMinMaxColumn(object sender, System.EventArgs e)
        {
            this.owner.Insert(this.columnIndex, ColumnTypes.MinMax);
        }

        private void OnAddRangeCheckColumn(object sender, System.EventArgs e)
        {
            this.owner.Insert(this.columnIndex, ColumnTypes.RangeCheck);
        }

        private void OnAddUnitColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%UNIT%}", Properties.Resources.UnitColumnHeader);
        }

        private void OnAddUnitDisplayModeColumn(object sender, System.EventArgs e)
        {
            // Combines two placeholders under the same header as the plain unit column.
            this.AddLabelColumn("{%UNIT%}{%DISPLAYMODESOURCE%}", Properties.Resources.UnitColumnHeader);
        }

        private void OnAddValueColumn(object sender, System.EventArgs e)
        {
            this.owner.Insert(this.columnIndex, ColumnTypes.Value);
        }

        private void OnAddVariableBlockColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%BLOCK%}", Properties.Resources.VariableColumnHeader);
        }

        private void OnAddVariableLimitsColumn(object sender, System.EventArgs e)
        {
            // The two limit placeholders share one label, joined by a literal separator.
            this.AddLabelColumn("{%MINWEAKLIMIT%} | {%MAXWEAKLIMIT%}", Properties.Resources.VariableLimitColumnHeader);
        }

        private void OnAddVariableNameColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%VARIABLE%}", Properties.Resources.VariableColumnHeader);
        }

        private void OnAddVariableOriginPathColumn(object sender, System.EventArgs e)
        {
            // Unlike the other handlers, this one passes a literal header string rather than a
            // resource.
            this.AddLabelColumn("{%ORIGINPATH%}", "Variable Origin Path");
        }

        private void OnAddVariablePathColumn(object sender, System.EventArgs e)
        {
            this.AddLabelColumn("{%PATH%}", Properties.Resources.VariableColumnHeader);
        }

        private void OnConfigureColumn(object sender, System.EventArgs e)
        {
            // The dialog is modal and centered over the array control, which serves both as the
            // dialog's data and as its owner window.
            ConfigureColumnsDialog dialog = new ConfigureColumnsDialog(this.owner.VariableArray)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            dialog.ShowDialog(this.owner.VariableArray);
        }

        private void OnDeleteColumn(object sender, System.EventArgs e)
        {
            // Reached only when the index named an existing column, because InitMenu disables this
            // item otherwise.
            this.owner.RemoveAt(this.columnIndex);
        }

        private void ToolStripMenuItemOptimizeHeightClick(object sender, System.EventArgs e)
        {
            this.Instrument?.OptimizeInstrumentHeight();
        }

        private void ToolStripMenuItemOptimizeSizeClick(object sender, System.EventArgs e)
        {
            if (this.Instrument == null)
            {
                return;
            }

            // Height, then width, then height again; the check above turns the whole sequence into
            // a no-op when there is no instrument.
            this.Instrument.OptimizeInstrumentHeight();
            this.Instrument.OptimizeInstrumentWidth();
            this.Instrument.OptimizeInstrumentHeight();
        }

        private void ToolStripMenuItemOptimizeWithClick(object sender, System.EventArgs e)
        {
            this.Instrument?.OptimizeInstrumentWidth();
        }
    }
}
