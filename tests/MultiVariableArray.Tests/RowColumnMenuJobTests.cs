/*
 * Tests the variable array instrument's rows, columns, configure-columns dialog, mouse resizing
 * and context menus while full features are off. The tests drive it through a TestHost, the
 * automation interfaces (IViRows, IViColumns, IViRow, IViColumn), commands passed to
 * Window.SendCommand, and the grid's protected mouse handlers invoked by reflection. Row order is
 * read back as the DisplayName of each row's variable manager, so every ordering check compares
 * string arrays. The helpers convert grid-element bounds to window points for GetContextMenu,
 * while Mouse takes grid coordinates. They also search menus recursively by item name, read
 * private dialog controls, and build drags from a press, one move and a release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Navigator;
using Xunit;
using Resources = torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// Rows, columns, the configure-columns dialog, resizing and the context menus.
    /// VisualizationFeatures.Full is false, so the jobs behind it show their reduced behaviour.
    /// </summary>
    public class RowColumnMenuJobTests
    {
        /// <summary>
        /// Each command name is appended to this prefix, as in Command + "RowDelete".
        /// </summary>
        private const string Command = "Visualization.VariableArray.";

        // ---- Add an empty row -------------------------------------------------------

        [Fact]
        public void AddingAnEmptyRowAppendsASelectedRowWithOneCellPerColumn()
        {
            // One path gives one connected row, so the added row lands at index 1.
            using (TestHost host = new TestHost("Model/A"))
            {
                // The flag is reset first, so the later check proves that Rows.Add itself marks
                // the window as modified.
                host.Window.IsModified = false;
                IViRow added = ((IViVariableArrayInstrument)host.Instrument).Rows.Add();

                VariableRow row = host.Row(1);
                Assert.Same(row, added);
                Assert.True(row.IsSelected); // a row was selected, so the new one is too
                // The new row has one cell per column, and its cell types follow the column order:
                // indicator, label, then an alphanumeric value cell.
                Assert.Equal(host.Instrument.VariableRowArray.Columns.Count, row.Count);
                Assert.IsType<IndicatorCell>(row[0]);
                Assert.IsType<LabelCell>(row[1]);
                Assert.IsType<AlphanumericValueCell>(row[2]);
                // An empty row has no variable, so its manager stays disconnected.
                Assert.False(row.VariableManager.IsConnected);
                // The navigator lists every row as a child, the empty one included.
                Assert.Equal(2, Children(host).Count);
                Assert.True(host.Window.IsModified);
            }
        }

        // ---- Delete rows ------------------------------------------------------------

        [Fact]
        public void DeletingARowByAutomationDisconnectsItAndClearEmptiesTheTable()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            {
                IViRows rows = ((IViVariableArrayInstrument)host.Instrument).Rows;
                // The manager is captured before the delete, because afterwards index 1 holds row
                // "C".
                VariableManagerBase manager = host.Row(1).VariableManager;
                rows.Item(1).Delete();

                Assert.Equal(new[] { "A", "C" }, Paths(host));
                Assert.False(manager.IsConnected);
                Assert.Equal(2, Children(host).Count);

                // Clear removes every row and every navigator child.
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

                // The command reports that it was handled, yet both rows remain, as the Paths
                // check shows.
                Assert.True(host.Window.SendCommand(host.Instrument, Command + "RowDelete"));
                // The menu is opened at the centre of row 0's value cell.
                ToolStripMenuItem rowsItem = Find(host.Instrument.GetContextMenu(CellPoint(host, 0, 2)).Items, "toolStripMenuItemRows");
                INavigatorDeleteSupport navigatorRow = (INavigatorDeleteSupport)Children(host)[0];

                Assert.False(rowsItem.Enabled);
                Assert.Empty(rowsItem.DropDownItems); // Delete, Highlighted, Variables are removed
                Assert.False(navigatorRow.IsDeletingPossible);
                Assert.Equal(new[] { "A", "B" }, Paths(host));
            }
        }

        // ---- Move rows --------------------------------------------------------------

        [Fact]
        public void MoveCommandsShiftTheSelectedBlockAndAutomationMovesSingleRows()
        {
            using (TestHost host = new TestHost("A", "B", "C", "D"))
            {
                // The selected block is B and C, at indices 1 and 2.
                Select(host, 1, 2);
                host.Window.IsModified = false;

                // One move up puts the block above A: A,B,C,D becomes B,C,A,D.
                Assert.True(host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowUp"));
                Assert.Equal(new[] { "B", "C", "A", "D" }, Paths(host));
                Assert.True(host.Window.IsModified);

                // The first move down gives A,B,C,D and the second gives A,D,B,C, which leaves the
                // block at the bottom.
                host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowDown");
                host.Window.SendCommand(host.Instrument, Command + "SelectionMoveRowDown");
                Assert.Equal(new[] { "A", "D", "B", "C" }, Paths(host)); // a block at the bottom stays

                IViRows rows = ((IViVariableArrayInstrument)host.Instrument).Rows;
                // Automation moves single rows: A at 0 moves down to give D,A,B,C; then B at 2
                // moves up to give D,B,A,C.
                rows.Item(0).MoveDown();
                Assert.Equal(new[] { "D", "A", "B", "C" }, Paths(host));
                rows.Item(2).MoveUp();
                Assert.Equal(new[] { "D", "B", "A", "C" }, Paths(host));
                rows.Item(3).MoveToTop(); // MoveTo swaps the two rows (RowCollection.MoveTo)
                Assert.Equal(new[] { "C", "B", "A", "D" }, Paths(host));
                // B at 1 swaps with the bottom row D, so C,B,A,D becomes C,D,A,B.
                rows.Item(1).MoveToBottom();
                Assert.Equal(new[] { "C", "D", "A", "B" }, Paths(host));
                // Moves reorder rows only; the number of navigator children stays the same.
                Assert.Equal(4, Children(host).Count);
            }
        }

        // ---- Sort rows ----------------------------------------------------------------

        [Fact]
        public void WithoutFullFeaturesHeaderClicksAndSortCommandsLeaveTheOrder()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            {
                // Values are written so that a sort would have something to reorder; B keeps no
                // value.
                host.Platform.Write("A", 1.0);
                host.Platform.Write("C", 3.0);
                Rectangle header = host.Instrument.VariableRowArray.Columns[2].Header.Bounds;
                // This is the header centre in grid coordinates, which is what Mouse hands to the
                // handlers.
                Point content = new Point(header.Left + header.Width / 2, header.Top + header.Height / 2);
                // Quick sorting is on, so the unchanged order comes from the reduced features and
                // not from a disabled sort.
                Assert.True(host.Instrument.VariableRowArray.QuickSortingEnabled);

                Mouse(host, "OnMouseDown", MouseButtons.Left, content.X, content.Y);
                Mouse(host, "OnMouseUp", MouseButtons.Left, content.X, content.Y);
                Assert.True(host.Window.SendCommand(host.Instrument, Command + "SortByCurColUp"));
                Assert.True(host.Window.SendCommand(host.Instrument, Command + "SortByCurColDown"));

                Assert.Equal(new[] { "A", "B", "C" }, Paths(host));
            }
        }

        [Fact]
        public void SortingAValueColumnPutsNumbersFirstLargestFirstThenTextAndTiesByName()
        {
            using (TestHost host = new TestHost())
            {
                foreach (string text in new[] { "B", "D" })
                {
                    // B and D are created as string variables before connecting, so they can hold
                    // text.
                    host.Platform.AddVariable(text).VariableCharacteristics = VaVariableCharacteristicsConstants.vcString;
                }

                // An existing variable is reused when GetVariable finds it; the rows start as
                // E,B,A,D,C.
                host.Connect(new[] { "E", "B", "A", "D", "C" }.Select(p => host.Platform.GetVariable(p) ?? host.Platform.AddVariable(p)).ToArray());
                host.Platform.Write("A", 5.0);
                host.Platform.Write("E", 5.0);
                host.Platform.Write("C", 20.0);
                host.Platform.Write("B", "beta");
                host.Platform.Write("D", "alpha");

                // Ascending gives C (20), then A and E (both 5, tie broken by name), then the
                // texts D ("alpha") and B ("beta").
                host.Instrument.Rows.SortByColumnAscending(2);
                Assert.Equal(new[] { "C", "A", "E", "D", "B" }, Paths(host));

                host.Instrument.Rows.SortByColumnDescending(2);
                // Descending is the exact reverse, so the tie now puts E before A.
                Assert.Equal(new[] { "B", "D", "E", "A", "C" }, Paths(host));

                host.Instrument.Rows.SortByColumnAscending(1); // label column: by the variable name
                Assert.Equal(new[] { "A", "B", "C", "D", "E" }, Paths(host));
            }
        }

        // ---- Add, insert, delete, move, retype columns; header text ------------------

        [Fact]
        public void AutomationAddsRetypesMovesAndDeletesColumnsWithTheirCells()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                IViColumns columns = ((IViVariableArrayInstrument)host.Instrument).Columns;

                // Add appends at index 4, after the four default columns, and gives every row a
                // MinMaxCell.
                IViColumn added = columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                Assert.Equal(5, columns.Count);
                Assert.Same(grid.Columns[4], added);
                Assert.All(host.Instrument.Rows, row => Assert.IsType<MinMaxCell>(row[4]));
                Assert.Equal("MinMax", ((IViColumnHeader)added.Header).Text);

                // ChangeType keeps the same column object at the same index and replaces each
                // row's cell.
                IViColumn retyped = added.ChangeType(VariableArrayColumnTypeConstants.RangeCheckCell);
                Assert.Equal(VariableArrayColumnTypeConstants.RangeCheckCell, retyped.ColumnType);
                Assert.Same(grid.Columns[4], retyped);
                Assert.All(host.Instrument.Rows, row => Assert.IsType<RangeCheckCell>(row[4]));

                ((IViColumnHeader)retyped.Header).Text = "Limits";
                ((IViColumnHeader)retyped.Header).Text = null; // ignored
                // The column moves to index 0 and the others shift right with their cells, so the
                // indicator cells move to index 1.
                retyped.MoveToTop();
                Assert.Equal("Limits", grid.Columns[0].Header.Text);
                Assert.All(host.Instrument.Rows, row => Assert.IsType<RangeCheckCell>(row[0]));
                Assert.All(host.Instrument.Rows, row => Assert.IsType<IndicatorCell>(row[1]));
                // Moving down puts the column back at index 1, with the indicator column at 0
                // again.
                retyped.MoveDown();
                Assert.Same(retyped, grid.Columns[1]);

                // Deleting index 0 removes the indicator column and realigns the remaining
                // headers, so each header's Left equals its column's Left.
                columns.Item(0).Delete();
                Assert.Equal(new[] { "Limits", "Variable", "Value", "Unit" }, grid.Columns.Select(c => c.Header.Text));
                Assert.All(host.Instrument.Rows, row => Assert.Equal(4, row.Count));
                Assert.Equal(grid.Columns.Select(c => c.Left), grid.Columns.Select(c => c.Header.Left));
            }
        }

        [Fact]
        public void WithoutFullFeaturesTheColumnMenuIsOfferedDisabled()
        {
            using (TestHost host = new TestHost("A"))
            {
                // The menu is opened at the centre of row 0's label cell.
                ContextMenuStrip menu = host.Instrument.GetContextMenu(CellPoint(host, 0, 1));

                ToolStripMenuItem column = Find(menu.Items, "toolStripMenuItemColumn");
                Assert.False(column.Enabled);
                // The column submenu keeps exactly these three items, in this order.
                Assert.Equal(new[] { "toolStripMenuItemDeleteColumn", "toolStripMenuItemAdd", "toolStripMenuItemConfigure" }, column.DropDownItems.Cast<ToolStripItem>().Select(i => i.Name));
                // Find descends into submenus, so it reaches the nested Add menu; OfType leaves
                // separators out of the 16.
                Assert.Equal(16, Find(menu.Items, "toolStripMenuItemAdd").DropDownItems.OfType<ToolStripMenuItem>().Count());
                Assert.False(Find(menu.Items, "toolStripMenuItemOptimize").Enabled);
            }
        }

        // ---- The configure-columns dialog --------------------------------------------

        [Fact]
        public void TheConfigureColumnsDialogActsOnTheColumnsAtOnce()
        {
            // The dialog is bound to the grid, and each button changes the grid at once, without
            // any confirm step.
            using (TestHost host = new TestHost("A"))
            using (ConfigureColumnsDialog dialog = new ConfigureColumnsDialog(host.Instrument.VariableRowArray))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // The dialog is shown so its controls are live; Field reads the private list boxes
                // and buttons by reflection.
                dialog.Show(host.Window);
                ListBox types = Field<ListBox>(dialog, "listColumnTypes");
                ListBox current = Field<ListBox>(dialog, "listCurrentConfig");

                Assert.Equal(13, types.Items.Count); // Indicator, Label, MinMax, RangeCheck, 9 value cell types
                Assert.Equal(grid.Columns.Select(c => c.Description), current.Items.Cast<string>());
                // Append stays disabled until a column type is selected.
                Assert.False(Field<Button>(dialog, "buttonAppend").Enabled);

                types.SelectedItem = types.Items.Cast<ColumnTypeWrapper>().Single(t => t.TypeOfColumn == ColumnTypes.MinMax);
                // The appended MinMax column becomes index 4 and is selected in the current list.
                Field<Button>(dialog, "buttonAppend").PerformClick();
                Assert.IsType<MinMaxColumn>(grid.Columns[4]);
                Assert.Equal(4, current.SelectedIndex);

                // Inserting at selected index 1 puts the slider column before the label column,
                // under the value column's header text.
                current.SelectedIndex = 1;
                types.SelectedItem = types.Items.Cast<ColumnTypeWrapper>().Single(t => t.TypeOfColumn == ColumnTypes.Value && t.TypeOfValueCell == ValueCellTypes.Slider);
                Field<Button>(dialog, "buttonInsert").PerformClick();
                ColumnBase slider = grid.Columns[1];
                Assert.IsType<SliderValueCell>(host.Row(0)[1]);
                Assert.Equal(Resources.ValueColumn, slider.Header.Text);

                // Moving up puts the slider at index 0, and Up disables itself at the top.
                Field<Button>(dialog, "buttonUp").PerformClick();
                Assert.Same(slider, grid.Columns[0]);
                Assert.False(Field<Button>(dialog, "buttonUp").Enabled);
                // Two moves down take the slider from index 0 to index 2, and the row's cells
                // follow.
                Field<Button>(dialog, "buttonDown").PerformClick();
                Field<Button>(dialog, "buttonDown").PerformClick();
                Assert.Same(slider, grid.Columns[2]);
                Assert.IsType<SliderValueCell>(host.Row(0)[2]);

                // Delete removes the selected slider column, leaving five columns, and the dialog
                // list matches the grid again.
                Field<Button>(dialog, "buttonDelete").PerformClick();
                Assert.Equal(5, grid.Columns.Count);
                Assert.DoesNotContain(slider, grid.Columns);
                Assert.Equal(grid.Columns.Select(c => c.Description), current.Items.Cast<string>());
                Assert.Equal(5, host.Row(0).Count);
            }
        }

        // ---- Resize columns and headers --------------------------------------------

        [Fact]
        public void DraggingEdgesResizesColumnsAndHeadersAndDoubleClickFitsTheColumn()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                ColumnBase value = grid.Columns[2];
                // This is the vertical middle of the value header, in grid coordinates.
                int middle = value.Header.Top + value.Header.Height / 2;

                host.Window.IsModified = false;
                // Pressing 2 pixels inside the header's right edge grabs that edge; releasing at
                // Left+150 sets the width to 150, and the unit column starts where the value
                // column now ends.
                Drag(host, new Point(value.Right - 2, middle), new Point(value.Left + 150, middle)); // header right edge
                Assert.Equal(150, value.Width);
                Assert.Equal(value.Right, grid.Columns[3].Left);
                Assert.True(host.Window.IsModified);

                int changes = 0;
                host.Instrument.ObjectChanged += (sender, e) => changes++;
                GridCell unit = host.Row(0)[3];
                // Pressing 1 pixel inside the unit cell's left edge grabs the boundary with the
                // value column, so body cells resize too.
                Mouse(host, "OnMouseDown", MouseButtons.Left, unit.Left + 1, unit.Top + 5); // cell left edge
                Mouse(host, "OnMouseMove", MouseButtons.Left, value.Left + 100, unit.Top + 5);
                // The width follows during the move, before any release.
                Assert.Equal(100, value.Width);
                Assert.Equal(0, changes); // the focus change is held back until the button is released
                Mouse(host, "OnMouseUp", MouseButtons.Left, value.Left + 100, unit.Top + 5);
                Assert.Equal(1, changes);

                // Dragging the root cell's bottom edge sets the column header height, and the
                // first row then starts below it.
                Drag(host, new Point(5, grid.Header.RootCell.Bottom - 1), new Point(5, 35)); // root cell bottom
                Assert.Equal(35, grid.Header.ColumnHeader.Height);
                Assert.Equal(35, host.Row(0).Top);

                // Dragging the root cell's right edge sets the row header width, and the first
                // column starts there.
                Drag(host, new Point(grid.Header.RootCell.Right - 2, 10), new Point(50, 10)); // root cell right
                Assert.Equal(50, grid.Header.RowHeader.Width);
                Assert.Equal(50, grid.Columns[0].Left);

                ColumnBase last = grid.Columns[3];
                int width = last.Width;
                // Pressing 1 pixel past the last column still grabs its right edge; moving 30
                // further to Right+31 puts the edge there, so the width grows by 31.
                Drag(host, new Point(last.Right + 1, host.Row(0).Top + 5), new Point(last.Right + 31, host.Row(0).Top + 5)); // beyond the last column
                Assert.Equal(width + 31, last.Width); // the edge follows the pointer

                // Double-clicking the value header's right edge fits the column to the largest
                // PreferredWidth among the rows' value cells.
                Mouse(host, "OnMouseDoubleClick", MouseButtons.Left, value.Right - 2, middle, 2);
                Assert.Equal(host.Instrument.Rows.Max(r => r[2].PreferredWidth), value.Width);

                ((IViColumn)value).Width = 20000;
                Assert.Equal(10000, value.Width); // automation clamps to 0..10000

                Mouse(host, "OnMouseDoubleClick", MouseButtons.Left, 10, 10, 2); // root cell: Full only
                Assert.Equal(50, grid.Header.RowHeader.Width);
                // The header menu is opened at the header's centre, and Maximize width is offered
                // disabled.
                ToolStripMenuItem maximize = Find(host.Instrument.GetContextMenu(WindowPoint(host, value.Header.Bounds)).Items, "toolStripMenuItemMaximizeWidth");
                Assert.False(maximize.Enabled);
            }
        }

        [Fact]
        public void AChangeHeldBackDuringAPressIsReportedWhenTheButtonIsReleasedOutsideTheGrid()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                int changes = 0;
                host.Instrument.ObjectChanged += (sender, e) => changes++;
                GridCell cell = host.Row(0)[2];

                // Focusing the cell raises a change, which is held back while the button is down.
                Mouse(host, "OnMouseDown", MouseButtons.Left, cell.Left + 20, cell.Top + 5); // focuses the cell
                // The release at x -40 lies outside the grid, yet it reports the held change
                // exactly once.
                Mouse(host, "OnMouseUp", MouseButtons.Left, -40, cell.Top + 5);
                Assert.Equal(1, changes);

                // Once released, a command's change is reported right away, so the count keeps
                // rising.
                host.Window.SendCommand(host.Instrument, Command + "SelectionOneDown");
                Assert.True(changes > 1); // later changes are reported at once again
            }
        }

        // ---- Optimize the instrument size --------------------------------------------

        [Fact]
        public void OptimizingTheInstrumentFitsItsGridToTheTable()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                IViVariableArrayInstrument instrument = host.Instrument;

                instrument.OptimizeInstrumentWidth();
                instrument.OptimizeInstrumentHeight();

                // The grid is fitted to the table's content.
                Assert.Equal(grid.ContentBoundsRight - 1, grid.Width); // the code leaves the last pixel out
                // The grid height ends at the bottom of the last row.
                Assert.Equal(host.Row(1).Bottom, grid.Height);
                // Only the size changes; the instrument stays at (10, 10).
                Assert.Equal(new Point(10, 10), host.Instrument.ClientPosition.Location);
                Assert.True(host.Instrument.ClientPosition.Height < 300);
            }
        }

        // ---- The instrument menu ------------------------------------------------------

        [Fact]
        public void TheInstrumentMenuAddsADisabledRowsItemAndTheColumnMenuAtTheAppendPosition()
        {
            using (TestHost host = new TestHost("A"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // The point is 200 pixels into the grid, past the single row.
                ContextMenuStrip menu = host.Instrument.GetContextMenu(new Point(grid.Left + 100, grid.Top + 200)); // below the rows

                // The Rows item is matched by its resource text, not by a name.
                ToolStripItem rows = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == Resources.ContextMenu_Rows);
                Assert.False(rows.Enabled);
                Assert.Null(Find(menu.Items, "toolStripMenuItemCell"));
                // The column menu appears here with Delete disabled.
                Assert.False(Find(menu.Items, "toolStripMenuItemDeleteColumn").Enabled); // nothing to delete at the append position
            }
        }

        [Fact]
        public void TheKeyboardMenuIsTheFocusedCellsMenuAtThatCellAsDrawn()
        {
            // Thirty-five rows, M/V0 to M/V34, so the last row lies beyond the visible area.
            using (TestHost host = new TestHost(Enumerable.Range(0, 35).Select(i => "M/V" + i).ToArray()))
            {
                GridCell cell = host.Row(34)[1];
                // The last row's label cell is focused and scrolled into view; the positive scroll
                // value means the expected point must account for scrolling.
                cell.IsFocused = true;
                host.Instrument.VariableRowArray.ScrollToFocusedCell();
                Assert.True(host.Instrument.VariableRowArray.VerticalScrollValue > 0);

                ContextMenuStrip menu = host.Instrument.GetContextMenuAndPosition(out Point point);

                // The menu position is the cell's top-left corner in window coordinates: a
                // zero-sized rectangle makes WindowPoint return that corner minus the scroll.
                Assert.Equal(WindowPoint(host, new Rectangle(cell.Left, cell.Top, 0, 0)), point);
                Assert.NotNull(Find(menu.Items, "toolStripMenuItemCell"));
            }
        }

        // ---- The grid-cell menu ------------------------------------------------------

        [Fact]
        public void AMinMaxCellsMenuHoldsTheRowCellColumnItemsInOrderAndResetRestartsTheRange()
        {
            using (TestHost host = new TestHost("A"))
            {
                ((IViVariableArrayInstrument)host.Instrument).Columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                MinMaxCell cell = (MinMaxCell)host.Row(0)[4];
                // After 5, 1, 9 and 7 the range is 1..9, and the latest value is 7.
                foreach (double value in new[] { 5.0, 1.0, 9.0, 7.0 })
                {
                    host.Platform.Write("A", value);
                }

                Assert.Equal(1.0, cell.Min);
                Assert.Equal(9.0, cell.Max);

                Mouse(host, "OnMouseDown", MouseButtons.Right, cell.Left + 10, cell.Top + 5);
                ContextMenuStrip menu = host.Instrument.GetContextMenu(CellPoint(host, 0, 4));
                string[] names = menu.Items.Cast<ToolStripItem>().Select(i => i.Name).ToArray();
                int reset = Array.IndexOf(names, "resetMinMax");
                Assert.IsType<ToolStripSeparator>(menu.Items[reset - 1]); // after the row's top items
                // After the separator come, in order: Reset, Cell, Rows, Column and Optimize;
                // Variable properties is the last item.
                Assert.Equal(new[] { "resetMinMax", "toolStripMenuItemCell", "toolStripMenuItemRows", "toolStripMenuItemColumn", "toolStripMenuItemOptimize" }, names.Skip(reset).Take(5));
                Assert.False(Find(menu.Items, "toolStripMenuItemCell").Enabled);
                Assert.Equal("Variable properties", menu.Items[menu.Items.Count - 1].Text);

                // Reset restarts the range from the current value 7, so min and max are both 7.
                Find(menu.Items, "resetMinMax").PerformClick();

                Assert.Equal(7.0, cell.Min);
                Assert.Equal(7.0, cell.Max);
            }
        }

        [Fact]
        public void ALabelCellsMenuPutsASeparatorWhereCellItemsWouldBe()
        {
            using (TestHost host = new TestHost("A"))
            {
                ContextMenuStrip menu = host.Instrument.GetContextMenu(CellPoint(host, 0, 1));
                // A label cell has no cell-specific items, so the Cell item follows a separator
                // that comes straight after Copy value.
                int cellItem = menu.Items.IndexOf(Find(menu.Items, "toolStripMenuItemCell"));

                Assert.IsType<ToolStripSeparator>(menu.Items[cellItem - 1]);
                Assert.Equal("Copy value", menu.Items[cellItem - 2].Text);
            }
        }

        // ---- The column-header and root menus ---------------------------------------

        [Fact]
        public void TheValueHeaderMenuChangesTheCellTypeOfTheWholeColumn()
        {
            using (TestHost host = new TestHost("A", "B"))
            {
                ColHeaderCell header = host.Instrument.VariableRowArray.Columns[2].Header;
                // A right press on the value header focuses it and leaves no row selected.
                Mouse(host, "OnMouseDown", MouseButtons.Right, header.Left + 10, header.Top + 5);
                Assert.True(header.IsFocused);
                Assert.DoesNotContain(host.Instrument.Rows, r => r.IsSelected);

                ContextMenuStrip menu = host.Instrument.GetContextMenu(WindowPoint(host, header.Bounds));
                ToolStripMenuItem cellType = Find(menu.Items, "toolStripMenuItemCellType");
                // The current alphanumeric type is checked among nine cell types.
                Assert.True(Find(menu.Items, "toolStripMenuItemAlphaNumericInput").Checked);
                Assert.Equal(9, cellType.DropDownItems.Count);
                Assert.False(Find(menu.Items, "toolStripMenuItemMaximizeWidth").Enabled);

                // Choosing Bar retypes the value cell of every row.
                Find(menu.Items, "toolStripMenuItemBar").PerformClick();

                Assert.All(host.Instrument.Rows, r => Assert.IsType<BarValueCell>(r[2]));
                // The label column's header menu has no Cell type item.
                Assert.Null(Find(host.Instrument.GetContextMenu(WindowPoint(host, host.Instrument.VariableRowArray.Columns[1].Header.Bounds)).Items, "toolStripMenuItemCellType"));
            }
        }

        [Fact]
        public void TheRootCellMenuIsTheColumnMenuAtTheAppendPosition()
        {
            using (TestHost host = new TestHost("A"))
            {
                // Opened over the root cell, the menu has no Cell or Maximize width item, and
                // Delete column is disabled, as at the append position.
                ContextMenuStrip menu = host.Instrument.GetContextMenu(WindowPoint(host, host.Instrument.VariableRowArray.Header.RootCell.Bounds));

                Assert.Null(Find(menu.Items, "toolStripMenuItemCell"));
                Assert.Null(Find(menu.Items, "toolStripMenuItemMaximizeWidth"));
                Assert.False(Find(menu.Items, "toolStripMenuItemDeleteColumn").Enabled);
            }
        }

        // ---- The row and multiple-selection menus, highlighting ---------------------

        [Fact]
        public void AMultipleSelectionMenuHoldsVariableCopyRowsAndColumnItems()
        {
            using (TestHost host = new TestHost("A", "B", "C"))
            {
                // Rows 0 and 2 are selected, with row 1 between them left out.
                Select(host, 0, 2);
                ContextMenuStrip menu = host.Instrument.GetContextMenu(CellPoint(host, 1, 2)); // the point does not matter

                ToolStripMenuItem rows = Find(menu.Items, "toolStripMenuItemRows");
                Assert.Equal("Rows", rows.Text);
                Assert.False(rows.Enabled);
                Assert.Empty(rows.DropDownItems);
                Assert.Contains(menu.Items.Cast<ToolStripItem>(), i => i.Text == "Copy value");
                Assert.False(Find(menu.Items, "toolStripMenuItemDeleteColumn").Enabled);
                Assert.Null(Find(menu.Items, "toolStripMenuItemCell"));

                // The later call replaces the selection with row 1 alone, and the item text
                // changes from "Rows" to "Row".
                Select(host, 1);
                ContextMenuStrip rowMenu = host.Instrument.GetContextMenu(WindowPoint(host, host.Row(1).Header.Bounds));
                Assert.Equal("Row", Find(rowMenu.Items, "toolStripMenuItemRows").Text); // one row selected
            }
        }

        [Fact]
        public void ARowsCustomColorsAreUsedOnlyWhileHighlighted()
        {
            using (TestHost host = new TestHost("A"))
            {
                // Colours on the automation row are OLE integers.
                IViRow row = host.Row(0);
                Color normal = host.Row(0).BackgroundColor;
                // While custom colours are off, the stored orange is kept but not shown: the
                // background still reads as the normal colour.
                row.BackgroundColor = ColorTranslator.ToOle(Color.Orange);

                Assert.Equal(normal, host.Row(0).BackgroundColor);
                row.UseCustomColor = true;
                Assert.Equal(ColorTranslator.ToOle(Color.Orange), row.BackgroundColor);
                // The value exceeds 24 bits, and 0xFFFFFF is what is read back.
                row.ForegroundColor = 0x1FFFFFF;
                Assert.Equal(0xFFFFFF, row.ForegroundColor); // OLE colours are clamped
            }
        }

        // ---- helpers ------------------------------------------------------------------------

        private static IReadOnlyList<INavigatorInfo> Children(TestHost host)
        {
            // These are the instrument's navigator children, copied into a list.
            return host.Window.GetNavigatorInfo(host.Instrument).Children.ToList();
        }

        private static string[] Paths(TestHost host)
        {
            // Rows built from path strings show their path as DisplayName, so order checks read as
            // arrays of paths.
            return host.Instrument.Rows.Cast<VariableRow>().Select(r => r.VariableManager.DisplayName).ToArray();
        }

        private static int[] SelectedIndices(TestHost host)
        {
            // Returns the indices of selected rows, in ascending order.
            return Enumerable.Range(0, host.Instrument.Rows.Count).Where(i => host.Instrument.Rows[i].IsSelected).ToArray();
        }

        private static void Select(TestHost host, params int[] indices)
        {
            // Later selections replace earlier ones, as the row-menu test relies on.
            host.Instrument.Rows.SelectionChanged(indices);
        }

        /// <summary>The centre of a grid element, in the layout window's coordinates.</summary>
        private static Point WindowPoint(TestHost host, Rectangle bounds)
        {
            MultiVarArray grid = host.Instrument.VariableRowArray;
            // The grid's own position is added to the element's centre and the scroll offsets are
            // subtracted; a grid at (10,10) with no scroll and bounds (0,20,100,20) gives (60,40).
            return new Point(grid.Left + bounds.Left + bounds.Width / 2 - grid.HorizontalScrollValue, grid.Top + bounds.Top + bounds.Height / 2 - grid.VerticalScrollValue);
        }

        private static Point CellPoint(TestHost host, int row, int column)
        {
            return WindowPoint(host, host.Instrument.Rows[row][column].Bounds);
        }

        private static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
        {
            // A depth-first search over menu items only, skipping separators, that returns the
            // first item with the given name or null.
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

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for an unknown name, so a wrong name fails here with a
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Drag(TestHost host, Point from, Point to)
        {
            // A drag uses the left button and a single move, so the grid sees the pointer jump
            // straight to the target.
            Mouse(host, "OnMouseDown", MouseButtons.Left, from.X, from.Y);
            Mouse(host, "OnMouseMove", MouseButtons.Left, to.X, to.Y);
            Mouse(host, "OnMouseUp", MouseButtons.Left, to.X, to.Y);
        }

        /// <summary>Hands a mouse event to the grid window, as Windows does (grid coordinates).</summary>
        private static void Mouse(TestHost host, string handler, MouseButtons button, int x, int y, int clicks = 1)
        {
            // OnMouseDown and the other handlers are protected on Control, so they are called by
            // reflection on the grid, with x and y taken as grid coordinates and not window
            // coordinates.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(host.Instrument.VariableRowArray, new object[] { new MouseEventArgs(button, clicks, x, y, 0) });
        }
    }
}
