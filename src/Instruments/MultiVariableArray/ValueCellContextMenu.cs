using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using System;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents the context menu for a value cell
    /// </summary>
    internal class ValueCellContextMenu : ContextMenuStrip
    {
        #region Attributes

        /// <summary>
        /// The value cell's representation as interface implementation.
        /// </summary>
        private readonly IValueCellTypeAccess owner;

        /// <summary>
        /// Menu item for the alphanumeric display cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemAlphaNumericDisplay;

        /// <summary>
        /// Menu item for the alphanumeric input cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemAlphaNumericInput;

        /// <summary>
        /// Menu item for the bar cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemBar;

        /// <summary>
        /// Menu item for the bitfield editor cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemBitfieldEditor;

        /// <summary>
        /// Top level menu item for the cell types.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemCellType;

        /// <summary>
        /// Menu item for the check button cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemCheckButton;

        /// <summary>
        /// Menu item for the LED cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemLED;

        /// <summary>
        /// Menu item for the on/off button cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemOnOffButton;

        /// <summary>
        /// Menu item for the push button cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemPushButton;

        /// <summary>
        /// Menu item for the slider cell type.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItemSlider;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructor for value cell / multi <see cref="Row" /> instances.
        /// </summary>
        /// <param name="owner">
        /// The value cell's representation as interface implementation.
        /// </param>
        public ValueCellContextMenu(IValueCellTypeAccess owner) : base()
        {
            // Store parameters
            this.owner = owner;

            // Init UI
            this.InitializeComponent();
            // Runs after InitializeComponent, because it needs the items to exist before it can
            // attach handlers and tags.
            this.InitMenu();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initializing the <see cref="ValueCellContextMenu"/> and all its <see cref="ToolStripItem"/> parts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueCellContextMenu));
            this.toolStripMenuItemAlphaNumericInput = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAlphaNumericDisplay = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemBitfieldEditor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemLED = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemBar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSlider = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPushButton = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOnOffButton = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCheckButton = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemCellType = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // toolStripMenuItemAlphaNumericInput
            // 
            this.toolStripMenuItemAlphaNumericInput.Name = "toolStripMenuItemAlphaNumericInput";
            resources.ApplyResources(this.toolStripMenuItemAlphaNumericInput, "toolStripMenuItemAlphaNumericInput");
            // 
            // toolStripMenuItemAlphaNumericDisplay
            // 
            this.toolStripMenuItemAlphaNumericDisplay.Name = "toolStripMenuItemAlphaNumericDisplay";
            resources.ApplyResources(this.toolStripMenuItemAlphaNumericDisplay, "toolStripMenuItemAlphaNumericDisplay");
            // 
            // toolStripMenuItemBitfieldEditor
            // 
            this.toolStripMenuItemBitfieldEditor.Name = "toolStripMenuItemBitfieldEditor";
            resources.ApplyResources(this.toolStripMenuItemBitfieldEditor, "toolStripMenuItemBitfieldEditor");
            // 
            // toolStripMenuItemLED
            // 
            this.toolStripMenuItemLED.Name = "toolStripMenuItemLED";
            resources.ApplyResources(this.toolStripMenuItemLED, "toolStripMenuItemLED");
            // 
            // toolStripMenuItemBar
            // 
            this.toolStripMenuItemBar.Name = "toolStripMenuItemBar";
            resources.ApplyResources(this.toolStripMenuItemBar, "toolStripMenuItemBar");
            // 
            // toolStripMenuItemSlider
            // 
            this.toolStripMenuItemSlider.Name = "toolStripMenuItemSlider";
            resources.ApplyResources(this.toolStripMenuItemSlider, "toolStripMenuItemSlider");
            // 
            // toolStripMenuItemPushButton
            // 
            this.toolStripMenuItemPushButton.Name = "toolStripMenuItemPushButton";
            resources.ApplyResources(this.toolStripMenuItemPushButton, "toolStripMenuItemPushButton");
            // 
            // toolStripMenuItemOnOffButton
            // 
            this.toolStripMenuItemOnOffButton.Name = "toolStripMenuItemOnOffButton";
            resources.ApplyResources(this.toolStripMenuItemOnOffButton, "toolStripMenuItemOnOffButton");
            // 
            // toolStripMenuItemCheckButton
            // 
            this.toolStripMenuItemCheckButton.Name = "toolStripMenuItemCheckButton";
            resources.ApplyResources(this.toolStripMenuItemCheckButton, "toolStripMenuItemCheckButton");
            // 
            // toolStripMenuItemCellType
            // 
            this.toolStripMenuItemCellType.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemAlphaNumericInput,
            this.toolStripMenuItemAlphaNumericDisplay,
            this.toolStripMenuItemBitfieldEditor,
            this.toolStripMenuItemLED,
            this.toolStripMenuItemBar,
            this.toolStripMenuItemSlider,
            this.toolStripMenuItemPushButton,
            this.toolStripMenuItemOnOffButton,
            this.toolStripMenuItemCheckButton});
            this.toolStripMenuItemCellType.Name = "toolStripMenuItemCellType";
            resources.ApplyResources(this.toolStripMenuItemCellType, "m_toolStripMenuItemCellType");
            // 
            // ValueCellContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCellType});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initialize all <see cref="ToolStripMenuItem"/> instances of the <see cref="ValueCell"/>
        /// </summary>
        private void InitMenu()
        {
            // Register event handler ..
            this.toolStripMenuItemAlphaNumericInput.Click += OnCellTypeSelected;
            // All nine items share one handler; the Tag set below tells the handler which cell
            // type an item stands for.
            this.toolStripMenuItemAlphaNumericDisplay.Click += OnCellTypeSelected;
            this.toolStripMenuItemBitfieldEditor.Click += OnCellTypeSelected;
            this.toolStripMenuItemLED.Click += OnCellTypeSelected;
            this.toolStripMenuItemBar.Click += OnCellTypeSelected;
            this.toolStripMenuItemSlider.Click += OnCellTypeSelected;
            this.toolStripMenuItemPushButton.Click += OnCellTypeSelected;
            this.toolStripMenuItemOnOffButton.Click += OnCellTypeSelected;
            this.toolStripMenuItemCheckButton.Click += OnCellTypeSelected;

            // .. and save information for the receiver to identify the new cell type
            this.toolStripMenuItemAlphaNumericInput.Tag = new ValueCellTypeDescription(ValueCellTypes.Alphanumeric);
            // Every item in the drop-down must carry a ValueCellTypeDescription Tag, because the
            // check-state query casts each Tag without testing it. Adding an item without a Tag
            // throws here.
            this.toolStripMenuItemAlphaNumericDisplay.Tag = new ValueCellTypeDescription(ValueCellTypes.Display);
            this.toolStripMenuItemBitfieldEditor.Tag = new ValueCellTypeDescription(ValueCellTypes.Bitfield);
            this.toolStripMenuItemLED.Tag = new ValueCellTypeDescription(ValueCellTypes.LED);
            this.toolStripMenuItemBar.Tag = new ValueCellTypeDescription(ValueCellTypes.Bar);
            this.toolStripMenuItemSlider.Tag = new ValueCellTypeDescription(ValueCellTypes.Slider);
            this.toolStripMenuItemPushButton.Tag = new ValueCellTypeDescription(ValueCellTypes.PushButton);
            this.toolStripMenuItemOnOffButton.Tag = new ValueCellTypeDescription(ValueCellTypes.OnOffButton);
            this.toolStripMenuItemCheckButton.Tag = new ValueCellTypeDescription(ValueCellTypes.CheckButton);

            // Set check box and check status for menu items with current cell type
            IQueryable<ToolStripMenuItem> menuItems = this.toolStripMenuItemCellType.DropDownItems.Cast<ToolStripMenuItem>()
                .Where(item => ((ValueCellTypeDescription)(item.Tag)).CellType == this.owner.CellType)
                .AsQueryable<ToolStripMenuItem>();

            // The query runs lazily here and marks the item whose type matches the owner's current
            // cell type. If no item matches, for example SelectionBox, which has no menu item,
            // nothing is checked.
            foreach (ToolStripMenuItem itemMenu in menuItems)
            {
                // Checked and CheckState are both set. The check marks are only set when the menu
                // is built, never cleared, so the menu is expected to be rebuilt for each display.
                itemMenu.Checked = true;
                itemMenu.CheckState = CheckState.Checked;
            }
        }

        /// <summary>
        /// React on <see cref="ToolStripMenuItem"/> click - a new cell type was selected.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments.</param>
        private void OnCellTypeSelected(object sender, EventArgs e)
        {
            // The as-cast lets an item without a description Tag be ignored. The direct cast on
            // sender assumes the handler is only attached to ToolStripMenuItem instances.
            ValueCellTypeDescription cellTypeDescription = ((ToolStripMenuItem)sender).Tag as ValueCellTypeDescription;
            if (cellTypeDescription != null)
            {
                // Ask for changing the cell type
                this.owner.ChangeCellType(cellTypeDescription.CellType, false);
            }
        }

        #endregion Methods
    }
}
