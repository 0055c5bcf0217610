// Stand-in for the host framework: the context menu item that copies the shown values of
// variable managers to the clipboard.
using System;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Instruments.ContextMenus
{
    /// <summary>A menu with the item "Copy value": the managers' values as text, one per line.</summary>
    public class CopyValueContextMenuStrip : ContextMenuStrip
    {
        private readonly VariableManagerBase[] managers;

        public CopyValueContextMenuStrip(VariableManagerBase[] variableManagers)
        {
            managers = (variableManagers ?? new VariableManagerBase[0]).Where(m => m != null).ToArray();
            var item = new ToolStripMenuItem("Copy value")
            {
                Enabled = managers.Any(m => m.IsConnected),
            };
            item.Click += (s, e) => CopyValues();
            Items.Add(item);
        }

        /// <summary>The text the item copies.</summary>
        public string ValuesText => string.Join(Environment.NewLine, managers.Where(m => m.IsConnected).Select(m => m.DisplayString));

        private void CopyValues()
        {
            var text = ValuesText;
            if (text.Length > 0)
            {
                Clipboard.SetText(text);
            }
        }
    }
}
