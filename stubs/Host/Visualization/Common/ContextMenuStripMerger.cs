// Stand-in for the host framework: builds one context menu from the menus of several elements.
using System.Windows.Forms;

namespace torneTec.Visualization.Common
{
    public static class ContextMenuStripMerger
    {
        /// <summary>
        /// Moves the items of second to the end of first and returns first (second when first is
        /// null). With insertSeparator a separator goes between the two when both have items.
        /// </summary>
        public static ContextMenuStrip Merge(ContextMenuStrip first, ContextMenuStrip second, bool insertSeparator)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }

            MoveItems(second.Items, first.Items, insertSeparator);
            return first;
        }

        /// <summary>Moves the items of source into the drop-down of target.</summary>
        public static void MergeDropDownItems(ToolStripMenuItem target, ContextMenuStrip source, bool insertSeparator)
        {
            if (target == null || source == null)
            {
                return;
            }

            MoveItems(source.Items, target.DropDownItems, insertSeparator);
        }

        private static void MoveItems(ToolStripItemCollection from, ToolStripItemCollection to, bool insertSeparator)
        {
            if (from.Count == 0)
            {
                return;
            }
            if (insertSeparator && to.Count > 0)
            {
                to.Add(new ToolStripSeparator());
            }

            ToolStripItem[] items = new ToolStripItem[from.Count];
            from.CopyTo(items, 0);
            foreach (ToolStripItem item in items)
            {
                from.Remove(item);
                to.Add(item);
            }
        }
    }
}
