using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using System;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// This class implements a <see cref="ContextMenu"/>for a configuration object of a <see cref="MultiVarArray"/> instance.
    /// </summary>
    internal class MultipleSelectionRowContextMenu : ContextMenuStrip
    {
        #region Attributes

        /// <summary>
        /// Reference to the <see cref="MultiVarArray"/> instance the configuration belong to.
        /// </summary>
        private readonly MultiVarArray variableArray;

        /// <summary>
        /// Menu item to delete the selected rows.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemDelete;

        /// <summary>
        /// Menu item holding the highlighting settings.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemHighlighted;

        /// <summary>
        /// Menu item to edit the highlighting colors.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemHighlightedColors;

        /// <summary>
        /// Menu item to switch highlighting on or off.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemHighlightedEnabled;

        /// <summary>
        /// Top level menu item for the rows.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemRows;

        /// <summary>
        /// Menu item to configure the variables of the selected rows.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemVariables;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor for concrete context menu for a multiple selection of <see cref="Row"/> instances.
        /// </summary>
        /// <param name="mva">
        /// Instance of <see cref="MultiVarArray"/> the <see cref="Row"/> instances belong to.
        /// </param>
        public MultipleSelectionRowContextMenu(MultiVarArray mva)
        {
            // Keep reference to owner
            variableArray = mva;
            // Initialize UI
            InitializeComponent();
            // Runs after InitializeComponent because it clears and retitles the items that call
            // creates; reversing the order would hit null fields.
            InitMenu();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns all all <see cref="Row"/> elements that are currently selected.
        /// </summary>
        /// <returns>
        /// Array with <see cref="Row"/> elements that are currently selected. If non were elected - the array will be empty.
        /// </returns>
        private Row[] GetSelectedRows()
        {
            // Get the current row collection
            RowCollection rows = variableArray.Rows;
            // Get just the selected rows
            Row[] selectedRows = new Row[rows.Count(row => row.IsSelected)];

            // Loop throug all row to extract the selected ones
            int i = 0;
            // The array is sized by a first pass over the same filter, so it holds exactly the
            // selected rows in collection order; with none selected it is empty, never null.
            foreach (Row row in rows.Where(row => row.IsSelected))
            {
                selectedRows[i] = row;
                // The index stays in step with the filtered sequence, so every slot of the array
                // is filled.
                ++i;
            }

            return selectedRows;
        }

        /// <summary>
        /// Initializing the <see cref="MultipleSelectionRowContextMenu"/> and all its <see cref="ToolStripItem"/> parts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleSelectionRowContextMenu));
            this.toolStripMenuItemRows = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHighlighted = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHighlightedEnabled = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHighlightedColors = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemVariables = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // toolStripMenuItemRows
            // 
            this.toolStripMenuItemRows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDelete,
            this.toolStripMenuItemHighlighted,
            this.toolStripMenuItemVariables});
            this.toolStripMenuItemRows.Name = "toolStripMenuItemRows";
            resources.ApplyResources(this.toolStripMenuItemRows, "m_toolStripMenuItemRows");
            // 
            // toolStripMenuItemDelete
            // 
            this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
            resources.ApplyResources(this.toolStripMenuItemDelete, "m_toolStripMenuItem_Delete");
            // 
            // toolStripMenuItemHighlighted
            // 
            this.toolStripMenuItemHighlighted.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemHighlightedEnabled,
            this.toolStripMenuItemHighlightedColors});
            this.toolStripMenuItemHighlighted.Name = "toolStripMenuItemHighlighted";
            resources.ApplyResources(this.toolStripMenuItemHighlighted, "m_toolStripMenuItemHighlighted");
            // 
            // toolStripMenuItemHighlightedEnabled
            // 
            this.toolStripMenuItemHighlightedEnabled.Name = "toolStripMenuItemHighlightedEnabled";
            resources.ApplyResources(this.toolStripMenuItemHighlightedEnabled, "m_toolStripMenuItemHighlightedEnabled");
            // 
            // toolStripMenuItemHighlightedColors
            // 
            this.toolStripMenuItemHighlightedColors.Name = "toolStripMenuItemHighlightedColors";
            resources.ApplyResources(this.toolStripMenuItemHighlightedColors, "m_toolStripMenuItemHighlightedColors");
            // 
            // toolStripMenuItemVariables
            // 
            this.toolStripMenuItemVariables.Name = "toolStripMenuItemVariables";
            resources.ApplyResources(this.toolStripMenuItemVariables, "m_toolStripMenuItemVariables");
            // 
            // MultipleSelectionRowContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRows});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initialize all <see cref="ToolStripMenuItem"/> instances of one <see cref="Row"/> element.
        /// </summary>
        private void InitMenu()
        {
            // If the full version is not available - we'll remove all editing features
            if (!VisualizationFeatures.Full)
            {
                // Without the full feature set the submenu is emptied and disabled, yet the
                // handlers below are still attached to the detached items; they simply can never
                // be clicked.
                this.toolStripMenuItemRows.DropDownItems.Clear();
                this.toolStripMenuItemRows.Enabled = false;
            }

            // Handle Change of menu items for single selection - set according text
            if (GetSelectedRows().Length == 1)
            {
                // The selection is read once here at construction, so the menu text reflects the
                // selection at the moment the menu was built, not when it is shown later.
                this.toolStripMenuItemRows.Text = Resources.SingleRowContextMenuText;
            }

            // Register event handler
            this.toolStripMenuItemDelete.Click += OnDeleteSelectedRows;
            // All handlers re-read the selection when clicked instead of caching it, so they act
            // on the rows selected at click time.
            this.toolStripMenuItemHighlightedEnabled.Click += OnHighlightedEnabled;
            this.toolStripMenuItemHighlightedColors.Click += OnHighlightedColors;
            this.toolStripMenuItemVariables.Click += ToolStripMenuItemVariablesClick;

            // Get check state of highlighting - if every selected row is highlighted
            bool highlighted = GetSelectedRows().All(row => row.UseCustomColors);
            // Checked only when every selected row uses custom colors; a mixed selection, or one
            // with a single unhighlighted row, shows unchecked. An empty selection shows checked,
            // because All is true on an empty sequence.
            this.toolStripMenuItemHighlightedEnabled.Checked = highlighted;
        }

        /// <summary>
        /// Delete all selected <see cref="Row"/> instances from the <see cref="MultiVarArray"/>.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments object.</param>
        private void OnDeleteSelectedRows(object sender, EventArgs e)
        {
            // Fire event before we start to delete something - customizables can get ready
            variableArray.FireMultiDeleteStarts();

            // Lock updates of the variable array while deleting
            using (UpdateLock updateLock = new UpdateLock(variableArray))
            {
                // The selection is taken inside the lock and copied to an array before any Delete
                // call, so removing rows cannot disturb the enumeration.
                Row[] selectedRows = GetSelectedRows();

                // Delete all selected rows resp. its variables
                foreach (Row row in selectedRows)
                {
                    // The multi-delete start and end events bracket the whole locked block, so
                    // listeners see one deletion run, not one event per row.
                    row.Delete();
                }
            }

            // Finished deletion
            variableArray.FireMultiDeleteEnded();
        }

        /// <summary>
        /// Show a property grid for the selected rows and change their color settings.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments object.</param>
        private void OnHighlightedColors(object sender, EventArgs e)
        {
            // Get means to handle color properties and use it for PropertyGrid
            Row[] selectedRows = GetSelectedRows();
            // Each selected row gets its own color view, in the same order as the selection, so
            // the property grid can edit all of them together.
            object[] configObjects = new object[selectedRows.Length];

            int i = 0;
            foreach (Row itemRow in selectedRows)
            {
                configObjects[i] = new RowColorPropertyGridView(itemRow);
                ++i;
            }

            // Set multi config object to variable array
            variableArray.ConfigureObjects(configObjects, Resources.HighlightColors);
        }

        /// <summary>
        /// Change highlighting of selected <see cref="Row"/> instances.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments object.</param>
        private void OnHighlightedEnabled(object sender, EventArgs e)
        {
            // Every row receives the inverse of the menu check state, not the inverse of its own
            // value. A mixed selection shows unchecked, so clicking turns highlighting on for all
            // rows; a fully highlighted selection turns it off for all.
            foreach (Row itemRow in GetSelectedRows())
            {
                // Flip highlighting and set it for every item row
                itemRow.UseCustomColors = !toolStripMenuItemHighlightedEnabled.Checked;
            }
        }

        /// <summary>
        /// Configures the variables of the selected <see cref="Row"/> instances.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments object.</param>
        private void ToolStripMenuItemVariablesClick(object sender, EventArgs e)
        {
            // GetSelectedRows never returns null, so the check below never fires; an empty
            // selection still reaches ConfigureObjects with an empty array.
            Row[] selectedRows = GetSelectedRows();
            if (selectedRows == null)
            {
                return;
            }

            // Get the variable managers of the selected variable rows
            object[] varManagers = selectedRows.OfType<VariableRow>()
                .Select(variableRow => variableRow.VariableManager)
                .Cast<object>()
                .ToArray();

            // Removing '&' drops the mnemonic marker from the menu text, so the plain caption can
            // serve as the configuration title. For example "&Variables" becomes "Variables".
            string menuText = toolStripMenuItemVariables?.Text?.Replace("&", string.Empty);

            // Delegate configuration to the variable array
            variableArray.ConfigureObjects(varManagers, menuText);
        }

        #endregion Methods
    }
}
