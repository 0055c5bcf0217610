/*
 * Drives the multi-variable array instrument the way a script and a UI Automation client would.
 * Each test builds a TestHost from a list of variable paths, one row per path, and then works only
 * through the IVi* interfaces or the provider tree. It checks the effect on the instrument, its
 * grid and the platform's variables. The COM-side tests pin down event order, index and
 * deleted-object exceptions, clamping and calls from another thread. The automation tests walk the
 * tree with the Children and NameOf helpers and compare names, ids and screen bounds; each test
 * disposes its TestHost at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// The COM-style automation API called through its interfaces as a script does,
    /// and the UI Automation tree the host asks the instrument for.
    /// </summary>
    public class AutomationJobTests
    {
        // A value set through IViRow reaches the variable, with the begin/changed/end events.
        [Fact]
        public void RowValueSetThroughIViRowReachesTheVariableAndFiresTheEvents()
        {
            // Two paths give two rows, and row 1 is bound to Torque, so the write below must land
            // there. Speed, which this test never writes, must read back null.
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                IViRow row = instrument.Rows.Item(1);
                var log = new List<string>();
                // Each handler logs whether the row passed in is the very object the script holds,
                // and the begin handler also checks the instrument. So "begin TrueTrue" means both
                // references matched, not just equal values.
                host.Instrument.BeginValueChange += (i, r) => log.Add("begin " + (r == row) + (i == instrument));
                host.Instrument.ValueChanged += (i, r) => log.Add("changed " + (r == row));
                host.Instrument.EndValueChange += (i, r) => log.Add("end " + (r == row));

                // One write is expected to raise BeginValueChange, ValueChanged and EndValueChange
                // in that order, each for the same row.
                row.Value = 42.5;

                Assert.Equal(42.5, host.Platform.Read("Model/Engine/Torque"));
                Assert.Equal(42.5, Convert.ToDouble(row.Value));
                Assert.Null(host.Platform.Read("Model/Engine/Speed"));
                Assert.Equal(new[] { "begin TrueTrue", "changed True", "end True" }, log);

                // The same value again: begin and end only.
                log.Clear();
                row.Value = 42.5;
                Assert.Equal(new[] { "begin TrueTrue", "end True" }, log);
            }
        }

        // Rows and columns added through the interfaces and read back; every row gets a cell per column.
        [Fact]
        public void RowsAndColumnsAddedThroughTheInterfacesAreReadBack()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                IViColumns columns = instrument.Columns;
                // The default column count is read, not fixed, so columnCount and columnCount + 1
                // point at the two columns appended below whatever the default layout holds.
                int columnCount = columns.Count;

                // Rows.Add appends: with one row from the host path, the new row sits at index 1
                // and Count becomes 2.
                IViRow added = instrument.Rows.Add();
                IViColumn minMax = columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                IViColumn rangeCheck = columns.Add(VariableArrayColumnTypeConstants.RangeCheckCell);

                Assert.Equal(2, instrument.Rows.Count);
                Assert.Same(added, instrument.Rows.Item(1));
                Assert.Equal(columnCount + 2, columns.Count);
                Assert.Same(minMax, columns.Item(columnCount));
                Assert.Equal(VariableArrayColumnTypeConstants.MinMaxCell, minMax.ColumnType);
                Assert.Equal(VariableArrayColumnTypeConstants.RangeCheckCell, columns.Item(columnCount + 1).ColumnType);
                // The existing row and the new one must both get cells for the appended columns,
                // and each cell's type must follow its column's type (a MinMaxCell column gives a
                // vactMinMax cell).
                foreach (IViRow row in new[] { instrument.Rows.Item(0), added })
                {
                    Assert.Equal(columnCount + 2, row.Cells.Count);
                    Assert.Equal(VariableArrayCellTypeConstants.vactMinMax, ((IViMinMaxCell)row.Cells.Item(columnCount)).CellType);
                    Assert.Equal(VariableArrayCellTypeConstants.vactRangeCheck, ((IViRangeCheckCell)row.Cells.Item(columnCount + 1)).CellType);
                }

                // Enumerations walk the same objects.
                var enumerated = new List<object>();
                // The collections are also walked with foreach, as a script's For Each would; the
                // objects enumerated must be the same instances that Item returns.
                foreach (object column in columns)
                {
                    enumerated.Add(column);
                }

                Assert.Equal(columnCount + 2, enumerated.Count);
                Assert.Same(rangeCheck, enumerated[columnCount + 1]);

                var rowList = new List<object>();
                foreach (object row in instrument.Rows)
                {
                    rowList.Add(row);
                }

                var cellList = new List<object>();
                foreach (object cell in added.Cells)
                {
                    cellList.Add(cell);
                }

                Assert.Equal(new object[] { instrument.Rows.Item(0), added }, rowList);
                Assert.Equal(columnCount + 2, cellList.Count);
                Assert.Same(added.Cells.Item(columnCount), cellList[columnCount]);

                // The added row is connected by the script and writes through.
                host.Platform.AddVariable("Model/Engine/Load", min: 0, max: 100, unit: "%");
                // The new row has no variable yet; it is bound by path string, which must name a
                // variable the platform knows, registered just before.
                added.MainVariable = "Model/Engine/Load";
                added.Value = 55.0;
                Assert.Equal(55.0, host.Platform.Read("Model/Engine/Load"));
                // The row's ToString is expected to contain the variable name, which shows the row
                // now reports its new connection.
                Assert.Contains("Load", host.Row(1).ToString());

                // Clearing drops every row; a script's old row objects are then invalid.
                instrument.Rows.Clear();
                Assert.Equal(0, instrument.Rows.Count);
                // Invalid means that any member access on the old row throws COMException rather
                // than reaching a row that is gone.
                Assert.Throws<COMException>(() => added.Value);
            }
        }

        // A value cell's type changed through IViRow; the LED cell's states edited through IViLedStates.
        [Fact]
        public void ChangeCellTypeGivesAnLedCellWhoseStatesAreEditedThroughTheInterfaces()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViRow row = ((IViVariableArrayInstrument)host.Instrument).Rows.Item(0);

                // Column 2 is the value column in the default layout (indicator, label, value,
                // label), so its cell type may change. The call returns the new cell, which also
                // replaces the old one in Cells.
                object changed = row.ChangeCellType(2, VariableArrayValueCellTypeConstants.vavcLED);

                IViMultistateLedCell led = Assert.IsAssignableFrom<IViMultistateLedCell>(row.Cells.Item(2));
                Assert.Same(changed, led);
                Assert.Equal(VariableArrayCellTypeConstants.vactLED, led.CellType);

                IViLedStates states = led.LedStates;
                int before = states.Count;
                // Add appends, so the new state sits at index before, and Item(before) must return
                // the same object carrying the text just set.
                IViLedState state = states.Add();
                state.Text = "High";
                // Colours cross the interface as OLE ints (0x00BBGGRR), hence
                // ColorTranslator.ToOle both when setting and when comparing.
                state.Color = ColorTranslator.ToOle(Color.Red);
                state.RangeMinSource = 50;
                state.RangeMaxSource = 100;
                Assert.Equal(before + 1, states.Count);
                Assert.Same(state, states.Item(before));
                Assert.Equal("High", states.Item(before).Text);
                Assert.Equal(ColorTranslator.ToOle(Color.Red), state.Color);
                Assert.Equal(50, state.RangeMinSource);

                // The default state is reached through its own property, not through LedStates.
                // Reading led.DefaultState again must show the edits made through the reference
                // held here.
                IViDefaultLedState defaultState = led.DefaultState;
                defaultState.Text = "Off";
                defaultState.Color = ColorTranslator.ToOle(Color.Gray);
                Assert.Equal("Off", led.DefaultState.Text);
                Assert.Equal(ColorTranslator.ToOle(Color.Gray), led.DefaultState.Color);

                // Remove takes a state out of its collection; Clear then empties the collection
                // even after a further Add.
                state.Remove();
                Assert.Equal(before, states.Count);
                states.Add();
                states.Clear();
                Assert.Equal(0, states.Count);

                // Only a value column's cell changes its type.
                Assert.Throws<ArgumentException>(() => row.ChangeCellType(1, VariableArrayValueCellTypeConstants.vavcBar));
            }
        }

        // An LED switching state reports ValueChanged, but not while an automation call switched it.
        [Fact]
        public void LedStateSwitchRaisesValueChangedOnlyOutsideAutomationCalls()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViRow row = ((IViVariableArrayInstrument)host.Instrument).Rows.Item(0);
                var led = (IViMultistateLedCell)row.ChangeCellType(2, VariableArrayValueCellTypeConstants.vavcLED);
                // The one state covers converted values 50..100, so the writes of 60 and 80 fall
                // inside it and 20 and 30 fall outside.
                IViLedState high = led.LedStates.Add();
                high.RangeMinConverted = 50;
                high.RangeMaxConverted = 100;
                int changed = 0;
                host.Instrument.ValueChanged += (i, r) => changed++;
                var speed = host.Platform.GetVariable("Model/Engine/Speed");

                // The script's write reports once, for the row; the LED switching with it stays silent.
                row.Value = 60.0;
                // 60 is inside 50..100, so the LED switches, yet only the row's own write is
                // counted.
                Assert.Equal(1, changed);

                // A value from the platform that switches the LED reports; one that does not, not.
                changed = 0;
                // Starting from 60, the value 20 leaves the range and the switch is counted. 30
                // stays outside, so there is no switch and no count. 80 enters the range again,
                // giving 2.
                speed.Value = 20.0;
                Assert.Equal(1, changed);
                speed.Value = 30.0;
                Assert.Equal(1, changed);
                speed.Value = 80.0;
                Assert.Equal(2, changed);

                // A script moving the range switches the LED silently: the next value finds it switched.
                changed = 0;
                // Moving the minimum to 90 switches the LED, which shows 80, away from the high
                // state inside the automation call. So 85, still below 90, finds it already
                // switched and nothing is counted.
                high.RangeMinConverted = 90;
                speed.Value = 85.0;
                Assert.Equal(0, changed);
            }
        }

        // Appearance set and read back through IViVariableArrayInstrument and IViAlternatingColors.
        [Fact]
        public void AppearanceSetThroughTheInstrumentInterfaceReachesTheTable()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;

                IViAlternatingColors colors = instrument.AlternatingColors;
                colors.Enabled = true;
                // Colours set as OLE ints are read back as Color on the instrument and compared
                // through ToArgb, because Color equality also looks at whether a colour is a named
                // one.
                colors.FirstBackgroundColor = ColorTranslator.ToOle(Color.Yellow);
                colors.SecondForegroundColor = ColorTranslator.ToOle(Color.Blue);
                instrument.SeperatorColor = ColorTranslator.ToOle(Color.Green);
                instrument.ColumnHeaderHeight = 30;
                instrument.RowHeaderWidth = 25;
                instrument.QuickSortEnabled = true;
                instrument.Name = "Array1";
                instrument.Description = "Engine values";
                instrument.ToolTip = "tip";
                instrument.CustomData = "data";

                Assert.True(instrument.AlternatingColors.Enabled);
                Assert.Equal(Color.Yellow.ToArgb(), host.Instrument.AlternatingRowColors.FirstBackgroundColor.ToArgb());
                Assert.Equal(ColorTranslator.ToOle(Color.Blue), instrument.AlternatingColors.SecondForegroundColor);
                Assert.Equal(Color.Green.ToArgb(), host.Instrument.SeperatorColor.ToArgb());
                Assert.Equal(30, instrument.ColumnHeaderHeight);
                Assert.Equal(30, host.Instrument.ColumnHeaderHeight);
                Assert.Equal(25, instrument.RowHeaderWidth);
                Assert.True(instrument.QuickSortEnabled);
                Assert.Equal("Array1", host.Instrument.Name);
                Assert.Equal("Engine values", instrument.Description);
                Assert.Equal("tip", instrument.ToolTip);
                Assert.Equal("data", instrument.CustomData);
                // TypeName names the instrument class and does not follow the Name set above.
                Assert.Equal("VariableArrayInstrument", instrument.TypeName);

                // Sizes are clamped to 0..10000.
                instrument.ColumnHeaderHeight = -5;
                instrument.RowHeaderWidth = 20000;
                // -5 clamps to the lower bound 0, and 20000 clamps to the upper bound 10000.
                Assert.Equal(0, instrument.ColumnHeaderHeight);
                Assert.Equal(10000, instrument.RowHeaderWidth);
            }
        }

        // The cell interfaces: min/max tracking and reset, range check with its event, bar range, button settings.
        [Fact]
        public void CellInterfacesReadAndSetTheirCellsSettings()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                instrument.Columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                instrument.Columns.Add(VariableArrayColumnTypeConstants.RangeCheckCell);
                IViRow row = instrument.Rows.Item(0);
                // With two columns appended to the four default ones, the MinMax cell is at index
                // 4 and the RangeCheck cell at index 5.
                var minMax = (IViMinMaxCell)row.Cells.Item(4);
                var rangeCheck = (IViRangeCheckCell)row.Cells.Item(5);
                int exceeded = 0;
                // The handler adds 1 for this row and 100 for any other row, so exceeded == 1
                // proves exactly one report, for this row.
                host.Instrument.RangeExceeded += (i, r) => exceeded += r == row ? 1 : 100;

                // With the variable's range off, the cell keeps its own range 20..40. Writing 30
                // stays inside; writing 10 falls below and must fire RangeExceeded once.
                rangeCheck.UseVariableRange = false;
                rangeCheck.RangeMinSource = 20;
                rangeCheck.RangeMaxSource = 40;
                row.Value = 30.0;
                row.Value = 10.0;
                // Min and max track the written values: after 30 then 10, Min is 10 and Max is 30.
                // Reset collapses both to 10, the last value written.
                Assert.Equal(10, minMax.Min);
                Assert.Equal(30, minMax.Max);
                Assert.Equal(20, rangeCheck.RangeMinSource);
                Assert.Equal(40, rangeCheck.RangeMaxConverted);
                Assert.Equal(1, exceeded);
                minMax.Reset();
                Assert.Equal(10, minMax.Min);
                Assert.Equal(10, minMax.Max);

                // A bar takes its own range only while it does not use the variable's.
                var bar = (IViBarCell)row.ChangeCellType(2, VariableArrayValueCellTypeConstants.vavcBar);
                // While UseVariableRange is on, setting MaxSource has no effect and the bar keeps
                // 100, the top of the variable's 0..100 range. Only after turning it off does 50
                // stick.
                bar.MaxSource = 50;
                Assert.Equal(100, bar.MaxSource);
                bar.UseVariableRange = false;
                bar.MaxSource = 50;
                Assert.Equal(50, bar.MaxSource);

                // Changing the same column again replaces the bar with a check button; its text,
                // on-value and display flag read back as set.
                var button = (IViCheckButton)row.ChangeCellType(2, VariableArrayValueCellTypeConstants.vavcCheckButton);
                button.Text = "Run";
                button.OnValueSource = 80;
                button.DisplayValue = true;
                Assert.Equal("Run", button.Text);
                Assert.Equal(80, button.OnValueSource);
                Assert.True(button.DisplayValue);

                // The row's host objects answer through their COM interfaces.
                Assert.NotNull(row.ConnectionAssignment);
                Assert.NotNull(row.CustomValueConversion);
                Assert.NotNull(row.DisplaySettings);
                Assert.NotNull(row.AdditionalWriteVariables);
            }
        }

        // A script on another thread is served on the UI thread, errors included.
        [Fact]
        public void CallsFromAScriptThreadRunOnTheUIThread()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                // Row 0 is deleted first so that the script can show a stale row also fails across
                // threads. Torque's row then moves to index 0, which is why Item(0).Value below
                // writes Torque.
                IViRow deleted = instrument.Rows.Item(0);
                deleted.Delete();
                int uiThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                int readOn = 0;
                // The handler records the thread it runs on; it must be the test thread, although
                // the write comes from the script thread.
                host.Instrument.ValueChanged += (i, r) => readOn = System.Threading.Thread.CurrentThread.ManagedThreadId;
                var results = new List<object>();
                Exception failure = null;
                // Exceptions on the script thread are caught and stored so the test thread can
                // assert on them; left uncaught on a worker thread, one would end the process
                // instead of failing the test.
                var script = new System.Threading.Thread(() =>
                {
                    try
                    {
                        instrument.Name = "Scripted";
                        instrument.Rows.Item(0).Value = 8.0;
                        instrument.AlternatingColors.Enabled = true;
                        ((IViHeaderWithVarInfo)instrument.Header).CustomHeaderText = "Script";
                        results.Add(instrument.Columns.Item(1).Width);
                        results.Add(((IViColumnHeader)instrument.Columns.Item(2).Header).Text);
                        results.Add(instrument.Rows.Item(0).Cells.Count);
                        // Record.Exception keeps the expected COMException as a result rather than
                        // letting it reach the catch as a failure.
                        results.Add(Record.Exception(() => deleted.Value));
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                });
                script.Start();
                // The script's calls are served on this thread, so it keeps pumping messages with
                // DoEvents instead of blocking. After 20 seconds the loop gives up, and the
                // IsAlive check below then fails.
                DateTime until = DateTime.Now.AddSeconds(20);
                while (script.IsAlive && DateTime.Now < until)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(5);
                }

                Assert.False(script.IsAlive);
                Assert.Null(failure);
                Assert.Equal("Scripted", host.Instrument.Name);
                Assert.Equal(8.0, host.Platform.Read("Model/Engine/Torque"));
                Assert.Equal(uiThread, readOn);
                Assert.True(host.Instrument.AlternatingRowColors.Enabled);
                Assert.Equal("Script", host.Instrument.CustomHeaderText);
                // What the script read is compared with the grid's own values, proving each read
                // reached the real column and row objects.
                Assert.Equal(host.Instrument.VariableRowArray.Columns[1].Width, results[0]);
                Assert.Equal(host.Instrument.VariableRowArray.Columns[2].Header.Text, results[1]);
                Assert.Equal(host.Instrument.VariableRowArray.Columns.Count, results[2]);
                Assert.IsType<COMException>(results[3]);
            }
        }

        // Selection, z-order, size optimisation and delete through IViVariableArrayInstrument.
        [Fact]
        public void InstrumentCommandsThroughTheInterfaceActOnTheLayout()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IViVariableArrayInstrument first = host.Instrument;
                // A second instrument in the same window gives selection and z-order something to
                // act against.
                var other = new torneTec.Visualization.Instruments.MultiVariableArray.VariableArrayInstrument();
                host.Window.AddInstrument(other, new Rectangle(20, 20, 200, 100));
                IViVariableArrayInstrument second = other;

                Assert.Same(host.Window, first.Parent);
                Assert.Equal(host.Window.LayoutName, first.LayoutName);
                Assert.NotEqual(first.UniqueID, second.UniqueID);

                // Select replaces the selection and SelectMulti adds to it; the first instrument
                // selected stays the main item.
                first.Select();
                second.SelectMulti();
                Assert.True(first.Selected && second.Selected);
                Assert.True(first.IsMainItem);
                first.Deselect();
                Assert.False(first.Selected);
                // A plain Select drops every other selection, so after second then first, only
                // first is selected.
                second.Select();
                first.Select();
                Assert.False(second.Selected);

                // In the window's list, the topmost instrument has the higher index: MoveToTop
                // puts the first at [1], and MoveDown brings it back to [0].
                first.MoveToTop();
                Assert.Same(host.Instrument, host.Window.Instruments[1]);
                first.MoveDown();
                Assert.Same(host.Instrument, host.Window.Instruments[0]);

                // Two rows need far less than the 300 pixels the instrument has.
                int height = host.Instrument.ClientPosition.Height;
                // From the 300-pixel height, the accepted result is 20..200 pixels (height - 100).
                first.OptimizeInstrumentHeight();
                Assert.InRange(host.Instrument.ClientPosition.Height, 20, height - 100);
                first.Redraw();

                // After Delete, the interface object still exists in the script, but every member,
                // Delete included, throws COMException.
                first.Delete();
                Assert.True(host.Instrument.IsDeleted);
                Assert.Throws<COMException>(() => first.Rows);
                Assert.Throws<COMException>(() => first.Name);
                Assert.Throws<COMException>(() => first.Delete());

                // Connect adds a row for a known path and refuses an unknown one.
                second.Connect("Model/Engine/Torque");
                // The second instrument was created without paths, so after Connect it holds
                // exactly the one new row.
                Assert.Equal(1, second.Rows.Count);
                second.Rows.Item(0).Value = 7.0;
                Assert.Equal(7.0, host.Platform.Read("Model/Engine/Torque"));
                Assert.Throws<ArgumentException>(() => second.Connect("Model/Nothing"));
            }
        }

        // IViRow colours, selection, main variable, connection and order.
        [Fact]
        public void RowMembersThroughIViRowActOnTheRow()
        {
            using (TestHost host = new TestHost("Model/A", "Model/B", "Model/C"))
            {
                IViRows rows = ((IViVariableArrayInstrument)host.Instrument).Rows;
                IViRow a = rows.Item(0);
                IViRow b = rows.Item(1);
                IViRow c = rows.Item(2);

                a.UseCustomColor = true;
                a.BackgroundColor = ColorTranslator.ToOle(Color.Orange);
                // A negative OLE colour is not kept: -5 reads back as 0.
                a.ForegroundColor = -5;
                Assert.True(a.UseCustomColor);
                Assert.Equal(Color.Orange.ToArgb(), host.Row(0).BackgroundColor.ToArgb());
                Assert.Equal(0, a.ForegroundColor);

                var selections = new List<bool>();
                // The handler logs true only for b becoming selected, so Contains(true) proves
                // such an event fired.
                host.Instrument.RowSelectionStateChanged += (i, r, selected) => selections.Add(r == b && selected);
                // Selecting through the row object is reflected in IViRow.IsSelected, and
                // selecting b leaves a unselected.
                host.Row(1).Select();
                Assert.True(b.IsSelected);
                Assert.False(a.IsSelected);
                Assert.Contains(true, selections);

                // The main variable is switched by path; the connection reads back that path.
                host.Platform.AddVariable("Model/D", min: 0, max: 10, unit: "A");
                // Switching the main variable redirects writes: 3.0 goes to Model/D while Model/B
                // stays unwritten.
                b.MainVariable = "Model/D";
                b.Value = 3.0;
                Assert.Equal(3.0, host.Platform.Read("Model/D"));
                Assert.Null(host.Platform.Read("Model/B"));
                Assert.Equal("Model/D", b.Connection?.ToString());
                Assert.True(b.IsMainVariableValid);

                // From a, b, c: c.MoveUp gives a, c, b; a.MoveToBottom gives c, b, a; MoveToTop
                // gives a, c, b; MoveDown gives c, a, b, putting a at index 1.
                c.MoveUp();
                Assert.Equal(new[] { a, c, b }, new[] { rows.Item(0), rows.Item(1), rows.Item(2) });
                a.MoveToBottom();
                Assert.Same(a, rows.Item(2));
                a.MoveToTop();
                Assert.Same(a, rows.Item(0));
                a.MoveDown();
                Assert.Same(a, rows.Item(1));
            }
        }

        // A script holding a deleted row, column or instrument gets the COMException; a bad index the IndexOutOfRangeException.
        [Fact]
        public void CallsOnDeletedObjectsThrowCOMExceptionAndBadIndexesIndexOutOfRange()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                IViRows rows = instrument.Rows;
                IViColumns columns = instrument.Columns;

                // Indexes are zero-based and checked. With two rows, Item(2) is one past the end,
                // -1 is below the start, and a cell index equal to the column count is out of
                // range too.
                Assert.Throws<IndexOutOfRangeException>(() => rows.Item(2));
                Assert.Throws<IndexOutOfRangeException>(() => columns.Item(-1));
                Assert.Throws<IndexOutOfRangeException>(() => rows.Item(0).Cells.Item(columns.Count));

                IViRow row = rows.Item(0);
                IViCells cells = row.Cells;
                // The row's Cells collection, taken before the delete, goes stale with the row.
                row.Delete();
                Assert.Equal(1, rows.Count);
                Assert.Throws<COMException>(() => row.Value);
                Assert.Throws<COMException>(() => row.Value = 1.0);
                Assert.Throws<COMException>(() => row.Delete());
                Assert.Throws<COMException>(() => cells.Count);

                IViColumn label = columns.Item(1);
                // ChangeType returns a replacement column at the same index. The old IViColumn
                // then throws, and the replacement itself throws after its own Delete.
                IViColumn replacement = label.ChangeType(VariableArrayColumnTypeConstants.RangeCheckCell);
                Assert.Equal(VariableArrayColumnTypeConstants.RangeCheckCell, columns.Item(1).ColumnType);
                Assert.Same(replacement, columns.Item(1));
                Assert.Throws<COMException>(() => label.Width);
                replacement.Delete();
                Assert.Throws<COMException>(() => replacement.MoveUp());

                IViRow kept = rows.Item(0);
                IViMultistateLedCell led = (IViMultistateLedCell)kept.ChangeCellType(1, VariableArrayValueCellTypeConstants.vavcLED);
                IViLedState state = led.LedStates.Add();
                var header = (IViHeaderWithVarInfo)instrument.Header;
                IViAlternatingColors colors = instrument.AlternatingColors;
                var columnHeader = (IViColumnHeader)columns.Item(0).Header;
                // Deleting the instrument invalidates every object reached through it, all
                // captured beforehand: rows, columns, cells' LED states, header wrappers, colour
                // settings and default states.
                instrument.Delete();
                Assert.Throws<COMException>(() => rows.Count);
                Assert.Throws<COMException>(() => columns.Add(VariableArrayColumnTypeConstants.LabelCell));
                Assert.Throws<COMException>(() => kept.Value);
                Assert.Throws<COMException>(() => state.Text = "x");
                Assert.Throws<COMException>(() => instrument.AlternatingColors);
                Assert.Throws<COMException>(() => header.Visible);
                Assert.Throws<COMException>(() => colors.Enabled = true);
                Assert.Throws<COMException>(() => columnHeader.Text);
                Assert.Throws<COMException>(() => led.DefaultState.Color);
            }
        }

        // IViColumn width, header text, maximise and order.
        [Fact]
        public void ColumnMembersThroughIViColumnActOnTheTable()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViColumns columns = ((IViVariableArrayInstrument)host.Instrument).Columns;
                IViColumn indicator = columns.Item(0);
                IViColumn label = columns.Item(1);
                IViColumn value = columns.Item(2);

                // A width set through IViColumn is the grid column's own Width.
                label.Width = 90;
                Assert.Equal(90, label.Width);
                Assert.Equal(90, host.Instrument.VariableRowArray.Columns[1].Width);

                var header = (IViColumnHeader)value.Header;
                header.Text = "Reading";
                Assert.Equal("Reading", ((IViColumnHeader)columns.Item(2).Header).Text);

                // Maximising fills the grid's free width with that column.
                value.MaximizeColumnWidth();
                var array = host.Instrument.VariableRowArray;
                // Expected content width = grid width - row header width + 1. With a 300-pixel
                // grid and a 20-pixel row header, the columns span 281 pixels.
                Assert.Equal(array.Bounds.Width - array.Header.RowHeader.Width + 1, array.ContentBoundsRight - array.ContentBoundsLeft);

                // From indicator, label, value: MoveToTop gives value, indicator, label; MoveDown
                // gives indicator, value, label; label.MoveUp gives indicator, label, value; and
                // MoveToBottom sends indicator last.
                value.MoveToTop();
                Assert.Same(value, columns.Item(0));
                Assert.Same(indicator, columns.Item(1));
                value.MoveDown();
                Assert.Same(value, columns.Item(1));
                label.MoveUp();
                Assert.Same(label, columns.Item(1));
                indicator.MoveToBottom();
                Assert.Same(indicator, columns.Item(columns.Count - 1));
            }
        }

        // The header wrapper drives the instrument header.
        [Fact]
        public void HeaderWrapperDrivesTheInstrumentHeader()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                var header = (IViHeaderWithVarInfo)((IViVariableArrayInstrument)host.Instrument).Header;
                header.UseCustomHeaderSettings = true;
                header.Visible = true;
                header.DisplayVariableInfo = false;
                header.CustomHeaderText = "Engine";

                Assert.True(host.Instrument.UseCustomHeaderVisibility);
                Assert.True(host.Instrument.Header.Configuration.Visible);
                Assert.False(host.Instrument.Header.Lines.Item(1).Configuration.Visible);
                Assert.Equal("Engine", header.CustomHeaderText);
                Assert.Contains("Engine:", HeaderTexts(host));
                Assert.True(host.Instrument.Header.Bounds.Height > 0);

                // Hiding the header collapses its bounds to height 0, not only its visibility
                // flag.
                header.Visible = false;
                Assert.False(host.Instrument.HeaderVisible);
                Assert.False(host.Instrument.Header.Configuration.Visible);
                Assert.Equal(0, host.Instrument.Header.Bounds.Height);
            }
        }

        /// <summary>
        /// Collects the text of every text cell in the header by walking lines, areas, area lines
        /// and cells in order; cells of other kinds are skipped.
        /// </summary>
        private static List<string> HeaderTexts(TestHost host)
        {
            var texts = new List<string>();
            foreach (var line in host.Instrument.Header.Lines.All)
            {
                foreach (var area in line.Areas.All)
                {
                    foreach (var areaLine in area.Lines.All)
                    {
                        foreach (var cell in areaLine.Cells.All)
                        {
                            if (cell is torneTec.Visualization.Instruments.Header.ITextCell text)
                            {
                                texts.Add(text.Text);
                            }
                        }
                    }
                }
            }

            return texts;
        }

        // The host asks the instrument for its UI Automation provider and walks the tree.
        [Fact]
        public void HostAutomationProviderNavigatesTheTableTree()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                // Torque is given a value so that row 1's value pattern has a known text to show.
                host.Instrument.Name = "Array1";
                host.Platform.GetVariable("Model/Engine/Torque").Value = 12.5;

                // The provider is kept: asking again returns the same root, and the root is its
                // own fragment root.
                var root = Assert.IsAssignableFrom<IRawElementProviderFragmentRoot>(host.Window.GetUIAutomationProvider(host.Instrument));
                Assert.Same(root, host.Window.GetUIAutomationProvider(host.Instrument));
                Assert.Same(root, root.FragmentRoot);
                // The host provider answers the grid's window handle as an int, tying the tree to
                // the grid control.
                Assert.Equal(host.Instrument.VariableRowArray.Handle.ToInt32(), root.HostRawElementProvider.GetPropertyValue(AutomationElementIdentifiers.NativeWindowHandleProperty.Id));
                Assert.Equal("Array1", NameOf(root));
                Assert.Equal(new[] { "Header", "Grid" }, Children(root).Select(NameOf));

                IRawElementProviderFragment grid = Children(root)[1];
                Assert.Same(root, grid.Navigate(NavigateDirection.Parent));
                Assert.Equal(new[] { "Column Header Collection", "Row Collection" }, Children(grid).Select(NameOf));

                // The column header collection starts with the root cell, followed by one header
                // per grid column with AutomationId "Column Header i".
                List<IRawElementProviderFragment> columnHeaders = Children(Children(grid)[0]);
                Assert.Equal("HeaderRootCell", NameOf(columnHeaders[0]));
                Assert.Equal(
                    Enumerable.Range(0, host.Instrument.VariableRowArray.Columns.Count).Select(i => "Column Header " + i),
                    columnHeaders.Skip(1).Select(c => (string)c.GetPropertyValue(AutomationElementIdentifiers.AutomationIdProperty.Id)));

                List<IRawElementProviderFragment> rows = Children(Children(grid)[1]);
                Assert.Equal(new[] { "Row 0", "Row 1" }, rows.Select(NameOf));
                // The pattern asked for is cast to IValueProvider; the row's value is read-only
                // and contains Torque's 12.5.
                var value = (IValueProvider)rows[1].GetPatternProvider(10002);
                Assert.True(value.IsReadOnly);
                Assert.Contains("12.5", value.Value);

                List<IRawElementProviderFragment> cells = Children(rows[1]);
                Assert.Equal("Header", NameOf(cells[0]));
                // A row's first child is its header; the cells follow in column order, each name
                // starting with the cell kind, and the default value cell is Alphanumeric.
                Assert.Equal(new[] { "Indicator", "Label", "Alphanumeric", "Label" }, cells.Skip(1).Select(c => NameOf(c).Split(' ')[0]));
                Assert.Contains("Torque", NameOf(cells[2]));
                // Navigate(Parent) from a cell gives the same row object found while walking down,
                // so the tree agrees in both directions.
                Assert.Same(rows[1], cells[3].Navigate(NavigateDirection.Parent));

                // Bounds nest: the instrument holds the header and the grid, the grid its rows; a row's
                // header and cells lie side by side on the row's line; the second row lies below the first.
                Rect rootBounds = root.BoundingRectangle;
                Rect gridBounds = grid.BoundingRectangle;
                Assert.False(gridBounds.IsEmpty);
                Assert.True(rootBounds.Contains(gridBounds));
                Assert.True(rootBounds.Contains(Children(root)[0].BoundingRectangle));
                Assert.True(gridBounds.Contains(rows[1].BoundingRectangle));
                Assert.True(rows[1].BoundingRectangle.Top >= rows[0].BoundingRectangle.Bottom);
                // Cells are checked left to right: each shares the row's top and height, has a
                // positive width starting inside the row, and begins no further left than the
                // previous cell's right edge.
                double left = double.MinValue;
                foreach (IRawElementProviderFragment cell in cells)
                {
                    Rect bounds = cell.BoundingRectangle;
                    Assert.Equal(rows[1].BoundingRectangle.Top, bounds.Top);
                    Assert.Equal(rows[1].BoundingRectangle.Height, bounds.Height);
                    Assert.True(bounds.Width > 0 && bounds.Left < rows[1].BoundingRectangle.Right, NameOf(cell));
                    Assert.True(bounds.Left >= left);
                    left = bounds.Right;
                }

                // Bounds are in screen coordinates: the grid's bounds equal its client rectangle
                // mapped to the screen.
                Rectangle screen = host.Instrument.VariableRowArray.RectangleToScreen(host.Instrument.VariableRowArray.ClientRectangle);
                Assert.Equal(new Rect(screen.X, screen.Y, screen.Width, screen.Height), gridBounds);

                // While the value cell is edited, its text box holds the editing control's provider.
                IRawElementProviderFragment textBox = Children(cells[3])[0];
                Assert.Empty(Children(textBox));
                host.Instrument.VariableRowArray.Refresh();
                ((torneTec.Visualization.Instruments.MultiVariableArray.AlphanumericValueCell)host.Row(1).Cells[2]).StartEditing();
                // While editing, the text box has exactly one child, the editing control. Its
                // bounds are the editor's bounds on screen, and its top-left lies inside the value
                // cell.
                IRawElementProviderFragment editing = Assert.Single(Children(textBox));
                Assert.Equal("EditingControl", NameOf(editing));
                Assert.NotNull(editing.HostRawElementProvider);
                var editor = (System.Windows.Forms.Control)host.Instrument.VariableRowArray.ActiveEditingControl;
                Rectangle editorOnScreen = editor.Parent.RectangleToScreen(editor.Bounds);
                Assert.Equal(new Rect(editorOnScreen.X, editorOnScreen.Y, editorOnScreen.Width, editorOnScreen.Height), editing.BoundingRectangle);
                Assert.True(cells[3].BoundingRectangle.Contains(editing.BoundingRectangle.TopLeft));
            }
        }

        // Each kind of cell answers with its own provider and parts.
        [Fact]
        public void EachCellKindHasItsProviderInTheTree()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                IViVariableArrayInstrument instrument = host.Instrument;
                instrument.Columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                instrument.Columns.Add(VariableArrayColumnTypeConstants.RangeCheckCell);
                IViRow row = instrument.Rows.Item(0);
                row.Value = 40.0;
                var root = (IRawElementProviderFragment)host.Window.GetUIAutomationProvider(host.Instrument);
                // Each value cell kind maps to "name[parts]": the cell's name and its children's
                // names joined by "|".
                var expected = new Dictionary<VariableArrayValueCellTypeConstants, string>
                {
                    [VariableArrayValueCellTypeConstants.vavcAlphanumericInput] = "Alphanumeric[TextBox|UpButton|DownButton]",
                    // 0..100 takes 7 bits.
                    [VariableArrayValueCellTypeConstants.vavcBitfield] = "Bitfield[Bit 0|Bit 1|Bit 2|Bit 3|Bit 4|Bit 5|Bit 6]",
                    [VariableArrayValueCellTypeConstants.vavcLED] = "LED[LED|Text]",
                    [VariableArrayValueCellTypeConstants.vavcBar] = "Bar[]",
                    [VariableArrayValueCellTypeConstants.vavcSlider] = "Slider[Slide]",
                    [VariableArrayValueCellTypeConstants.vavcCheckButton] = "Check Button[Button]",
                    [VariableArrayValueCellTypeConstants.vavcPushButton] = "Push Button[Button]",
                    [VariableArrayValueCellTypeConstants.vavcOnOffButton] = "OnOff Button[Button]",
                    [VariableArrayValueCellTypeConstants.vavcDisplay] = "Display[]",
                };
                foreach (KeyValuePair<VariableArrayValueCellTypeConstants, string> kind in expected)
                {
                    // The same row and column take each kind in turn, and the row provider is
                    // looked up afresh every time (root, grid, row collection, row 0).
                    row.ChangeCellType(2, kind.Key);
                    IRawElementProviderFragment rowProvider = Children(Children(Children(root)[1])[1])[0];
                    List<string> cells = Children(rowProvider).Select(c => NameOf(c) + "[" + string.Join("|", Children(c).Select(NameOf)) + "]").ToList();
                    // The other cells stay fixed around the value cell under test: header,
                    // indicator, a label naming the variable, a second label, and the two appended
                    // columns.
                    Assert.Equal(new[] { "Header[]", "Indicator[]", "Label - Engine/Speed[]", kind.Value, "Label - V[]", "MinMax[]", "RangeCheck[]" }, cells);

                    // Once painted, the value cell's parts lie inside the cell.
                    host.Instrument.VariableRowArray.Refresh();
                    // Index 3 is the value cell, after the row header, the indicator and the
                    // label.
                    IRawElementProviderFragment valueCell = Children(rowProvider)[3];
                    foreach (IRawElementProviderFragment part in Children(valueCell))
                    {
                        Rect bounds = part.BoundingRectangle;
                        Assert.True(!bounds.IsEmpty && bounds.Width > 0 && valueCell.BoundingRectangle.Contains(bounds), kind.Key + " " + NameOf(part) + " " + bounds + " in " + valueCell.BoundingRectangle);
                    }
                }
            }
        }

        // In a scrolled table the tree reports rows, cells and column headers where they are drawn.
        [Fact]
        public void ScrolledTableReportsBoundsWhereTheContentIsDrawn()
        {
            // Twenty rows and a 400-pixel label column leave room to scroll both ways, so the
            // scroll values 100 and 50 take effect, as the check below confirms.
            using (TestHost host = new TestHost(Enumerable.Range(0, 20).Select(i => "Model/V" + i).ToArray()))
            {
                var grid = host.Instrument.VariableRowArray;
                grid.Columns[1].Width = 400;
                grid.VerticalScrollBar.Value = 100;
                grid.HorizontalScrollBar.Value = 50;
                Assert.Equal(50, grid.HorizontalScrollValue);
                grid.Refresh();
                var root = (IRawElementProviderFragment)host.Window.GetUIAutomationProvider(host.Instrument);
                IRawElementProviderFragment gridProvider = Children(root)[1];
                Rect gridBounds = gridProvider.BoundingRectangle;

                // Row 8 lies 100 pixels higher than unscrolled, the value cell 50 pixels further left,
                // right above the text box drawn in it, and below its column header.
                IRawElementProviderFragment row = Children(Children(gridProvider)[1])[8];
                // Row 8 is expected at the grid's top plus its unscrolled Top, minus the vertical
                // scroll of 100. The value cell is expected at column 2's Left minus the
                // horizontal scroll of 50.
                Assert.Equal(gridBounds.Y + host.Row(8).Top - 100, row.BoundingRectangle.Y);
                IRawElementProviderFragment cell = Children(row)[3];
                Rect cellBounds = cell.BoundingRectangle;
                Assert.Equal(gridBounds.X + grid.Columns[2].Left - 50, cellBounds.X);
                Assert.True(cellBounds.Contains(Children(cell)[0].BoundingRectangle), cellBounds + " / " + Children(cell)[0].BoundingRectangle);
                // Column headers follow the horizontal scroll too: header index 3, after the root
                // cell, belongs to column 2 and must share the cell's X and width.
                Rect header = Children(Children(gridProvider)[0])[3].BoundingRectangle;
                Assert.Equal(cellBounds.X, header.X);
                Assert.Equal(cellBounds.Width, header.Width);
            }
        }

        /// <summary>
        /// Returns the provider's Name property cast to string; most tree checks compare these
        /// names.
        /// </summary>
        private static string NameOf(IRawElementProviderSimple provider)
        {
            return (string)provider.GetPropertyValue(AutomationElementIdentifiers.NameProperty.Id);
        }

        /// <summary>
        /// Lists a fragment's children in order by stepping FirstChild, then NextSibling, until
        /// Navigate returns null; a leaf gives an empty list.
        /// </summary>
        private static List<IRawElementProviderFragment> Children(IRawElementProviderFragment parent)
        {
            var children = new List<IRawElementProviderFragment>();
            for (IRawElementProviderFragment child = parent.Navigate(NavigateDirection.FirstChild); child != null; child = child.Navigate(NavigateDirection.NextSibling))
            {
                children.Add(child);
            }

            return children;
        }
    }
}
