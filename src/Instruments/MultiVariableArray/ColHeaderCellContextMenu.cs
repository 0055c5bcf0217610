/*
 * A one-item context menu for a column header cell. Clicking the item asks the IColumn given at
 * construction to maximize its column width, and the item is enabled only when
 * VisualizationFeatures.Full is true.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class ColHeaderCellContextMenu : ContextMenuStrip
    {
        #region Fields

        private readonly IColumn owner;

        private ToolStripMenuItem toolStripMenuItemMaximizeWidth;

        #endregion

        #region Constructors and Destructors

        public ColHeaderCellContextMenu(IColumn owner)
        {
            this.owner = owner;

            this.InitializeComponent();

            // Must run after InitializeComponent, which creates the item this subscribes to.
            this.InitMenu();
        }

        #endregion

        #region Methods

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColHeaderCellContextMenu));
            toolStripMenuItemMaximizeWidth = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // m_toolStripMenuItemMaximizeWidth
            // 
            toolStripMenuItemMaximizeWidth.Name = "toolStripMenuItemMaximizeWidth";
            toolStripMenuItemMaximizeWidth.Enabled = VisualizationFeatures.Full;
            resources.ApplyResources(toolStripMenuItemMaximizeWidth, "m_toolStripMenuItemMaximizeWidth");
            // 
            // ColHeaderCellContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemMaximizeWidth});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private void InitMenu()
        {
            this.toolStripMenuItemMaximizeWidth.Click += this.OnMaximizeColumnWidth;
        }

        private void OnMaximizeColumnWidth(object sender, System.EventArgs e)
        {
            this.owner.MaximizeColumnWidth();
        }
        #endregion
    }
}
