using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Navigator;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// Jobs 22-33: rows, columns, the configure-columns dialog, resizing and the context menus.
    /// VisualizationFeatures.Full is false, so the jobs behind it show their reduced behaviour.
    /// </summary>
    public class RowColumnMenuJobTests
    {
        private const string Command = "Visualization.VariableArray.";

        // ---- Job 22: add an empty row -------------------------------------------------------

        [Fact]
        public void AddingAnEmptyRowAppendsASelectedRowWithOneCellPerColumn()
        {
            using (TestHost host = new TestHost("Model/A"))
            {
                host.Window.IsModified = false;
                IViRow added = ((IViVariableArrayInstrument)host.Instrument).Rows.Add();

                VariableRow row = host.Row(1);
                Assert.Same(row, added);
                Assert.True(row.IsSelected); // a row was selected, so the new one is too
                Assert.Equal(host.Instrument.VariableRowArray.Columns.Count, row.Count);
                Assert.IsType<IndicatorCell>(row[0]);
                Assert.IsType<LabelCell>(row[1]);
                Assert.IsType<AlphanumericValueCell>(row[2]);
                Assert.False(row.VariableManager.IsConnected);
                Assert.Equal(2, Children(host).Count);
                Assert.True(host.Window.IsModified);
            }
        }

        // ---- Job 23: delete rows ------------------------------------------------------------

        [Fact]
        public void DeletingARowByAutomationDisconnectsItAndClearEmptiesTheTable()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            {
                IViRows rows = ((IViVariableArrayInstrument)host.Instrument).Rows;
                VariableManagerBase manager = host.Row(1).VariableManager;
                rows.Item(1).Delete();

                Assert.Equal(new[] { "A", "C" }, Paths(host));
                Assert.False(manager.IsConnected);
                Assert.Equal(2, Children(host).Count);

                rows.Clear();

                Assert.Equal(0, host.Instrument.Rows.Count);
                Assert.Empty(Children(host));
            }
        }

        [Fact]
        public void WithoutFullFeaturesTheDeleteCommandMenuAndNavigatorDeleteNothing()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                Select(host, 0, 1);
                host.Window.Select();

                Assert.True(host.Window.SendCommand(host.Instrument, Command + "RowDelete"));
                ToolStripMenuItem rowsItem = Find(host.Instrument.GetContextMenu(CellPoint(host, 0, 2)).Items, "toolStripMenuItemRows");
                INavigatorDeleteSupport navigatorRow = (INavigatorDeleteSupport)Children(host)[0];

                Assert.False(rowsItem.Enabled);
                Assert.Empty(rowsItem.DropDownItems); // Delete, Highlighted, Variables are removed
                Assert.False(navigatorRow.IsDeletingPossible);
                Assert.Equal(new[] { "A", "B" }, Paths(host));
            }
        }

        // ---- Job 24: move rows --------------------------------------------------------------

        [Fact]
        public void MoveCommandsShiftTheSelectedBlockAndAutomationMovesSingleRows()
        {
            using (TestHost host = new TestHost("A", "B", "C", "D"))
            {
                Select(host, 1, 2);
                host.Window.IsModified = false;

                Assert.True(host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowUp"));
                Assert.Equal(new[] { "B", "C", "A", "D" }, Paths(host));
                Assert.True(host.Window.IsModified);

                host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowDown");
                host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowDown");
                Assert.Equal(new[] { "A", "D", "B", "C" }, Paths(host)); // a block at the bottom stays

                IViRows rows = ((IViVariableArrayInstrument)host.Instrument).Rows;
                rows.Item(0).MoveDown();
                Assert.Equal(new[] { "D", "A", "B", "C" }, Paths(host));
                rows.Item(2).MoveUp();
                Assert.Equal(new[] { "D", "B", "A", "C" }, Paths(host));
                rows.Item(3).MoveToTop(); // MoveTo swaps the two rows (RowCollection.MoveTo)
                Assert.Equal(new[] { "C", "B", "A", "D" }, Paths(host));
                rows.Item(1).MoveToBottom();
                Assert.Equal(new[] { "C", "D", "A", "B" }, Paths(host));
                Assert.Equal(4, Children(host).Count);
            }
        }

        // ---- helpers ------------------------------------------------------------------------

        private static IReadOnlyList<INavigatorInfo> Children(TestHost host)
        {
            return host.Window.GetNavigatorInfo(host.Instrument).Children.ToList();
        }

        private static string[] Paths(TestHost host)
        {
            return host.Instrument.Rows.Cast<VariableRow>().Select(r => r.VariableManager.DisplayName).ToArray();
        }

        private static void Select(TestHost host, params int[] indices)
        {
            host.Instrument.Rows.SelectionChanged(indices);
        }

        /// <summary>The centre of a grid element, in the layout window's coordinates.</summary>
        private static Point WindowPoint(TestHost host, Rectangle bounds)
        {
            MultiVarArray grid = host.Instrument.VariableRowArray;
            return new Point(grid.Left + bounds.Left + bounds.Width / 2 - grid.HorizontalScrollValue, grid.Top + bounds.Top + bounds.Height / 2 - grid.VerticalScrollValue);
        }

        private static Point CellPoint(TestHost host, int row, int column)
        {
            return WindowPoint(host, host.Instrument.Rows[row][column].Bounds);
        }

        private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = item.Name == name ? item : Find(item.DropDownItems, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>Hands a mouse event to the grid window, as Windows does (grid coordinates).</summary>
        private static void Mouse(TestHost host, string handler, MouseButtons button, int x, int y, int clicks = 1)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(host.Instrument.VariableRowArray, new object[] { new MouseEventArgs(button, clicks, x, y, 0) });
        }
    }
}
