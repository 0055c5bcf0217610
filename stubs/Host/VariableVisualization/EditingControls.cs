// Stand-in for the host framework: the editing controls a variable visualization opens.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.Visualization.Instruments.VariableVisualization
{
    /// <summary>
    /// Text editor: Enter writes the text through the variable manager, Escape cancels, losing the
    /// focus writes a changed text. It deletes itself afterwards.
    /// </summary>
    internal sealed class EditingTextBox : TextBox, IEditingControl
    {
        private readonly VariableVisualization owner;
        private readonly string initialText;
        private readonly bool startedByUser;
        private bool deleted;

        public EditingTextBox(VariableVisualization owner, string text, bool startedByUser)
        {
            this.owner = owner;
            this.initialText = text;
            this.startedByUser = startedByUser;
            Text = text;
        }

        public event EventHandler ControlDeleted;

        public void DeleteControl()
        {
            if (deleted)
            {
                return;
            }

            deleted = true;
            ControlDeleted?.Invoke(this, EventArgs.Empty);
            Hide();
            Parent = null;
            Dispose();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return HandleKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Key-down messages dispatched to the editor (the instrument forwards them) end here.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (HandleKey(e.KeyData))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }

            base.OnKeyDown(e);
        }

        private bool HandleKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Enter:
                    // A value the manager does not accept keeps the editor open.
                    if (!IsChanged || owner.WriteText(Text))
                    {
                        DeleteControl();
                    }
                    else
                    {
                        SelectAll();
                    }

                    return true;
                case Keys.Escape:
                    DeleteControl();
                    return true;
            }

            return false;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (deleted)
            {
                return;
            }

            if (IsChanged)
            {
                owner.WriteText(Text);
            }

            DeleteControl();
        }

        private bool IsChanged => startedByUser || Text != initialText;
    }

    /// <summary>Drop-down list editor: choosing an entry writes it; Escape or losing focus cancels.</summary>
    internal sealed class EditingComboBox : ComboBox, IEditingControl
    {
        private readonly VariableVisualization owner;
        private readonly bool dropDown;
        private bool deleted;

        public EditingComboBox(VariableVisualization owner, IEnumerable<string> choices, string currentText, bool dropDown)
        {
            this.owner = owner;
            this.dropDown = dropDown;
            DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (var choice in choices)
            {
                Items.Add(choice);
            }

            SelectedIndex = Items.IndexOf(currentText);
            SelectionChangeCommitted += OnSelectionChangeCommitted;
        }

        public event EventHandler ControlDeleted;

        public void DeleteControl()
        {
            if (deleted)
            {
                return;
            }

            deleted = true;
            ControlDeleted?.Invoke(this, EventArgs.Empty);
            Hide();
            Parent = null;
            Dispose();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && dropDown && !deleted)
            {
                DroppedDown = true;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DeleteControl();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (!deleted && !DroppedDown)
            {
                DeleteControl();
            }
        }

        private void OnSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (SelectedItem is string text)
            {
                owner.WriteText(text);
            }

            DeleteControl();
        }
    }
}
