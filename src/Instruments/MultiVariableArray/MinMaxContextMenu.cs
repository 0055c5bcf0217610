/*
 * A one-item context menu that forwards its click to the IResetProvider passed in. The handler is
 * attached inside InitializeComponent, so no wiring step follows construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal class MinMaxContextMenu : ContextMenuStrip
    {
        private readonly IResetProvider resetProvider;

        private ToolStripMenuItem resetMinMax;

        public MinMaxContextMenu(IResetProvider resetProvider)
        {
            this.resetProvider = resetProvider;

            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MinMaxContextMenu));
            this.resetMinMax = new ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // m_ResetMinMax
            // 
            this.resetMinMax.Name = "resetMinMax";
            resources.ApplyResources(this.resetMinMax, "m_ResetMinMax");
            this.resetMinMax.Click += this.OnResetMinMax;
            // 
            // MinMaxContextMenu
            // 
            this.Items.AddRange(new ToolStripItem[] {
                                          this.resetMinMax});
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private void OnResetMinMax(object sender, EventArgs e)
        {
            this.resetProvider.Reset();
        }
    }
}
