/*
 * Provides a drop-down list editor. When created it registers itself as the array's active editing
 * control, and once its window exists it takes focus and opens its list. Losing focus deletes it:
 * DeleteControl raises ControlDeleted before hiding and disposing, so handlers still receive a
 * live control.
 */
using System.Windows.Forms;
using torneTec.Visualization.Instruments.VariableVisualization;

namespace torneTec.Visualization.Instruments.MultiVariableArray;

internal class ComboBoxControl : ComboBox, IEditingControl
{
    private readonly ErrorProvider errorProvider;

    public event EventHandler ControlDeleted;

    public void DeleteControl()
    {
        ControlDeleted?.Invoke(this, EventArgs.Empty);

        Hide();
        Dispose();
    }

    public ComboBoxControl(SelectionBoxValueCell owningCell)
    {
        owningCell.VariableArray.ActiveEditingControl = this;

        errorProvider = new ErrorProvider();
        errorProvider.SetIconAlignment(this, ErrorIconAlignment.MiddleRight);
        errorProvider.SetIconPadding(this, -15);

        TextChanged += OnTextChanged;

        DropDownStyle = ComboBoxStyle.DropDownList;

        Items.Add("Hallo1");
        Items.Add("Hallo2");
        Items.Add("Hallo3");
        Items.Add("Hallo4");
        Items.Add("Hallo5");

        SelectedIndex = 1;
    }

    protected override void OnCreateControl()
    {
        base.OnCreateControl();

        Focus();
        DroppedDown = true;
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);

        DeleteControl();
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
        // Any text change clears the error icon shown next to the control.
        errorProvider.SetError(this, string.Empty);
    }
}
