/*
 * Exercises the variable array instrument's cells from input to platform value. Each test builds a
 * TestHost connected to one or two platform variables inside a using block, and changes row 0's
 * value cell type where it needs one. It then feeds input and checks one or more of: the variable
 * read back from host.Platform, the recorded BeginValueChange, ValueChanged and EndValueChange
 * sequence, cell state read by reflection, or pixels painted with DrawToBitmap. The helpers at the
 * end send mouse messages straight to the grid's WindowTarget, key-downs through the layout
 * window's PreFilterMessage, and commands through Window.SendCommand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Common.DataTypes;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Common;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// The value cells show and write values, the value cell type changes, and the
    /// label, indicator, min/max and range-check columns, on rows connected to platform variables.
    /// Input goes the way the program gets it: window messages to the grid control, key messages
    /// through the layout's message filter, commands through the layout window.
    /// </summary>
    public class CellJobTests
    {
        /// <summary>
        /// The variable each host connects first; its value, read back through host.Platform, is
        /// how the tests judge every write.
        /// </summary>
        private const string Path = "Model/Engine/Speed";
        /// <summary>
        /// Index of the value column within a row; the tests also cast column 0 to an indicator
        /// cell and columns 1 and 3 to label cells.
        /// </summary>
        private const int ValueColumn = 2;

        // ---- Value cells ----

        [Fact]
        public void Alphanumeric_TypingAndEnterWriteTheVariableWithBeginValueEndEvents()
        {
            // Recording starts before the click, so any value event the click raised would show;
            // the expected list holds only the one Begin, Value, End of the committed entry.
            using (TestHost host = new TestHost(Path))
            {
                List<string> events = RecordValueEvents(host);
                Click(host, host.Row(0)[ValueColumn]);

                // Each key goes to the open editing control if there is one, else to the grid;
                // Enter commits 42 and closes the editor, which the null ActiveEditingControl
                // confirms.
                Type(host, Keys.D4, Keys.D2, Keys.Enter);

                Assert.Equal(42.0, host.Platform.Read(Path));
                Assert.Equal(new[] { "Begin", "Value", "End" }, events);
                Assert.Null(host.Instrument.VariableRowArray.ActiveEditingControl);

                // An enumeration is edited in a combo box, which takes the keyboard focus.
                PlatformVariable gear = host.Platform.AddVariable("Model/Engine/Gear");
                // Connected as row 1, a variable with enumeration values is edited in a combo box;
                // the EditingStart command opens it for the cell the click focused.
                gear.EnumerationValues.Add(0, "Off");
                gear.EnumerationValues.Add(5, "Five");
                host.Connect(gear);
                Click(host, host.Row(1)[ValueColumn]);
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.VariableArray.EditingStart"));
                Assert.True(Assert.IsAssignableFrom<ComboBox>(host.Instrument.VariableRowArray.ActiveEditingControl).Focused);
            }
        }

        [Fact]
        public void Alphanumeric_RefusedEntryLeavesTheValueWithoutEvents()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 7.0);
                Click(host, host.Row(0)[ValueColumn]);
                // Recording starts after the click, so only the refused entry is judged: X is no
                // number, the value stays 7 and not even BeginValueChange is raised.
                List<string> events = RecordValueEvents(host);

                Type(host, Keys.X, Keys.Enter);

                Assert.Equal(7.0, host.Platform.Read(Path));
                Assert.Empty(events);
            }
        }

        [Fact]
        public void Alphanumeric_ClickOnTheSpinButtonStepsTheValue()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 7.0);
                GridCell cell = host.Row(0)[ValueColumn];
                // Paints the grid before the spin clicks, as a shown window would have done.
                Snapshot(host, cell);
                List<string> events = RecordValueEvents(host);
                Rectangle b = cell.Bounds;

                // The spin button is the right end of the cell, its upper half steps up.
                Click(host, new Point(b.Right - 9, b.Top + 4));
                // The upper half steps 7 up to 8; the lower-half click that follows steps it back
                // to 7.
                Assert.Equal(8.0, host.Platform.Read(Path));
                Click(host, new Point(b.Right - 9, b.Bottom - 5));

                Assert.Equal(7.0, host.Platform.Read(Path));
                // Each spin click is a complete change of its own, giving two Begin, Value, End
                // triples rather than one.
                Assert.Equal(new[] { "Begin", "Value", "End", "Begin", "Value", "End" }, events);
            }
        }

        [Fact]
        public void Display_ShowsTheDisplayStringAndTypingOpensNoEditor()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 1.0);
                DisplayValueCell cell = (DisplayValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcDisplay);
                Bitmap before = Snapshot(host, cell);

                host.Platform.Write(Path, 88888.0);
                Bitmap after = Snapshot(host, cell);
                Click(host, cell);
                Type(host, Keys.D5);

                // Paintings with 1 and with 88888 must differ, so the display cell repaints the
                // new display string; typing 5 on it opens no editor and 88888 stays.
                Assert.NotEqual(Pixels(before), Pixels(after));
                Assert.Null(host.Instrument.VariableRowArray.ActiveEditingControl);
                Assert.Equal(88888.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void AlphanumericAndDisplayCellsAreConfiguredUnderTheirOwnNames()
        {
            using (TestHost host = new TestHost(Path))
            {
                // Each name comes from GetDisplayName of the cell type, reached through
                // IConfigurable.
                Assert.Equal("Alphanumeric input", ((IConfigurable)host.Row(0)[ValueColumn]).GetDisplayName());
                Assert.Equal("Display", ((IConfigurable)ChangeType(host, VariableArrayValueCellTypeConstants.vavcDisplay)).GetDisplayName());
            }
        }

        [Theory]
        [InlineData(150.0, "Over")]
        [InlineData(-20.0, "Under")]
        [InlineData(50.0, "InRange")]
        public void Bar_MarksOverAndUnderflowOfTheVariableRange(double value, string expected)
        {
            using (TestHost host = new TestHost(Path))
            {
                BarValueCell cell = (BarValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcBar);
                // Before any write the bar has no value to show; ValueAvailable and Overflow are
                // non-public members read through Protected.
                Assert.False(Protected<bool>(cell, "ValueAvailable"));

                host.Platform.Write(Path, value);
                // With the range the platform gives this variable, 150 lies above it, -20 below
                // and 50 inside; the cell is painted before Overflow is read.
                Snapshot(host, cell);

                Assert.True(Protected<bool>(cell, "ValueAvailable"));
                Assert.Equal(expected, Protected<object>(cell, "Overflow").ToString());
                Assert.Equal(value, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void Bar_OwnRangeReplacesTheVariableRange()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 50.0);
                IViBarCell bar = (IViBarCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcBar);

                bar.UseVariableRange = false;
                bar.MinConverted = 0;
                bar.MaxConverted = 40;
                Snapshot(host, (GridCell)bar);

                // With its own range 0..40 the bar judges 50 as Over; switching back to the
                // variable range gives InRange again, with no repaint in between.
                Assert.Equal("Over", Protected<object>(bar, "Overflow").ToString());
                bar.UseVariableRange = true;
                Assert.Equal("InRange", Protected<object>(bar, "Overflow").ToString());
            }
        }

        [Fact]
        public void Slider_DragWritesThePositionsValueWithBeginValueEndEvents()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                SliderValueCell cell = (SliderValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcSlider);
                Snapshot(host, cell);
                List<string> events = RecordValueEvents(host);
                Rectangle b = cell.Bounds;
                // The drag runs at mid height from 10 pixels inside the left edge to 10 pixels
                // inside the right, with wParam 1 (left button held) on the move.
                Point start = new Point(b.Left + 10, b.Top + b.Height / 2);
                Point end = new Point(b.Right - 10, start.Y);

                Send(host, WmLButtonDown, 1, start);
                Send(host, WmMouseMove, 1, end);
                Send(host, WmLButtonUp, 0, end);

                double written = (double)host.Platform.Read(Path);
                // The end point lies near the right end, so the value written must be above 50 and
                // at most 100; Value may appear several times, but one Begin comes first and one
                // End last.
                Assert.True(written > 50 && written <= 100, "written " + written);
                Assert.Equal("Begin", events.First());
                Assert.Contains("Value", events);
                Assert.Equal("End", events.Last());
            }
        }

        [Fact]
        public void Slider_DoubleClickOnTheBarJumpsToThePosition()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 100.0);
                SliderValueCell cell = (SliderValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcSlider);
                Snapshot(host, cell);
                Rectangle b = cell.Bounds;

                // The bar runs along the top of the cell, the scale below it.
                DoubleClick(host, new Point(b.Left + b.Width / 3, b.Top + 5));

                double written = (double)host.Platform.Read(Path);
                // Starting from 100, a double-click a third of the way along the bar must give a
                // value above 0 and below 60.
                Assert.True(written > 0 && written < 60, "written " + written);
            }
        }

        [Fact]
        public void Bitfield_ClickOnABitTogglesThatBit()
        {
            using (TestHost host = new TestHost(Path))
            {
                // 5 is binary 101.
                host.Platform.Write(Path, 5.0);
                BitfieldValueCell cell = (BitfieldValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcBitfield);
                Snapshot(host, cell);

                // Setting bit 1 turns 101 into 111, which is 7.
                Click(host, Center(cell.Bits[1].Bounds));
                Assert.Equal(7.0, host.Platform.Read(Path));

                // Painted again with the new value before the next click.
                Snapshot(host, cell);
                // Clearing bit 0 turns 111 into 110, which is 6; the click also selects the row.
                Click(host, Center(cell.Bits[0].Bounds));
                Assert.Equal(6.0, host.Platform.Read(Path));
                Assert.True(host.Row(0).IsSelected);
            }
        }

        [Fact]
        public void Led_DrawsTheStateWhoseRangeHoldsTheValueElseTheDefault()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 5.0);
                IViMultistateLedCell led = (IViMultistateLedCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcLED);
                led.DefaultState.Color = ColorTranslator.ToOle(Color.Blue);
                IViLedState low = led.LedStates.Add();
                // Low covers 0..10, high covers 10..20 without its minimum, so 10 belongs to low
                // only; a value in neither state shows the default state's colour.
                low.RangeMinConverted = 0; low.RangeMaxConverted = 10; low.Color = ColorTranslator.ToOle(Color.Lime);
                IViLedState high = led.LedStates.Add();
                high.RangeMinConverted = 10; high.RangeMaxConverted = 20; high.IncludeMin = false; high.Color = ColorTranslator.ToOle(Color.Red);
                GridCell cell = host.Row(0)[ValueColumn];

                // 5 lies in low, so the LED is lime.
                Assert.Equal(Color.Lime.ToArgb(), LedColor(host, cell));
                // Recording starts here: 6 stays in low and raises no ValueChanged, while 15 moves
                // into high and raises exactly one.
                List<string> events = RecordValueEvents(host);
                host.Platform.Write(Path, 6.0);
                Assert.Empty(events);
                host.Platform.Write(Path, 15.0);
                Assert.Equal(Color.Red.ToArgb(), LedColor(host, cell));
                Assert.Equal(new[] { "Value" }, events);
                // IncludeMin false keeps 10 out of high, so low's lime returns; 50 lies in no
                // state and gives the default blue.
                host.Platform.Write(Path, 10.0);
                Assert.Equal(Color.Lime.ToArgb(), LedColor(host, cell));
                host.Platform.Write(Path, 50.0);
                Assert.Equal(Color.Blue.ToArgb(), LedColor(host, cell));
            }
        }

        [Fact]
        public void Led_StatesEditedInThePropertyGridDecideByOrder()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 5.0);
                LedValueCell led = (LedValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcLED);
                LedStatesConfigurationDescriptor states = new LedStatesConfigurationDescriptor(led.LedStates);
                states.Add(null);
                states.Add(null);
                // The descriptor lists the default state first, so the two added states are items
                // 1 and 2.
                LedState first = (LedState)states.Items.ElementAt(1).Instance;
                LedState second = (LedState)states.Items.ElementAt(2).Instance;
                ((IViLedState)first).RangeMaxConverted = 10;
                // Both added states take the maximum 10 and so both hold the value 5; the earlier
                // one in the list decides, giving lime.
                first.Color = Color.Lime;
                ((IViLedState)second).RangeMaxConverted = 10;
                second.Color = Color.Red;
                Assert.Equal(Color.Lime.ToArgb(), LedColor(host, led));

                // Moving the red state up puts it ahead of lime, so red now decides.
                states.MoveUp(states.Items.ElementAt(2));
                Assert.Equal(Color.Red.ToArgb(), LedColor(host, led));

                // Deleting item 1, now the red state, leaves lime; the default state at the head
                // of the list cannot be deleted.
                states.Delete(states.Items.ElementAt(1));
                Assert.Equal(Color.Lime.ToArgb(), LedColor(host, led));
                Assert.False(states.IsDeletingSupported(states.Items.First()));
            }
        }

        [Fact]
        public void CheckButton_ClickWritesOnThenOff()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                IViCheckButton button = (IViCheckButton)ChangeType(host, VariableArrayValueCellTypeConstants.vavcCheckButton);
                button.OnValueConverted = 3;
                GridCell cell = host.Row(0)[ValueColumn];
                List<string> events = RecordValueEvents(host);

                Click(host, cell);
                Assert.Equal(3.0, host.Platform.Read(Path));
                Click(host, cell);
                Assert.Equal(0.0, host.Platform.Read(Path));
                // The second click writes 0 back; each click is a single ValueChanged, with no
                // Begin or End around it.
                Assert.Equal(new[] { "Value", "Value" }, events);

                // A single-precision variable holds the on value rounded, and it still counts as on.
                host.Platform.GetVariable(Path).DataType = BaseType.Single;
                // 0.1 has no exact single-precision form, so the variable holds it rounded; the
                // second click must still see that as on and write 0.
                button.OnValueConverted = 0.1;
                Click(host, cell);
                Click(host, cell);
                Assert.Equal(0.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void PushButton_ReleaseWritesItsValue()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                IViPushButtonCell button = (IViPushButtonCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcPushButton);
                button.ValueConverted = 9;
                GridCell cell = host.Row(0)[ValueColumn];

                Send(host, WmLButtonDown, 1, Center(cell));
                // Pressing writes nothing; only the release over the cell writes 9.
                Assert.Equal(0.0, host.Platform.Read(Path));
                Send(host, WmLButtonUp, 0, Center(cell));

                Assert.Equal(9.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void OnOffButton_PressWritesOnAndReleaseWritesOff()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                IViOnOffButtonCell button = (IViOnOffButtonCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcOnOffButton);
                button.OnValueConverted = 4;
                button.OffValueConverted = 2;
                GridCell cell = host.Row(0)[ValueColumn];

                Send(host, WmLButtonDown, 1, Center(cell));
                // The press writes the on value 4 and the release the off value 2.
                Assert.Equal(4.0, host.Platform.Read(Path));
                Send(host, WmLButtonUp, 0, Center(cell));

                Assert.Equal(2.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void OnOffButton_EnterDownWritesOnAndEnterUpWritesOff()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                // The click focuses the cell before its type changes, so the Enter key reaches the
                // new on/off button.
                Click(host, host.Row(0)[ValueColumn]);
                IViOnOffButtonCell button = (IViOnOffButtonCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcOnOffButton);
                button.OnValueConverted = 4;
                button.OffValueConverted = 2;

                Type(host, Keys.Enter);
                Assert.Equal(4.0, host.Platform.Read(Path));
                // The key-up passes the layout's filter first and is then handed to the grid.
                KeyUp(host, Keys.Enter);

                Assert.Equal(2.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void ButtonPressCommand_WritesTheCheckAndPushButtonsUpValue()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 0.0);
                // The focused cell keeps the focus when its type changes.
                Click(host, host.Row(0)[ValueColumn]);
                ChangeType(host, VariableArrayValueCellTypeConstants.vavcCheckButton);
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.VariableArray.ButtonPress"));
                // The check button, left with its default on value, writes 1 when pressed by the
                // command.
                Assert.Equal(1.0, host.Platform.Read(Path));

                ((IViPushButtonCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcPushButton)).ValueConverted = 6;
                // The command then presses the push button, whose value was set to 6 as it was
                // created.
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.VariableArray.ButtonPress"));
                Assert.Equal(6.0, host.Platform.Read(Path));
            }
        }

        [Theory]
        [InlineData(VariableArrayValueCellTypeConstants.vavcCheckButton)]
        [InlineData(VariableArrayValueCellTypeConstants.vavcPushButton)]
        [InlineData(VariableArrayValueCellTypeConstants.vavcOnOffButton)]
        public void Buttons_OfAnEnumerationShownAsTextAreReadOnlyAndWriteNothing(VariableArrayValueCellTypeConstants type)
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.GetVariable(Path).EnumerationValues.Add(0, "Off");
                host.Platform.GetVariable(Path).EnumerationValues.Add(5, "Five");
                host.Platform.Write(Path, 0.0);
                GridCell cell = (GridCell)ChangeType(host, type);
                // Both values a click would leave are 5, so any write would show as a change from
                // 0.
                SetValueLeftByAClick(cell, 5, 5);

                Click(host, cell);

                // Only the value cell is read-only; the row itself stays Normal.
                Assert.Equal(VisualizationState.Normal, host.Row(0).VisualizationState);
                Assert.Equal(VisualizationState.ReadOnly, cell.VisualizationState);
                Assert.Equal(0.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void SelectionBox_ClickOpensTheFixedListAndWritesNothing()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 3.0);
                // Changes the type through the value column element with
                // ValueCellTypes.SelectionBox rather than through IViRow.
                GridCell cell = (GridCell)((ValueColumnElement)host.Row(0)[ValueColumn]).ChangeCellType(ValueCellTypes.SelectionBox, false);

                Click(host, cell);

                // The click opens a combo box with five fixed entries and writes nothing, so 3
                // stays.
                ComboBox box = Assert.IsAssignableFrom<ComboBox>(host.Instrument.VariableRowArray.ActiveEditingControl);
                Assert.Equal(new[] { "Hallo1", "Hallo2", "Hallo3", "Hallo4", "Hallo5" }, box.Items.Cast<string>());
                Assert.Equal(3.0, host.Platform.Read(Path));
            }
        }

        // ---- Changing the value cell type ----

        [Fact]
        public void CellType_ColumnHeaderMenuChangesTheWholeValueColumn()
        {
            using (TestHost host = new TestHost(Path, "Model/Engine/Torque"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                Rectangle header = grid.Columns[ValueColumn].Header.Bounds;
                // GetContextMenu takes client coordinates of the layout window, so the header
                // centre goes from grid coordinates to screen coordinates and then to window
                // coordinates.
                Point windowPoint = grid.PointToScreen(Center(header));
                windowPoint = host.Window.PointToClient(windowPoint);

                ContextMenuStrip menu = host.Instrument.GetContextMenu(windowPoint);
                ToolStripMenuItem cellType = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "toolStripMenuItemCellType");
                // Choosing Slider under the cell type item changes the value cell of both rows,
                // not only the row under the header.
                cellType.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Name == "toolStripMenuItemSlider").PerformClick();

                Assert.IsType<SliderValueCell>(host.Row(0)[ValueColumn]);
                Assert.IsType<SliderValueCell>(host.Row(1)[ValueColumn]);
                Assert.False(string.IsNullOrEmpty(cellType.Text));
            }
        }

        [Fact]
        public void CellType_RowChangeCellTypeReplacesOnlyThatRowsCell()
        {
            using (TestHost host = new TestHost(Path, "Model/Engine/Torque"))
            {
                // Only row 1 changes and row 0 keeps its alphanumeric cell; the object returned is
                // the cell now in the row, and it reports LED as its type.
                object created = ((IViRow)host.Row(1)).ChangeCellType(ValueColumn, VariableArrayValueCellTypeConstants.vavcLED);

                Assert.Same(created, host.Row(1)[ValueColumn]);
                Assert.IsType<LedValueCell>(created);
                Assert.IsType<AlphanumericValueCell>(host.Row(0)[ValueColumn]);
                Assert.Equal(VariableArrayValueCellTypeConstants.vavcLED, ((ValueColumnElement)created).CurrentCellType);
            }
        }

        // ---- Label, indicator, min/max and range-check columns ----

        [Fact]
        public void LabelColumns_FillTheirMacrosFromTheConnectedVariable()
        {
            using (TestHost host = new TestHost(Path))
            {
                Assert.Equal("Engine/Speed", ((LabelCell)host.Row(0)[1]).DisplayString);
                Assert.Equal("V", ((LabelCell)host.Row(0)[3]).DisplayString);

                ((LabelColumn)host.Instrument.VariableRowArray.Columns[1]).Label = "{%VARIABLE%} [{%MINVALUE%}..{%MAXVALUE%}] {%PATH%}";
                // After writes of 5, 9 and 2 the expected text gives VARIABLE as Speed, MINVALUE
                // as 2 and MAXVALUE as 9 (the least and greatest written), and PATH in full.
                host.Platform.Write(Path, 5.0);
                host.Platform.Write(Path, 9.0);
                host.Platform.Write(Path, 2.0);

                Assert.Equal("Speed [2..9] " + Path, ((LabelCell)host.Row(0)[1]).DisplayString);
            }
        }

        [Fact]
        public void IndicatorColumn_ShowsTheTendencyOfTheValue()
        {
            using (TestHost host = new TestHost(Path))
            {
                IndicatorCell indicator = (IndicatorCell)host.Row(0)[0];

                host.Platform.Write(Path, 5.0);
                host.Platform.Write(Path, 9.0);
                // The tendency compares each value with the one before: 5 to 9 is Up, 9 to 3 is
                // Down.
                Assert.Equal(TendencyConstants.Up, indicator.CurrentTendency);
                host.Platform.Write(Path, 3.0);
                Assert.Equal(TendencyConstants.Down, indicator.CurrentTendency);
            }
        }

        [Fact]
        public void IndicatorColumn_ShowsTheReferencePageAndTheDelayedAdjustmentStar()
        {
            using (TestHost host = new TestHost(Path))
            {
                IndicatorCell indicator = (IndicatorCell)host.Row(0)[0];
                PlatformVariable variable = host.Platform.GetVariable(Path);
                host.Platform.Write(Path, 18.0);

                variable.ReferencePageStatus = VaRefPageStatusConstants.Active;
                // refPageIndicator follows the variable's reference page status and the row's page
                // display mode: Active gives Enabled, a forced reference page gives Forced, and
                // Inactive gives Off even while forced.
                Assert.Equal("Enabled", Field(indicator, "refPageIndicator"));
                host.Row(0).VariableManager.PageDisplayMode = PageDisplayMode.ForcedReferencePage;
                Assert.Equal("Forced", Field(indicator, "refPageIndicator"));
                variable.ReferencePageStatus = VaRefPageStatusConstants.Inactive;
                Assert.Equal("Off", Field(indicator, "refPageIndicator"));

                // Only the star of a changed proposal takes the colour for a changed value (shades of
                // navy in the stand-in host).
                variable.DelayedAdjustmentActive = true;
                Assert.Equal("ActiveUnchanged", Field(indicator, "proposedState"));
                // BluePixels counts pixels whose blue exceeds red by more than 40; the unchanged
                // proposal paints none.
                Assert.Equal(0, BluePixels(host, indicator));
                // A work page value of 25, apart from the value 18, makes the proposal changed.
                variable.WorkPageValue = 25.0;
                Assert.Equal("ActiveChanged", Field(indicator, "proposedState"));
                Assert.NotEqual(0, BluePixels(host, indicator));
                // Turning delayed adjustment off clears the state, whatever the proposal.
                variable.DelayedAdjustmentActive = false;
                Assert.Equal("Off", Field(indicator, "proposedState"));
            }
        }

        [Fact]
        public void MinMax_TracksTheValuesAndResetsByCommandMenuAndDoubleClick()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 5.0);
                ((IViVariableArrayInstrument)host.Instrument).Columns.Add(VariableArrayColumnTypeConstants.MinMaxCell);
                // 5 is written before the min/max column exists; the cell added afterwards is
                // found among row 0's cells.
                MinMaxCell cell = host.Row(0).Cells.OfType<MinMaxCell>().Single();
                host.Platform.Write(Path, 9.0);
                host.Platform.Write(Path, 2.0);
                // After 9 and 2 the minimum is 2 and the maximum 9.
                Assert.Equal("[2 | 9]", cell.DisplayString);

                Click(host, cell);
                // The command acts on the cell focused by the click and resets both to the current
                // value, 2.
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.VariableArray.IndicatorReset"));
                Assert.Equal("[2 | 2]", cell.DisplayString);

                host.Platform.Write(Path, 7.0);
                Point windowPoint = host.Window.PointToClient(host.Instrument.VariableRowArray.PointToScreen(Center(cell)));
                ContextMenuStrip menu = host.Instrument.GetContextMenu(windowPoint);
                // The context menu's resetMinMax entry resets both to the current value, 7.
                menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "resetMinMax").PerformClick();
                Assert.Equal("[7 | 7]", cell.DisplayString);

                host.Platform.Write(Path, 1.0);
                // A double-click on the cell resets both to 1.
                DoubleClick(host, Center(cell));
                Assert.Equal("[1 | 1]", cell.DisplayString);

                host.Platform.Write(Path, 3.0);
                // Writing 3 widens only the maximum.
                Assert.Equal("[1 | 3]", cell.DisplayString);
                host.Row(0).VariableManager.ValueConversionMode = ValueConversionMode.Source;
                // Switching the row to source values resets both to the current 3.
                Assert.Equal("[3 | 3]", cell.DisplayString);

                // Reset while the value cannot be read: a new display format keeps the no-value text.
                host.Platform.Write(Path, null);
                Assert.True(host.Window.SendCommand(host.Instrument, "Visualization.VariableArray.IndicatorReset"));
                host.Row(0).VariableManager.CurrentDisplayFormat.Format = "F2";
                Assert.Equal("[--- | ---]", cell.DisplayString);
            }
        }

        [Fact]
        public void RangeCheck_LeavingTheVariableRangeRaisesRangeExceededForTheRow()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 50.0);
                ((IViVariableArrayInstrument)host.Instrument).Columns.Add(VariableArrayColumnTypeConstants.RangeCheckCell);
                RangeCheckCell cell = host.Row(0).Cells.OfType<RangeCheckCell>().Single();
                List<IViRow> exceeded = new List<IViRow>();
                // Collects each row the instrument reports as out of range.
                host.Instrument.RangeExceeded += (i, r) => exceeded.Add(r);

                host.Platform.Write(Path, 150.0);
                Assert.Equal(RangeCheckState.Overflow, cell.RangeCheckState);
                // 150 leaves the range, giving one RangeExceeded for row 0.
                Assert.Equal(new IViRow[] { host.Row(0) }, exceeded);

                host.Platform.Write(Path, -5.0);
                Assert.Equal(RangeCheckState.Underflow, cell.RangeCheckState);
                host.Platform.Write(Path, 40.0);
                Assert.Equal(RangeCheckState.Valid, cell.RangeCheckState);
                // -5 raises the second report; coming back to 40 raises none, so there are two in
                // all.
                Assert.Equal(2, exceeded.Count);
            }
        }

        [Fact]
        public void RangeCheck_OwnRangeReplacesTheVariableRange()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 50.0);
                ((IViVariableArrayInstrument)host.Instrument).Columns.Add(VariableArrayColumnTypeConstants.RangeCheckCell);
                IViRangeCheckCell cell = host.Row(0).Cells.OfType<RangeCheckCell>().Single();

                cell.UseVariableRange = false;
                cell.RangeMaxSource = 20;
                // With its own maximum of 20, the value 50 is an Overflow at once, without a new
                // write.
                Assert.Equal(RangeCheckState.Overflow, ((RangeCheckCell)cell).RangeCheckState);

                // The row's cells share one range check, so a new value cell type keeps it.
                ChangeType(host, VariableArrayValueCellTypeConstants.vavcDisplay);
                Assert.False(cell.UseVariableRange);
                Assert.Equal(20, cell.RangeMaxSource);
            }
        }

        // ---- rules the writes rest on: writable state, conversion mode ----

        [Fact]
        public void Bitfield_BitsOfAReadOnlyVariableDoNotToggle()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.Write(Path, 5.0);
                host.Platform.GetVariable(Path).Readonly = true;
                BitfieldValueCell cell = (BitfieldValueCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcBitfield);
                Snapshot(host, cell);

                // A read-only variable makes every bit read-only; the click on bit 1, which would
                // give 7, leaves 5.
                Assert.True(cell.Bits.All(bit => bit.ReadOnly));
                Click(host, Center(cell.Bits[1].Bounds));

                Assert.Equal(5.0, host.Platform.Read(Path));
            }
        }

        [Theory]
        [InlineData(VariableArrayValueCellTypeConstants.vavcCheckButton)]
        [InlineData(VariableArrayValueCellTypeConstants.vavcPushButton)]
        [InlineData(VariableArrayValueCellTypeConstants.vavcOnOffButton)]
        public void Buttons_WriteTheValueOfTheCurrentConversionMode(VariableArrayValueCellTypeConstants type)
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.GetVariable(Path).Factor = 10;
                host.Platform.Write(Path, 0.0);
                object button = ChangeType(host, type);
                // The converted and source values a click leaves: 50 and 2.
                SetValueLeftByAClick(button, converted: 50, source: 2);
                GridCell cell = host.Row(0)[ValueColumn];

                Click(host, cell);
                // With factor 10 the asserts take converted as source × 10, so the converted 50
                // arrives on the platform as 5; in source mode the source value 2 is written as it
                // is.
                Assert.Equal(5.0, host.Platform.Read(Path));

                host.Platform.Write(Path, 0.0);
                host.Row(0).VariableManager.ValueConversionMode = ValueConversionMode.Source;
                Click(host, cell);
                Assert.Equal(2.0, host.Platform.Read(Path));
            }
        }

        [Fact]
        public void Led_UsesTheSourceRangesInSourceMode()
        {
            using (TestHost host = new TestHost(Path))
            {
                host.Platform.GetVariable(Path).Factor = 10;
                host.Platform.Write(Path, 3.0);
                IViMultistateLedCell led = (IViMultistateLedCell)ChangeType(host, VariableArrayValueCellTypeConstants.vavcLED);
                IViLedState state = led.LedStates.Add();
                state.RangeMinSource = 0; state.RangeMaxSource = 5;
                state.RangeMinConverted = 0; state.RangeMaxConverted = 5;
                state.Color = ColorTranslator.ToOle(Color.Red);
                led.DefaultState.Color = ColorTranslator.ToOle(Color.Blue);
                GridCell cell = host.Row(0)[ValueColumn];

                // 3 reads as 30 converted, outside the state's converted 0..5, so the default blue
                // shows; in source mode 4 lies within the source range 0..5 and gives red.
                Assert.Equal(Color.Blue.ToArgb(), LedColor(host, cell));
                host.Row(0).VariableManager.ValueConversionMode = ValueConversionMode.Source;
                host.Platform.Write(Path, 4.0);
                Assert.Equal(Color.Red.ToArgb(), LedColor(host, cell));
            }
        }

        // ---- helpers: input the way the program receives it ----

        private const int WmMouseMove = 0x0200;
        /// <summary>
        /// Win32 message numbers: mouse move, left button down, up and double-click, key down and
        /// up.
        /// </summary>
        private const int WmLButtonDown = 0x0201;
        private const int WmLButtonUp = 0x0202;
        private const int WmLButtonDblClk = 0x0203;
        private const int WmKeyDown = 0x0100;
        private const int WmKeyUp = 0x0101;

        private static object ChangeType(TestHost host, VariableArrayValueCellTypeConstants type)
        {
            // Replaces row 0's value cell with the given type and returns the new cell, which
            // callers cast to that type's interface.
            return ((IViRow)host.Row(0)).ChangeCellType(ValueColumn, type);
        }

        /// <summary>Sets the value a click on the button leaves in the variable (on, value, off).</summary>
        private static void SetValueLeftByAClick(object button, double converted, double source)
        {
            // Sets the value a completed click leaves: the check button's on value, the push
            // button's value, or the on/off button's off value, written on release; any other
            // object is left untouched.
            switch (button)
            {
                case IViCheckButton check:
                    check.OnValueConverted = converted;
                    check.OnValueSource = source;
                    break;
                case IViPushButtonCell push:
                    push.ValueConverted = converted;
                    push.ValueSource = source;
                    break;
                case IViOnOffButtonCell onOff:
                    onOff.OffValueConverted = converted;
                    onOff.OffValueSource = source;
                    break;
            }
        }

        private static List<string> RecordValueEvents(TestHost host)
        {
            // The handlers stay subscribed for the host's life, so later changes keep adding to
            // the list; tests create it just before the input they judge.
            List<string> events = new List<string>();
            host.Instrument.BeginValueChange += (i, r) => events.Add("Begin");
            host.Instrument.ValueChanged += (i, r) => events.Add("Value");
            host.Instrument.EndValueChange += (i, r) => events.Add("End");
            return events;
        }

        /// <summary>
        /// Integer halves: a 41×19 rectangle at (0,0) gives (20, 9).
        /// </summary>
        private static Point Center(Rectangle b) => new Point(b.Left + b.Width / 2, b.Top + b.Height / 2);

        private static Point Center(GridCell cell) => Center(cell.Bounds);

        /// <summary>Sends a mouse message (grid client coordinates) to the grid window.</summary>
        private static void Send(TestHost host, int msg, int buttons, Point p)
        {
            Control grid = host.Instrument.VariableRowArray;
            // lParam packs y into the high word and x into the low word, as Win32 mouse messages
            // do: p = (30, 12) gives 0x000C001E. The mask keeps a negative x from spilling into
            // y's bits, and wParam 1 is MK_LBUTTON.
            Message m = Message.Create(grid.Handle, msg, (IntPtr)buttons, (IntPtr)((p.Y << 16) | (p.X & 0xFFFF)));
            // Calling the window target directly runs the grid's message handling at once, without
            // the message queue.
            grid.WindowTarget.OnMessage(ref m);
        }

        private static void Click(TestHost host, Point p)
        {
            // A move to the point comes first, as with a real pointer, then a press and a release
            // at the same point.
            Send(host, WmMouseMove, 0, p);
            Send(host, WmLButtonDown, 1, p);
            Send(host, WmLButtonUp, 0, p);
        }

        private static void Click(TestHost host, GridCell cell) => Click(host, Center(cell));

        private static void DoubleClick(TestHost host, Point p)
        {
            // Win32 order of a double-click: down, up, double-click, up.
            Click(host, p);
            Send(host, WmLButtonDblClk, 1, p);
            Send(host, WmLButtonUp, 0, p);
        }

        /// <summary>Key-down messages to the focused window, through the layout's message filter.</summary>
        private static void Type(TestHost host, params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                // Chosen anew for each key, because a key can open or close the editor: once Enter
                // closes it, the next key goes to the grid.
                Control target = host.Instrument.VariableRowArray.ActiveEditingControl as Control ?? host.Instrument.VariableRowArray;
                Message m = Message.Create(target.Handle, WmKeyDown, (IntPtr)(int)key, IntPtr.Zero);
                // The filter's result is not checked; DoEvents runs the messages the key left
                // pending before the next key is sent.
                host.Window.PreFilterMessage(ref m);
                Application.DoEvents();
            }
        }

        /// <summary>A key-up: the layout's filter lets it through, then it is dispatched to the focused grid.</summary>
        private static void KeyUp(TestHost host, Keys key)
        {
            Control grid = host.Instrument.VariableRowArray;
            Message m = Message.Create(grid.Handle, WmKeyUp, (IntPtr)(int)key, IntPtr.Zero);
            // A key-up the filter does not consume goes straight to the grid's handler.
            if (!host.Window.PreFilterMessage(ref m))
            {
                grid.WindowTarget.OnMessage(ref m);
            }
        }

        /// <summary>Paints the grid as the window does and returns the cell's part of it.</summary>
        private static Bitmap Snapshot(TestHost host, GridCell cell)
        {
            Control grid = host.Instrument.VariableRowArray;
            using (Bitmap all = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(all, new Rectangle(Point.Empty, grid.Size));
                // The whole grid is drawn, then the cell's bounds in grid coordinates are copied
                // out; the full bitmap is disposed and the caller owns the returned clone.
                return all.Clone(cell.Bounds, all.PixelFormat);
            }
        }

        private static int[] Pixels(Bitmap b)
        {
            // ARGB values row by row, so bitmaps of one size compare element by element.
            List<int> result = new List<int>();
            for (int y = 0; y < b.Height; y++)
            {
                for (int x = 0; x < b.Width; x++)
                {
                    result.Add(b.GetPixel(x, y).ToArgb());
                }
            }

            return result.ToArray();
        }

        /// <summary>The colour inside the LED circle (lower right of its centre, clear of the highlight).</summary>
        private static int LedColor(TestHost host, GridCell cell)
        {
            using (Bitmap b = Snapshot(host, cell))
            {
                // The point read sits 70% across and down a square as tall as the cell, placed at
                // the left and centred vertically: for an 80×20 cell the side is 20 and the pixel
                // is (15, 14).
                int side = Math.Min(b.Width, b.Height);
                return b.GetPixel(1 + side * 7 / 10, (b.Height - side) / 2 + side * 7 / 10).ToArgb();
            }
        }

        /// <summary>
        /// Counts bluish pixels: navy (0,0,128) counts, while white, grey and black do not, since
        /// their blue does not exceed their red.
        /// </summary>
        private static int BluePixels(TestHost host, GridCell cell) => Pixels(Snapshot(host, cell)).Count(c => Color.FromArgb(c).B - Color.FromArgb(c).R > 40);

        /// <summary>
        /// Reads a non-public instance field declared on the object's runtime type and returns its
        /// ToString.
        /// </summary>
        private static string Field(object target, string field) => target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target).ToString();

        private static T Protected<T>(object target, string property)
        {
            // Walks from the runtime type up through its base types, because GetProperty finds no
            // private property declared on a base; DeclaredOnly keeps each level to its own
            // members.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (p != null)
                {
                    return (T)p.GetValue(target);
                }
            }

            throw new MissingMemberException(property);
        }
    }
}
