/*
 * xUnit tests for the variable array instrument's grid. They check row selection, the focused
 * cell, the named commands, editing, configuring and scrolling. Each test builds a TestHost with
 * connected variables, drives it, and reads the result back from the rows' IsSelected flags and
 * the grid's focused indices. Input arrives in three ways: mouse handlers invoked by reflection,
 * raw window messages passed to the window's PreFilterMessage or the instrument, and command
 * strings passed to SendCommand. Modifier keys are faked by writing the X11 keyboard state table
 * for the duration of a press and restoring it on dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Navigator;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// Mouse selection, the command strings, editing and configuring the
    /// focused element, scrolling.
    /// </summary>
    public class SelectionKeyboardJobTests
    {
        /// <summary>
        /// Prefix of every array command; Send appends the short name, so "SelectionHome" becomes
        /// "Visualization.VariableArray.SelectionHome".
        /// </summary>
        private const string Cmd = "Visualization.VariableArray.";

        /// <summary>
        /// Connected in this order, so row index i holds FourRows[i]; Paths at the end of the move
        /// and delete tests compares against this order.
        /// </summary>
        private static readonly string[] FourRows = { "M/A", "M/B", "M/C", "M/D" };

        // ---- Mouse selection ----

        [Fact]
        public void ClickSelectsTheRowFocusesTheCellAndReportsEachRowChange()
        {
            // The host disposes its window and platform at the end of each using block, so no
            // state carries into the next test.
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Subscribe before the clicks so the change of the initially selected row is
                // recorded too.
                List<string> events = RecordRowSelection(host);

                // Row 0, column 2 and then row 2, column 1: the second plain click replaces the
                // first selection rather than adding to it.
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);
                Click(grid, CellPoint(grid, 2, 1), MouseButtons.Left, Keys.None);

                Assert.Equal(new[] { 2 }, Selected(host));
                // Focus follows the last click, including its column.
                Assert.Equal((2, 1), Focus(grid));
                // The last connected row was selected; each change is reported once, per row.
                Assert.Equal(new[] { "3:False", "0:True", "0:False", "2:True" }, events);
            }
        }

        [Fact]
        public void ShiftClickSelectsTheRangeFromTheLastClickedRow()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // The first plain click sets the anchor row, 2, that both Shift clicks measure
                // from.
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.None);

                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.Shift);
                // Shift-clicking row 0 from anchor 2 selects the inclusive range 0..2, whichever
                // direction it runs.
                Assert.Equal(new[] { 0, 1, 2 }, Selected(host));

                // The anchor stays at 2 after a Shift click, so Shift on row 3 gives 2..3 and
                // drops rows 0 and 1.
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.Shift);
                Assert.Equal(new[] { 2, 3 }, Selected(host));
                Assert.Equal((3, 2), Focus(grid));
            }
        }

        [Fact]
        public void CtrlClickTogglesARowOnRelease()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);

                // Control adds row 2 to the existing row 0 instead of replacing it.
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.Control);
                Assert.Equal(new[] { 0, 2 }, Selected(host));

                // Control on an already selected row removes it, leaving only row 2.
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.Control);
                Assert.Equal(new[] { 2 }, Selected(host));

                // The Ctrl-added row is the anchor of a following Shift range.
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.Shift);
                Assert.Equal(new[] { 2, 3 }, Selected(host));
            }
        }

        [Fact]
        public void RightClickSelectsAnUnselectedRowButKeepsAMultiSelection()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Press only, with no release: the right button changes the selection on the way
                // down.
                Press(grid, CellPoint(grid, 1, 2), MouseButtons.Right, Keys.None);
                Assert.Equal(new[] { 1 }, Selected(host));
                Assert.Equal((1, 2), Focus(grid));

                // Builds the multi-selection 1..3 from anchor 1 before the second right press.
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.Shift);
                // Row 2 is already in the selection, so the right press keeps all three rows and
                // only moves the focus, here to column 0.
                Press(grid, CellPoint(grid, 2, 0), MouseButtons.Right, Keys.None);
                Assert.Equal(new[] { 1, 2, 3 }, Selected(host));
                Assert.Equal((2, 0), Focus(grid));
            }
        }

        [Fact]
        public void RowHeaderClickSelectsTheRowAndFocusesItsHeader()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Clicks the centre of row 3's header, adjusted for vertical scrolling.
                Click(grid, RowHeaderPoint(grid, 3), MouseButtons.Left, Keys.None);

                Assert.Equal(new[] { 3 }, Selected(host));
                // Column index -1 stands for the row header, not for a cell.
                Assert.Equal((3, -1), Focus(grid));
            }
        }

        [Fact]
        public void RootCellClickSelectsAllRowsWithoutRowEvents()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                List<string> events = RecordRowSelection(host);

                // The root cell is the corner of the header, above the row headers.
                Click(grid, Center(grid.Header.RootCell.Bounds), MouseButtons.Left, Keys.None);

                Assert.Equal(new[] { 0, 1, 2, 3 }, Selected(host));
                // Selecting all rows from the root cell raises no per-row selection events at all.
                Assert.Empty(events);
            }
        }

        [Fact]
        public void SelectionChangeRefreshesTheHeaderAndReportsObjectChanged()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Two counters, because the selection events may fire several times per click
                // while ObjectChanged fires once.
                int objectChanged = 0;
                int variableSelection = 0;
                host.Instrument.ObjectChanged += (s, e) => objectChanged++;
                host.Instrument.VariableSelectionChanged += (s, e) => variableSelection++;

                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);

                // Changes are held from button down to up and reported once.
                Assert.True(variableSelection > 0);
                // A single plain click raises exactly one ObjectChanged.
                Assert.Equal(1, objectChanged);
                // With one row selected, the header shows that row's variable name and range, read
                // from private header fields through HeaderPart.
                Assert.Equal(host.Row(1).VariableManager.DisplayName, HeaderPart(host, "headerCellVariableName"));
                Assert.Equal("0..100", HeaderPart(host, "headerCellRange"));

                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.Control);
                // Once a second row is added, the range part is emptied because there is no single
                // row to show.
                Assert.Equal(string.Empty, HeaderPart(host, "headerCellRange"));
            }
        }

        [Fact]
        public void NavigatorAndPropertyGridSelectRows()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Starts from no selection, so the navigator calls are the only source of the rows
                // checked next.
                host.Instrument.Deselect();
                // Navigator children map one to one, by index, to the instrument's rows.
                INavigatorInfos rows = host.Window.GetNavigatorInfo(host.Instrument).Children;

                // Select replaces the selection with row 1, and AddToSelection then adds row 3.
                rows[1].Select();
                rows[3].AddToSelection();
                Assert.Equal(new[] { 1, 3 }, Selected(host));
                // Selecting rows from the navigator also selects the instrument itself in the
                // layout.
                Assert.True(host.Instrument.IsSelected());

                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);
                // Setting the selection from outside replaces the clicked row 0. Focus moves to
                // the last given row, 3, and keeps the focused column, 2.
                host.Instrument.Rows.SelectionChanged(new[] { 2, 3 });
                Assert.Equal(new[] { 2, 3 }, Selected(host));
                Assert.Equal((3, 2), Focus(grid));
            }
        }

        // ---- In the layout: clicks in the grid window, IsMainItem ----

        [Fact]
        public void AClickInTheGridOrIsMainItemMakesThatInstrumentTheOnlyMainItem()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                VariableArrayInstrument other = new VariableArrayInstrument();
                // A second instrument placed to the right of the host's, so the click on the first
                // grid must pull the main item away from it.
                host.Window.AddInstrument(other, new Rectangle(520, 10, 110, 380));
                // The other instrument starts as the selected one, so the click has a selection to
                // take over.
                other.Select();

                // Goes through the layout's message filter, the same route a real click in the
                // grid window takes.
                ClickThroughLayout(host, grid, MouseButtons.Left, CellPoint(grid, 1, 2));
                Assert.Same(host.Instrument, host.Window.MainInstrument);
                Assert.False(other.IsSelected());
                // The clicked grid is flagged as the main item, and the other instrument loses its
                // selection.
                Assert.True(grid.IsSelectedAsMainItem);

                ((IViVariableArrayInstrument)other).IsMainItem = true;
                Assert.Same(other, host.Window.MainInstrument);
                Assert.False(host.Instrument.IsMainItem() || grid.IsSelectedAsMainItem);
            }
        }

        [Fact]
        public void ARightClickInTheGridShowsThatInstrumentsMenuForTheLayoutPoint()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                // The subclass records the menu and point that the layout asked for, so both can
                // be checked after the right click.
                MenuNotingInstrument other = new MenuNotingInstrument();
                host.Window.AddInstrument(other, new Rectangle(520, 10, 110, 380));
                MultiVarArray grid = other.VariableRowArray;
                // The centre of the first column's header, in the grid window's coordinates.
                Point header = Center(grid.Columns[0].Header.Bounds);

                ClickThroughLayout(host, grid, MouseButtons.Right, header);
                Assert.True(other.IsMainItem());
                // The menu is requested for the layout point: the grid's own position plus the
                // point inside the grid.
                Assert.Equal(new Point(grid.Left + header.X, grid.Top + header.Y), other.Point);
                Assert.True(other.Menu.Visible);
                // Closing the menu keeps it from staying open into later tests.
                other.Menu.Close();
            }
        }

        // ---- Command strings ----

        [Fact]
        public void SelectionCommandsMoveSelectionAndFocus()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Selects row 0 and focuses column 2 as the starting point for the key and command
                // moves.
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);

                // The Down key goes through the host's key binding of the selection context.
                Message down = Message.Create(grid.Handle, 0x0100, (IntPtr)Keys.Down, IntPtr.Zero);
                Assert.True(host.Window.PreFilterMessage(ref down));
                Assert.Equal(new[] { 1 }, Selected(host));
                Assert.Equal((1, 2), Focus(grid));

                // There are four cells, 0..3. The first step reaches column 3 and the second stays
                // there, so the focus stops at the edge and does not wrap.
                Send(host, "SelectionOneRight");
                Assert.Equal((1, 3), Focus(grid));
                Send(host, "SelectionOneRight");
                Assert.Equal((1, 3), Focus(grid));
                Send(host, "SelectionCellFirst");
                Assert.Equal((1, 0), Focus(grid));
                // Column 0 is the left edge; moving left there leaves the focus unchanged.
                Send(host, "SelectionOneLeft");
                Assert.Equal((1, 0), Focus(grid));
                Send(host, "SelectionCellLast");
                Assert.Equal((1, 3), Focus(grid));
                // SelectionEnd selects the last row and keeps column 3 as the focused cell.
                Send(host, "SelectionEnd");
                Assert.Equal(new[] { 3 }, Selected(host));
                Assert.Equal((3, 3), Focus(grid));
                // At the last row, one more step down changes nothing.
                Send(host, "SelectionOneDown");
                Assert.Equal((3, 3), Focus(grid));
                Send(host, "SelectionOneUp");
                Assert.Equal(new[] { 2 }, Selected(host));
                // SelectionHome goes to row 0 and also resets the focused column to 0.
                Send(host, "SelectionHome");
                Assert.Equal(new[] { 0 }, Selected(host));
                Assert.Equal((0, 0), Focus(grid));
            }

            // On an array without rows the up and down commands move nothing.
            using (TestHost empty = new TestHost())
            {
                // Send still asserts that the commands are handled, so on an array without rows
                // they succeed without moving anything.
                Send(empty, "SelectionOneDown");
                Send(empty, "SelectionOneUp");
            }
        }

        [Fact]
        public void AddCommandsGrowAndShrinkTheRangeFromTheAnchor()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Row 1 becomes the anchor for the add commands.
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);

                // Each add step moves the far end of the range by one: 1..2, then 1..3.
                Send(host, "SelectionAddOneDown");
                Send(host, "SelectionAddOneDown");
                Assert.Equal(new[] { 1, 2, 3 }, Selected(host));

                // Three steps up move the far end 3 → 2 → 1 → 0. That passes the anchor, so the
                // range ends as 0..1 with focus on row 0.
                Send(host, "SelectionAddOneUp");
                Send(host, "SelectionAddOneUp");
                Send(host, "SelectionAddOneUp");
                Assert.Equal(new[] { 0, 1 }, Selected(host));
                Assert.Equal((0, 2), Focus(grid));
            }
        }

        [Fact]
        public void PreSelectionMovesWithoutSelectingUntilPreSelectToggles()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Row 0 stays the only selected row while the pre-selection marker moves.
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);

                // Two pre-steps move the focus and the pre-selection mark to row 2 without
                // selecting it; row 1 is no longer marked.
                Send(host, "SelectionPreOneDown");
                Send(host, "SelectionPreOneDown");
                Assert.Equal(new[] { 0 }, Selected(host));
                Assert.Equal((2, 2), Focus(grid));
                Assert.True(host.Row(2).IsPreSelected);
                Assert.False(host.Row(1).IsPreSelected);

                // PreSelect toggles the pre-selected row into the selection, adding row 2.
                Send(host, "SelectionPreSelect");
                Assert.Equal(new[] { 0, 2 }, Selected(host));

                // A second PreSelect removes row 2 again, and the row stays pre-selected.
                Send(host, "SelectionPreSelect");
                Assert.Equal(new[] { 0 }, Selected(host));
                Assert.True(host.Row(2).IsPreSelected);

                // One pre-step up moves the mark from row 2 to row 1.
                Send(host, "SelectionPreOneUp");
                Assert.True(host.Row(1).IsPreSelected);
                Assert.False(host.Row(2).IsPreSelected);
            }
        }

        [Fact]
        public void SelectAllRowsCommandSetsFlagsAndFocusesTheFirstCell()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.None);
                // Subscribe after the click so only events raised by the command are recorded.
                List<string> events = RecordRowSelection(host);

                // Selects every row and puts the focus on row 0, column 0, raising no per-row
                // events, like the root cell click.
                Send(host, "SelectionAllRows");

                Assert.Equal(new[] { 0, 1, 2, 3 }, Selected(host));
                Assert.Equal((0, 0), Focus(grid));
                Assert.Empty(events);
            }
        }

        [Fact]
        public void MoveRowCommandsMoveTheSelectedBlockOneStep()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                // Shift from anchor 1 selects the block 1..2, holding M/B and M/C.
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.Shift);

                // The block swaps with M/D below it and its selection moves to rows 2..3.
                Send(host, "SelectionMoveRowDown");
                Assert.Equal(new[] { "M/A", "M/D", "M/B", "M/C" }, Paths(host));
                Assert.Equal(new[] { 2, 3 }, Selected(host));

                // The block already touches the bottom, so a second step down leaves the order as
                // it is.
                Send(host, "SelectionMoveRowDown");
                Assert.Equal(new[] { "M/A", "M/D", "M/B", "M/C" }, Paths(host));

                // Up steps: rows 2..3 → 1..2 (A,B,C,D) → 0..1 (B,C,A,D); the third step is at the
                // top and changes nothing.
                Send(host, "SelectionMoveRowUp");
                Send(host, "SelectionMoveRowUp");
                Send(host, "SelectionMoveRowUp");
                Assert.Equal(new[] { "M/B", "M/C", "M/A", "M/D" }, Paths(host));
                // Reordering rows marks the layout as modified.
                Assert.True(host.Window.IsModified);
            }
        }

        [Fact]
        public void AllArrayCommandsAreEnabledAndHandledByTheInstrument()
        {
            // Every array command name that must report as supported, in no particular order.
            string[] names =
            {
                "SelectionOneUp", "IndicatorReset", "SortByCurColUp", "SelectionOneDown", "SortByCurColDown", "SelectionOneLeft",
                "SelectionAllRows", "ComboboxDropdown", "ConfigureColumns", "SelectionOneRight", "SelectionAddOneUp", "SelectionPreOneUp",
                "SelectionCellLast", "SelectionPageDown", "SelectionAddOneDown", "SelectionPreOneDown", "ToggleValueCellType",
                "SelectionPreSelect", "SelectionCellFirst", "SelectionMoveRowUp", "SelectionHome", "ConfigureCell", "SelectionEnd",
                "EditingStart", "SelectionPageUp", "SelectionMoveRowDown", "BitsToggle", "PasteValue", "RowDelete", "ButtonPress",
            };

            using (TestHost host = new TestHost(FourRows))
            {
                // Selects row 1 and focuses column 0 so the commands have a target.
                Click(host.Instrument.VariableRowArray, CellPoint(host.Instrument.VariableRowArray, 1, 0), MouseButtons.Left, Keys.None);

                foreach (string name in names)
                {
                    Assert.Equal(CommandIDSupportedType.CommandIDIsSupported, host.Instrument.IsCommandIDSupported(Cmd + name));
                }

                // A name under the prefix that is not a known command is prohibited, not just
                // unsupported.
                Assert.Equal(CommandIDSupportedType.CommandIDSupportProhibition, host.Instrument.IsCommandIDSupported(Cmd + "Unknown"));
                // The general instrument increment command is supported too, outside the array
                // prefix.
                Assert.Equal(CommandIDSupportedType.CommandIDIsSupported, host.Instrument.IsCommandIDSupported("Visualization.Instruments.IncrementSmall"));
                // Every name except BitsToggle must also be handled when sent; the name is passed
                // as the message of a failed assertion.
                Assert.All(names.Where(n => n != "BitsToggle"), name => Assert.True(host.Window.SendCommand(host.Instrument, Cmd + name), name));
                // An unknown command is not handled, so SendCommand returns false.
                Assert.False(host.Window.SendCommand(host.Instrument, Cmd + "Unknown"));
            }
        }

        [Fact]
        public void KeyboardContextStacksSelectionOverMiscOnlyWithRows()
        {
            // Host without rows, so only the misc context is active.
            using (TestHost host = new TestHost())
            {
                Assert.Equal("VariableArray_Misc", host.Instrument.KeyboardContext.Name);

                // Connecting the first variable adds the selection context on top, with the misc
                // context as its parent.
                host.Connect(host.Platform.AddVariable("M/A"));

                Assert.Equal("VariableArray_Selection", host.Instrument.KeyboardContext.Name);
                Assert.Equal("VariableArray_Misc", host.Instrument.KeyboardContext.Parent.Name);
            }
        }

        // ---- Edit, press, paste, increment ----

        [Fact]
        public void IncrementCommandsStepTheFirstSelectedRowWithBeginValueEnd()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                // Rows 1 and 2 both start at 50, so a step shows up in whichever row it is applied
                // to.
                host.Platform.Write("M/B", 50.0);
                host.Platform.Write("M/C", 50.0);
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                // Rows 1 and 2 are selected; only the first selected row, M/B, is changed.
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.Shift);
                List<string> events = new List<string>();
                // The three events are recorded in order to check that each step is bracketed by
                // begin and end.
                host.Instrument.BeginValueChange += (i, r) => events.Add("begin");
                host.Instrument.ValueChanged += (i, r) => events.Add("value");
                host.Instrument.EndValueChange += (i, r) => events.Add("end");

                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.Instruments.IncrementSmall"));
                Assert.Equal(51.0, host.Platform.Read("M/B"));
                Assert.Equal(50.0, host.Platform.Read("M/C"));
                Assert.Equal(new[] { "begin", "value", "end" }, events);

                // After the small step, M/B is 51. Big up, small down and two big down give 51 + B
                // - 1 - 2B = 40, so the big step is 10 and the small step is 1.
                host.Window.SendCommand(host.Instrument, "Visualization.Instruments.IncrementBig");
                host.Window.SendCommand(host.Instrument, "Visualization.Instruments.DecrementSmall");
                host.Window.SendCommand(host.Instrument, "Visualization.Instruments.DecrementBig");
                host.Window.SendCommand(host.Instrument, "Visualization.Instruments.DecrementBig");
                Assert.Equal(40.0, host.Platform.Read("M/B"));
            }
        }

        [Fact]
        public void IncrementWithoutSelectionIsHandledAndWritesNothing()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                host.Platform.Write("M/D", 5.0);
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // A plain click and then a Control click on the same row 3 toggle it off, leaving
                // no row selected while the focus stays on row 3.
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.None);
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.Control);
                Assert.Empty(Selected(host));

                // With nothing selected, the increment still counts as handled and M/D keeps 5.
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.Instruments.IncrementSmall"));
                Assert.Equal(5.0, host.Platform.Read("M/D"));
            }
        }

        [Fact]
        public void PasteValueWritesTheClipboardTextToTheFocusedRowAndIsHandled()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.None);
                // Sets the system clipboard, which the paste command reads.
                Clipboard.SetText("12.5");
                int events = 0;
                host.Instrument.ValueChanged += (i, r) => events++;

                // The pasted text is parsed and written to the focused row, M/C, as 12.5.
                Assert.True(host.Window.SendCommand(host.Instrument, Cmd + "PasteValue"));
                Assert.Equal(12.5, host.Platform.Read("M/C"));
                // Pasting raises no ValueChanged, unlike the increment commands.
                Assert.Equal(0, events);
            }
        }

        [Fact]
        public void EditingStartOpensTheEditorOfTheFocusedValueCell()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Focuses row 1's value cell in column 2, whose editor the command opens.
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);

                Send(host, "EditingStart");

                Assert.True(grid.IsCurrentlyEditing);
                Assert.NotNull(grid.ActiveEditingControl);
            }
        }

        [Fact]
        public void TypingADigitStartsEditingInTheCellThatWantsIt()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Focuses column 0, which does not take typed input itself.
                Click(grid, CellPoint(grid, 1, 0), MouseButtons.Left, Keys.None);

                // A key message for the digit 7. The instrument starts editing in the row's cell
                // that accepts it and moves the focus there, to column 2, passing on the digit as
                // the editor's first text.
                Message seven = Message.Create(grid.Handle, 0x0100, (IntPtr)(int)Keys.D7, IntPtr.Zero);
                Assert.True(host.Window.PreFilterMessage(ref seven));

                Assert.True(grid.IsCurrentlyEditing);
                Assert.Equal((1, 2), Focus(grid));
                Assert.Equal("7", ((Control)grid.ActiveEditingControl).Text);
            }
        }

        [Fact]
        public void KeysGoToTheOpenEditorAndOtherwiseToTheGrid()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);

                // Records KeyDown events to show which keys are passed to the grid.
                List<Keys> gridKeys = new List<Keys>();
                grid.KeyDown += (s, e) => gridKeys.Add(e.KeyCode);
                bool terminate = false;
                // F5 is not consumed (terminate stays false) and is handed to the grid exactly
                // once.
                host.Instrument.PerformPreFilterMessage(Message.Create(grid.Handle, 0x0100, (IntPtr)(int)Keys.F5, IntPtr.Zero), ref terminate);
                Assert.False(terminate);
                Assert.Equal(Keys.F5, Assert.Single(gridKeys));

                // With the editor open, messages addressed to it are kept for the editor.
                Send(host, "EditingStart");
                Control editor = (Control)grid.ActiveEditingControl;
                // Clears the editor first so the typed character is its whole text.
                editor.Text = string.Empty;
                // A character message for '5' addressed to the editor's handle is consumed and
                // lands in the editor.
                host.Instrument.PerformPreFilterMessage(Message.Create(editor.Handle, 0x0102, (IntPtr)'5', IntPtr.Zero), ref terminate);

                Assert.True(terminate);
                Assert.Equal("5", editor.Text);
            }
        }

        [Fact]
        public void ComboboxDropdownAndButtonPressOpenTheEditorOfAnAlphanumericCell()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                // A Control click adds row 2, so two rows are selected before the dropdown.
                Click(grid, CellPoint(grid, 2, 2), MouseButtons.Left, Keys.Control);

                // Opening the dropdown edits the focused row's cell and narrows the selection to
                // that row, 2.
                Send(host, "ComboboxDropdown");
                Assert.True(grid.IsCurrentlyEditing);
                Assert.Equal(new[] { 2 }, Selected(host));

                // Clearing the active editor ends editing, so ButtonPress has to open it again.
                grid.ActiveEditingControl = null;
                Send(host, "ButtonPress");
                Assert.True(grid.IsCurrentlyEditing);
            }
        }

        [Fact]
        public void BitsToggleOpensNoDialogForAReadOnlyRow()
        {
            using (TestHost host = new TestHost())
            {
                // A single read-only variable; its value 3 must stay unchanged.
                host.Connect(host.Platform.AddVariable("M/R", readOnly: true));
                host.Platform.Write("M/R", 3.0);
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);

                Send(host, "BitsToggle");

                Assert.Equal(3.0, host.Platform.Read("M/R"));
                // Besides the host window no form is open, so no bits dialog was shown.
                Assert.Empty(Application.OpenForms.OfType<Form>().Where(f => f != host.Window));
            }
        }

        [Fact]
        public void CtrlEditingKeysGoToTheEditorOtherCtrlKeysDoNot()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                // The editor starts with the text "12".
                host.Platform.Write("M/B", 12.0);
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                Send(host, "EditingStart");
                // The value cell's editor is a TextBox, which lets selection and text be read
                // after each key.
                TextBox box = (TextBox)grid.ActiveEditingControl;
                IntPtr editor = box.Handle;
                // Clears the selection so Ctrl+A has to select the whole text itself.
                box.Select(0, 0);
                Clipboard.SetText("77");

                // Control is held for all three keys and released when the block ends.
                using (HoldKeys(Keys.Control))
                {
                    bool terminate = false;
                    // Ctrl+A is consumed and sent to the editor. DoEvents lets the editor handle
                    // the message before its selection is read.
                    host.Instrument.PerformPreFilterMessage(Message.Create(editor, 0x0100, (IntPtr)(int)Keys.A, IntPtr.Zero), ref terminate);
                    Assert.True(terminate);
                    Application.DoEvents();
                    Assert.Equal("12", box.SelectedText);
                    terminate = false;
                    // Ctrl+V pastes the clipboard over the selected text, replacing "12" with
                    // "77".
                    host.Instrument.PerformPreFilterMessage(Message.Create(editor, 0x0100, (IntPtr)(int)Keys.V, IntPtr.Zero), ref terminate);
                    Application.DoEvents();
                    Assert.Equal("77", box.Text);

                    terminate = false;
                    // Ctrl+Up is not an editing key, so it is not consumed here.
                    host.Instrument.PerformPreFilterMessage(Message.Create(editor, 0x0100, (IntPtr)(int)Keys.Up, IntPtr.Zero), ref terminate);
                    Assert.False(terminate);
                }
            }
        }

        [Fact]
        public void TheFocusedElementIsOfferedToThePropertyGrid()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                // Row 1 and row 3, both focused in column 2, give two selected cells in one
                // column.
                Click(grid, CellPoint(grid, 3, 2), MouseButtons.Left, Keys.Control);

                // The cells are listed in row order, together with the column's header and one
                // variable manager per selected row.
                Assert.Equal(new[] { host.Row(1)[2], host.Row(3)[2] }, host.Instrument.SelectedCells);
                Assert.Same(grid.Columns[2].Header, host.Instrument.SelectedColumn);
                Assert.Equal(2, host.Instrument.SelectedVariableManager.Count());
                // The property grid offers SelectedCells while the focus is on a value cell.
                Assert.Contains("SelectedCells", PropertyNames(host));

                // Moving the focus to column 0 swaps the offered property from SelectedCells to
                // SelectedRows.
                Send(host, "SelectionCellFirst");
                Assert.DoesNotContain("SelectedCells", PropertyNames(host));
                Assert.Contains("SelectedRows", PropertyNames(host));
            }
        }

        // ---- Configure the focused element (reduced: Full is false) ----

        [Fact]
        public void ConfigureCommandsAndRowHeaderDoubleClickOpenNoDialogWithoutFullFeatures()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                int dialogs = 0;
                // The handler counts and closes each configuration dialog, so a dialog that did
                // open would neither stay open nor block the test.
                EventHandler shown = (s, e) => { dialogs++; ((Form)s).Close(); };
                // The event is static, so the finally block always unsubscribes; otherwise later
                // tests would keep counting into this handler.
                ConnectableInstrument.ConfigurationDialogShown += shown;

                try
                {
                    Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                    // The cell reports itself as configurable, so an empty dialog count means the
                    // dialog was held back, not that the cell rejected it.
                    Assert.True(host.Row(1)[2].IsConfigurable());
                    Assert.True(host.Window.SendCommand(host.Instrument, Cmd + "ConfigureCell"));
                    Assert.True(host.Window.SendCommand(host.Instrument, Cmd + "ConfigureColumns"));
                    // Double-clicking row 1's header is the third way to configure, and it is
                    // driven through the protected handler.
                    Invoke(grid, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, RowHeaderPoint(grid, 1).X, RowHeaderPoint(grid, 1).Y, 0));
                }
                finally
                {
                    ConnectableInstrument.ConfigurationDialogShown -= shown;
                }

                Assert.Equal(0, dialogs);
                Assert.Empty(Application.OpenForms.OfType<Form>().Where(f => f != host.Window));
            }
        }

        [Fact]
        public void FullFeatureCommandsChangeNothingWithoutFullFeatures()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                // Remembers the cell's type to show that ToggleValueCellType left it unchanged.
                Type cellType = host.Row(1)[2].GetType();
                int objectChanged = 0;
                // Subscribed after the click, so the count covers only the three commands.
                host.Instrument.ObjectChanged += (s, e) => objectChanged++;

                Send(host, "SortByCurColDown");
                Send(host, "ToggleValueCellType");
                Send(host, "RowDelete");

                // Neither sorting nor deleting changed the row order or count.
                Assert.Equal(FourRows, Paths(host));
                Assert.Equal(cellType, host.Row(1)[2].GetType());
                // Across the three commands exactly one ObjectChanged is raised.
                Assert.Equal(1, objectChanged);
            }
        }

        // ---- Scrolling ----

        [Fact]
        public void SelectionEndScrollsTheFocusedCellIntoView()
        {
            // Thirty rows do not fit, so the vertical scroll bar appears.
            using (TestHost host = new TestHost(ManyRows(30)))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);
                Assert.True(grid.VerticalScrollBar.Visible);
                Assert.Equal(0, grid.VerticalScrollBar.Value);

                Send(host, "SelectionEnd");

                // Converts the last row's cell bounds to window coordinates, to check against the
                // client area.
                Rectangle visible = grid.RemoveScrollOffset(host.Row(29)[3].Bounds);
                Assert.True(grid.VerticalScrollBar.Value > 0);
                // The cell bottom lies inside the client area, and its top sits below the header's
                // root cell, so the header row does not hide it.
                Assert.True(visible.Bottom <= grid.ClientSize.Height, visible.ToString());
                Assert.True(visible.Top >= grid.Header.RootCell.Bottom);

                // Going back to row 0 scrolls fully back to the top.
                Send(host, "SelectionHome");
                Assert.Equal(0, grid.VerticalScrollBar.Value);
            }
        }

        [Fact]
        public void PageDownMovesByTheVisibleRowsAndScrolls()
        {
            using (TestHost host = new TestHost(ManyRows(30)))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 0, 2), MouseButtons.Left, Keys.None);
                // Reads the visible row range before scrolling. For example, with rows 0..9
                // visible, one page down from row 0 lands on row 9.
                grid.GetIndicesOfFirstAndLastVisibleRow(out int first, out int last);

                Send(host, "SelectionPageDown");
                Assert.Equal((last - first, 2), Focus(grid));
                Assert.Equal(new[] { last - first }, Selected(host));

                // The second page reaches beyond the visible rows, so the grid must scroll.
                Send(host, "SelectionPageDown");
                Assert.True(grid.VerticalScrollBar.Value > 0);

                // Two pages up return to row 0, keep column 2 and scroll back to the top.
                Send(host, "SelectionPageUp");
                Send(host, "SelectionPageUp");
                Assert.Equal((0, 2), Focus(grid));
                Assert.Equal(0, grid.VerticalScrollBar.Value);
            }
        }

        [Fact]
        public void MouseWheelOverTheInstrumentScrollsTheGrid()
        {
            using (TestHost host = new TestHost(ManyRows(30)))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // A point inside the instrument, in the layout window's coordinates, where the
                // wheel event is delivered.
                Point point = new Point(host.Instrument.ClientPosition.Left + 50, host.Instrument.ClientPosition.Top + 100);

                // A wheel delta of -120 scrolls down, moving the scroll value to 120.
                Invoke(host.Window, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, -120));
                Assert.Equal(120, grid.VerticalScrollBar.Value);

                // A delta of +360 would go to -240; the value stops at 0.
                Invoke(host.Window, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, 360));
                Assert.Equal(0, grid.VerticalScrollBar.Value);
            }
        }

        [Fact]
        public void MouseWheelIsNotTakenWithoutAVerticalScrollBar()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                // Four rows fit, so there is no vertical scroll bar and the wheel is left to
                // others.
                Point inside = new Point(host.Instrument.ClientPosition.Left + 50, host.Instrument.ClientPosition.Top + 100);

                Assert.False(host.Instrument.HandleMouseWheel(inside));
            }
        }

        [Fact]
        public void ScrollingClosesTheEditor()
        {
            using (TestHost host = new TestHost(ManyRows(30)))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Click(grid, CellPoint(grid, 1, 2), MouseButtons.Left, Keys.None);
                Send(host, "EditingStart");
                Assert.True(grid.IsCurrentlyEditing);

                // Changing the scroll value directly ends editing and drops the editor control.
                grid.VerticalScrollBar.Value = 40;

                Assert.False(grid.IsCurrentlyEditing);
                Assert.Null(grid.ActiveEditingControl);
            }
        }

        [Fact]
        public void ScrollBarsFollowTheContentAndScrollToAFocusedColumn()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Four rows and the default column widths fit, so both bars start hidden.
                Assert.False(grid.VerticalScrollBar.Visible);
                Assert.False(grid.HorizontalScrollBar.Visible);

                // Widening one column beyond the client area shows only the horizontal bar.
                grid.Columns[1].Width = 600;
                Assert.True(grid.HorizontalScrollBar.Visible);
                Assert.False(grid.VerticalScrollBar.Visible);

                Click(grid, CellPoint(grid, 1, 0), MouseButtons.Left, Keys.None);
                // Moving to the last column scrolls horizontally until that cell's right edge is
                // inside the client area.
                Send(host, "SelectionCellLast");

                Rectangle visible = grid.RemoveScrollOffset(host.Row(1)[3].Bounds);
                Assert.True(grid.HorizontalScrollBar.Value > 0, "horizontal " + grid.HorizontalScrollBar.Value);
                Assert.True(visible.Right <= grid.ClientSize.Width, visible.ToString());

                // Adds 26 more rows to the four, making 30, so Row(29) exists.
                host.Connect(ManyRows(26).Select(p => host.Platform.AddVariable(p)).ToArray());
                Assert.True(grid.VerticalScrollBar.Visible);
                // The vertical maximum equals the content height, from the top of the first row to
                // the bottom of the last.
                Assert.Equal(host.Row(29).Bottom - host.Row(0).Top, grid.VerticalScrollBar.Maximum);
            }
        }

        [Fact]
        public void DragOverTheBottomEdgeDoesNotAutoScrollWithoutFullFeatures()
        {
            using (TestHost host = new TestHost(ManyRows(30)))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                Rectangle client = host.Instrument.ClientPosition;
                int scrollDistance = 0;
                // A point 5 pixels above the client bottom falls in the bottom auto-scroll area.
                Assert.Equal(VariableArrayInstrument.ScrollArea.Bottom, host.Instrument.GetAutoScrollValue(client.Height - 5, ref scrollDistance));

                Point screen = host.Window.PointToScreen(new Point(client.Left + 50, client.Bottom - 5));
                // A text drag at the same point, in screen coordinates, with key state 1 and all
                // effects allowed.
                DragEventArgs drag = new DragEventArgs(new DataObject("Text", "x"), 1, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
                Invoke(host.Window, "OnDragEnter", drag);
                Invoke(host.Window, "OnDragOver", drag);
                // Pumps messages for 300 ms so any timer-driven auto-scroll would have run.
                DateTime end = DateTime.Now.AddMilliseconds(300);
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                }

                // The grid did not scroll, even though the drag was in the bottom area.
                Assert.Equal(0, grid.VerticalScrollBar.Value);
            }
        }

        // ---- Hit tests ----

        [Fact]
        public void HitTestOfAnAlphanumericCellAsksItsVisualizationForTheSpinButton()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                // Refreshing paints the window and grid so the cell visualizations know their
                // drawn bounds before the hit test.
                host.Window.Refresh();
                grid.Refresh();
                Rectangle cell = grid.RemoveScrollOffset(host.Row(1)[2].Bounds);
                // 9 pixels inside the cell's right edge, at half height, is where the spin button
                // lies; 12 pixels from the left is text.
                Point button = host.Window.PointToClient(grid.PointToScreen(new Point(cell.Right - 9, cell.Top + (cell.Height / 2))));
                Point text = host.Window.PointToClient(grid.PointToScreen(new Point(cell.Left + 12, cell.Top + (cell.Height / 2))));

                // The button point is reported as a widget region and the text point as content.
                Assert.Equal(InstrRegionType.Widget, host.Instrument.QueryHitPointEx(button));
                Assert.Equal(InstrRegionType.Content, host.Instrument.QueryHitPointEx(text));
            }
        }

        [Fact]
        public void WindowMessagesOfTheGridAreSentBackOnlyFromOutsideItsClientArea()
        {
            using (TestHost host = new TestHost(FourRows))
            {
                VariableRowArray grid = host.Instrument.VariableRowArray;
                int moves = 0;
                // Counts the grid's MouseMove events to see whether a message was passed back to
                // it.
                grid.MouseMove += (s, e) => moves++;
                Point inside = CellPoint(grid, 1, 1);

                // A mouse-move message with lParam packed as (y << 16) | x; for example, x 30 and
                // y 40 give 2621470. Inside the client area it is not passed back.
                host.Instrument.PerformWindowMessage(Message.Create(grid.Handle, 0x0200, IntPtr.Zero, (IntPtr)((inside.Y << 16) | inside.X)));
                Assert.Equal(0, moves);

                // The same row's height but x beyond the grid's width is outside the client area,
                // so the message reaches the grid once.
                host.Instrument.PerformWindowMessage(Message.Create(grid.Handle, 0x0200, IntPtr.Zero, (IntPtr)((inside.Y << 16) | (grid.Width + 5))));
                Assert.Equal(1, moves);
            }
        }

        /// <summary>
        /// Sends an array command and asserts it was handled, naming the command if it was not.
        /// </summary>
        private static void Send(TestHost host, string name)
        {
            Assert.True(host.Window.SendCommand(host.Instrument, Cmd + name), name);
        }

        /// <summary>
        /// Builds distinct paths; ManyRows(3) gives "M/V0", "M/V1", "M/V2".
        /// </summary>
        private static string[] ManyRows(int count)
        {
            return Enumerable.Range(0, count).Select(i => "M/V" + i).ToArray();
        }

        /// <summary>
        /// Reads each row's variable path in row order, to check how rows were moved.
        /// </summary>
        private static string[] Paths(TestHost host)
        {
            return Enumerable.Range(0, host.Instrument.Rows.Count).Select(i => host.Row(i).VariableManager.GetVariableInfo().Path).ToArray();
        }

        /// <summary>
        /// Returns the focused row and column; a column of -1 means the row header.
        /// </summary>
        private static (int, int) Focus(MultiVarArray grid)
        {
            return (grid.GetIndexOfFocusedRow(), grid.GetIndexOfFocusedCol());
        }

        /// <summary>
        /// Each entry reads "index:selected", with the index looked up when the event fires, for
        /// example "2:True".
        /// </summary>
        private static List<string> RecordRowSelection(TestHost host)
        {
            List<string> events = new List<string>();
            host.Instrument.RowSelectionStateChanged += (instrument, row, selected) => events.Add(host.Instrument.Rows.IndexOf((VariableRow)row) + ":" + selected);
            return events;
        }

        /// <summary>
        /// The names of the properties the instrument's type converter offers, which is what the
        /// property grid lists.
        /// </summary>
        private static string[] PropertyNames(TestHost host)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(host.Instrument).GetProperties(host.Instrument).Cast<System.ComponentModel.PropertyDescriptor>().Select(p => p.Name).ToArray();
        }

        /// <summary>
        /// Reads the Text of a private header field of the instrument by reflection; the field name
        /// must match exactly.
        /// </summary>
        private static string HeaderPart(TestHost host, string field)
        {
            object part = typeof(VariableArrayInstrument).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.Instrument);
            return (string)part.GetType().GetProperty("Text").GetValue(part);
        }

        /// <summary>
        /// Integer centre; for bounds (10, 20, 100, 30) it gives (60, 35).
        /// </summary>
        private static Point Center(Rectangle bounds)
        {
            return new Point(bounds.Left + (bounds.Width / 2), bounds.Top + (bounds.Height / 2));
        }

        /// <summary>
        /// Shifts the header bounds up by the vertical scroll offset to get the point in window
        /// coordinates.
        /// </summary>
        private static Point RowHeaderPoint(MultiVarArray grid, int row)
        {
            Rectangle bounds = grid.Rows[row].Header.Bounds;
            bounds.Offset(0, -grid.VerticalScrollValue);
            return Center(bounds);
        }

        /// <summary>Presses a button on the grid window (no release), with the modifiers held.</summary>
        private static void Press(Control grid, Point point, MouseButtons button, Keys modifiers)
        {
            using (HoldKeys(modifiers))
            {
                Invoke(grid, "OnMouseDown", new MouseEventArgs(button, 1, point.X, point.Y, 0));
            }
        }

        /// <summary>
        /// The indices of the selected rows in ascending order; empty when no row is selected.
        /// </summary>
        private static int[] Selected(TestHost host)
        {
            return Enumerable.Range(0, host.Instrument.Rows.Count).Where(i => host.Row(i).IsSelected).ToArray();
        }

        /// <summary>The centre of a cell in the grid window's coordinates.</summary>
        private static Point CellPoint(MultiVarArray grid, int row, int column)
        {
            // RemoveScrollOffset turns the cell's content bounds into the grid window's
            // coordinates.
            Rectangle bounds = grid.RemoveScrollOffset(grid.Rows[row][column].Bounds);
            return new Point(bounds.Left + (bounds.Width / 2), bounds.Top + (bounds.Height / 2));
        }

        /// <summary>Presses and releases a button on the grid window, as the window gets it, with the modifiers held.</summary>
        private static void Click(Control grid, Point point, MouseButtons button, Keys modifiers)
        {
            // Modifiers stay held across both down and up, since some changes, such as Control
            // toggling, are applied on release.
            using (HoldKeys(modifiers))
            {
                Invoke(grid, "OnMouseDown", new MouseEventArgs(button, 1, point.X, point.Y, 0));
                Invoke(grid, "OnMouseUp", new MouseEventArgs(button, 1, point.X, point.Y, 0));
            }
        }

        /// <summary>Presses and releases a button as the layout's message loop hands it on: to the layout's filter, then to the window.</summary>
        private static void ClickThroughLayout(TestHost host, Control window, MouseButtons button, Point point)
        {
            // Picks the left or right button-down message; the release message follows it by one,
            // as down + 1.
            int down = button == MouseButtons.Left ? 0x0201 : 0x0204;

            // The down message carries the pressed button's flag, 1 for left and 2 for right; the
            // up message carries none.
            foreach ((int msg, int buttons) in new[] { (down, button == MouseButtons.Left ? 1 : 2), (down + 1, 0) })
            {
                Message m = Message.Create(window.Handle, msg, (IntPtr)buttons, (IntPtr)((point.Y << 16) | point.X));
                // When the layout's filter consumes the message it stops there; otherwise it goes
                // on to the window, as the message loop would send it.
                if (!host.Window.PreFilterMessage(ref m))
                {
                    window.WindowTarget.OnMessage(ref m);
                }
            }
        }

        private static void Invoke(Control control, string handler, EventArgs e)
        {
            // Finds the protected handler whose parameter type is exactly the argument's runtime
            // type, and calls it on the control so overrides run.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Holds modifier keys: marks them pressed in Mono's X11 key state table, which Control.ModifierKeys reads.
        /// </summary>
        private static IDisposable HoldKeys(Keys modifiers)
        {
            // Reaches the X11 driver's static keyboard object by reflection, then its key state
            // byte array.
            object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] table = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            // Maps each requested modifier to its key code in the table: 0x10 for Shift, 0x11 for
            // Control, 0x12 for Alt.
            int[] keys = new[] { (Keys.Shift, 0x10), (Keys.Control, 0x11), (Keys.Alt, 0x12) }.Where(k => (modifiers & k.Item1) != 0).Select(k => k.Item2).ToArray();

            foreach (int key in keys)
            {
                // The high bit, 0x80, marks a key as down in the table.
                table[key] = 0x80;
            }

            // Disposing sets each held key back to 0, whatever its state was before the hold.
            return new Release(() => Array.ForEach(keys, key => table[key] = 0));
        }

        /// <summary>The instrument, noting the last menu it gave the layout and the point it was for.</summary>
        private sealed class MenuNotingInstrument : VariableArrayInstrument
        {
            public ContextMenuStrip Menu { get; private set; }

            public Point Point { get; private set; }

            /// <summary>
            /// Stores the requested point and the menu the base returns, then hands that menu on
            /// unchanged.
            /// </summary>
            public override ContextMenuStrip GetContextMenu(Point point)
            {
                this.Point = point;
                return this.Menu = base.GetContextMenu(point);
            }
        }

        /// <summary>
        /// Runs the given action once for each Dispose call, so a using block can undo HoldKeys.
        /// </summary>
        private sealed class Release : IDisposable
        {
            private readonly Action action;

            public Release(Action action) => this.action = action;

            public void Dispose() => this.action();
        }
    }
}
