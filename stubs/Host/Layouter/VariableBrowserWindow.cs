// Stand-in for the host framework: the host's variable browser beside a layout. It lists the
// variables of the platform that the layout's access manager serves; dragging selected entries
// gives the variable drag data that instruments take on a drop.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.DragAndDrop;

namespace torneTec.Visualization.Layouter
{
    public class VariableBrowserWindow : Form
    {
        private readonly LayoutWindow layout;

        public VariableBrowserWindow(LayoutWindow layout)
        {
            this.layout = layout;
            this.Text = "Variables";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ClientSize = new Size(320, 300);
            this.View.Columns.Add("Path", 200);
            this.View.Columns.Add("Kind", 110);
            this.View.ItemDrag += this.View_ItemDrag;
            this.Controls.Add(this.View);
        }

        public ListView View { get; } = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false };

        /// <summary>Lists the platform's variables with path and kind.</summary>
        public void ShowVariables()
        {
            VariablePlatform platform = (this.layout.ClientComponents.GetClientComponent<IVaVariableAccessManager>() as VariableAccessManager ?? VariableAccessManager.Default).Platform;
            this.View.Items.Clear();
            foreach (PlatformVariable variable in platform.Variables.OrderBy(v => v.Path))
            {
                this.View.Items.Add(new ListViewItem(new[] { variable.Path, variable.VariableCharacteristics.ToString().Substring(2) }) { Tag = variable });
            }
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            this.ShowVariables();
        }

        /// <summary>Drags the selected variables (with the left or right button) as the host's browser does.</summary>
        private void View_ItemDrag(object sender, ItemDragEventArgs e)
        {
            IVaVariableInfo[] variables = this.View.SelectedItems.Cast<ListViewItem>().Select(i => (IVaVariableInfo)i.Tag).ToArray();
            if (variables.Length > 0)
            {
                this.View.DoDragDrop(VariableDragData.Create(variables), DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }
    }
}
