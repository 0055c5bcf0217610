/*
 * An empty context menu for the header root cell, holding only the resources applied to the strip
 * itself.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class HeaderRootCellContextMenu : ContextMenuStrip
    {
        public HeaderRootCellContextMenu()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HeaderRootCellContextMenu));
            this.SuspendLayout();
            // 
            // HeaderRootCellContextMenu
            // 
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
