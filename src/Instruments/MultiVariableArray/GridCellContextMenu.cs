/*
 * A one-item context menu for grid cells; the item has no Click handler and is enabled only under
 * VisualizationFeatures.Full.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class GridCellContextMenu : ContextMenuStrip
    {
        #region Fields

        private ToolStripMenuItem toolStripMenuItemCell;

        #endregion

        public GridCellContextMenu()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GridCellContextMenu));
            this.toolStripMenuItemCell = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // m_toolStripMenuItemCell
            // 
            this.toolStripMenuItemCell.Name = "toolStripMenuItemCell";
            this.toolStripMenuItemCell.Enabled = VisualizationFeatures.Full;
            resources.ApplyResources(this.toolStripMenuItemCell, "m_toolStripMenuItemCell");
            // 
            // GridCellContextMenu
            // 
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                  this.toolStripMenuItemCell});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
    }
}
