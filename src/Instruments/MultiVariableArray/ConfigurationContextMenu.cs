/*
 * Shows a context menu with one configure entry for an IConfigurable object. Clicking the entry
 * calls Configure on that object. For the duration of that call a handler is attached to the
 * array's FocusedCellTypeChanged event, and it copies the array's focused element into the object
 * when the object is a CellHolder.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {
  using System;
  using System.Windows.Forms;

  class ConfigurationContextMenu: ContextMenuStrip {
    public
    ConfigurationContextMenu(IConfigurable configurable, string captionText, MultiVarArray mVA) {
      m_configurable = configurable;
      m_captionText = captionText;
      m_MVA = mVA;

      InitializeComponent();
      InitMenu();
    }

    void
    InitMenu() {
      m_toolStripMenuItemConfigure.Click +=
        new System.EventHandler(m_toolStripMenuItemConfigure_Click);

      // An empty caption keeps the item text taken from the resources, and a non-empty one gets
      // "..." appended.
      if (m_captionText != string.Empty) {
        m_toolStripMenuItemConfigure.Text = m_captionText + "...";
      }

      // A non-configurable object leaves the menu with no items at all.
      if (!m_configurable.IsConfigurable()) {
        this.Items.Clear();
      }
    }

    /// <summary>
    /// The single item is enabled only when VisualizationFeatures.Full is true.
    /// </summary>
    void
    InitializeComponent() {
      System.ComponentModel.ComponentResourceManager mgr =
        new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationContextMenu));
      this.m_toolStripMenuItemConfigure = new System.Windows.Forms.ToolStripMenuItem();
      this.SuspendLayout();
      // 
      // m_toolStripMenuItemConfigure
      //
      this.m_toolStripMenuItemConfigure.Name = "m_toolStripMenuItemConfigure";
      this.m_toolStripMenuItemConfigure.Enabled = VisualizationFeatures.Full;
      mgr.ApplyResources(this.m_toolStripMenuItemConfigure, "m_toolStripMenuItemConfigure");
      // 
      // ConfigurationContextMenu
      //
      this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		                    this.m_toolStripMenuItemConfigure});
      mgr.ApplyResources(this, "$this");
      this.ResumeLayout(false);
    }

    private readonly MultiVarArray m_MVA;
    private readonly string m_captionText;
    private readonly IConfigurable m_configurable;

    void
    Mva_FocusedCellTypeChanged(object sender, EventArgs e) {
      if (m_MVA != null) {
        CellHolder holder = m_configurable as CellHolder;
        if (holder != null) {
          holder.FocusedCellInternal = m_MVA.FocusedElement;
        }
      }
    }

    private void
    m_toolStripMenuItemConfigure_Click(object sender, System.EventArgs e) {
      // The handler is attached only around Configure, so cell-type changes outside that call do
      // not reach the holder.
      if (m_MVA != null) {
        m_MVA.FocusedCellTypeChanged += Mva_FocusedCellTypeChanged;
      }

      m_configurable.Configure();

      if (m_MVA != null) {
        m_MVA.FocusedCellTypeChanged -= Mva_FocusedCellTypeChanged;
      }
    }

    private System.Windows.Forms.ToolStripMenuItem m_toolStripMenuItemConfigure;
  }
}
