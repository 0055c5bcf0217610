/*
 * Tests for a variable array instrument's connection object, driven the way a layout window host
 * would drive it. Most tests build a TestHost whose rows are connected to the given paths. They
 * then feed it synthetic drag events through Drop, DragRows and RightDropMenu, which turn window
 * points from RowPoint and EmptyPoint into DragEventArgs. Results are checked through Paths, which
 * reads each row's main variable path in row order, and through the values the platform stores.
 * The event tests attach logging handlers through Subscribe and compare the order in which begin,
 * value, range, end and selection events arrive.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common.DataTypes;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments.Messages;
using torneTec.Visualization.Instruments.MultiVariableArray;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Navigator;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>
    /// Connecting variables by drag & drop, additional write variables, dragging rows,
    /// connection export/import and the value and row events.
    /// </summary>
    public class ConnectionJobTests
    {
        /// <summary>
        /// Key states for DragEventArgs.KeyState: 1 is the left mouse button and 2 the right, as in
        /// the Windows MK_LBUTTON and MK_RBUTTON flags. The drop itself is sent with 0 because the
        /// button has been released by then.
        /// </summary>
        private const int LeftButton = 1;
        private const int RightButton = 2;

        // ---- Connect variables (append / insert / replace) ----

        [Fact]
        public void ConnectedRowsWriteThroughToThePlatform()
        {
            // The host gets one row per path, connected in the order given, so row 1 is bound to
            // Model/Engine/Torque.
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                Assert.Equal(2, host.Instrument.Rows.Count);

                ((IValueAccessAsDouble)host.Row(1).VariableManager).Value = 42.5;

                Assert.Equal(42.5, host.Platform.Read("Model/Engine/Torque"));
                // Speed was never written, so the platform returns null for it. This shows the
                // write reached only row 1's own variable.
                Assert.Null(host.Platform.Read("Model/Engine/Speed"));
            }
        }

        [Fact]
        public void DropOnEmptySpaceAppendsOneRowPerVariable()
        {
            using (TestHost host = new TestHost("A/Row0"))
            {
                // Add registers each path on the platform, with range 0 to 100 and unit V, before
                // it is packed as drag data.
                var data = VariableDragData.Create(Add(host, "B/Speed"), Add(host, "B/Torque"));

                // EmptyPoint lies below the last row, so the drop appends. A left-button drop
                // reports Move.
                DragDropEffects effect = Drop(host, host.ConnectionObject, data, EmptyPoint(host), LeftButton);

                Assert.Equal(DragDropEffects.Move, effect);
                Assert.Equal(new[] { "A/Row0", "B/Speed", "B/Torque" }, Paths(host));
                // Row 2 is the last appended row, B/Torque, and it ends up selected.
                Assert.True(host.Row(2).IsSelected);

                // The column header is no row either.
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // This point is 5 pixels under the grid's top, inside the header band, and the
                // drop still appends at the end.
                Drop(host, host.ConnectionObject, VariableDragData.Create(Add(host, "B/Header")), new Point(grid.Left + 40, grid.Top + 5), LeftButton);
                Assert.Equal(new[] { "A/Row0", "B/Speed", "B/Torque", "B/Header" }, Paths(host));
            }
        }

        /// <summary>
        /// RowPoint picks a point 2 pixels below a row's top or 3 above its bottom. Aimed at row 1,
        /// the upper half inserts at index 1 and the lower half at index 2.
        /// </summary>
        [Theory]
        [InlineData(true, new[] { "A/Row0", "B/New1", "B/New2", "A/Row1" })]
        [InlineData(false, new[] { "A/Row0", "A/Row1", "B/New1", "B/New2" })]
        public void DropOnRowInsertsBeforeOrAfterIt(bool upperHalf, string[] expected)
        {
            using (TestHost host = new TestHost("A/Row0", "A/Row1"))
            {
                var data = VariableDragData.Create(Add(host, "B/New1"), Add(host, "B/New2"));

                Drop(host, host.ConnectionObject, data, RowPoint(host, 1, upperHalf), LeftButton);

                Assert.Equal(expected, Paths(host));
                // Only the newly inserted rows end up selected, and in row order.
                Assert.Equal(new[] { "B/New1", "B/New2" }, host.Instrument.Rows.Cast<VariableRow>().Where(r => r.IsSelected).Select(r => Path(r)));
            }
        }

        [Fact]
        public void RightDragMenuAppendsInsertsAndReplaces()
        {
            using (TestHost host = new TestHost("A/Row0", "A/Row1"))
            {
                var data = VariableDragData.Create(Add(host, "B/New"));

                // Three menus are built before any is clicked, so each reflects the rows as they
                // were at that moment.
                ContextMenuStrip overRow = RightDropMenu(host, data, RowPoint(host, 1, false));
                ContextMenuStrip overEmpty = RightDropMenu(host, data, EmptyPoint(host));
                ContextMenuStrip twoOverRow = RightDropMenu(host, VariableDragData.Create(Add(host, "B/X"), Add(host, "B/Y")), RowPoint(host, 0, true));

                // Over a row with one dragged variable the menu lists Append, Insert and Replace,
                // then the write-variable item. Over empty space only Append and the write item
                // remain. With two dragged variables, Replace is not offered.
                Assert.Equal(new[] { "Append", "Insert", "Replace", "Connect additional write variable" }, Texts(overRow));
                Assert.Equal(new[] { "Append", "Connect additional write variable" }, Texts(overEmpty));
                Assert.Equal(new[] { "Append", "Insert", "Connect additional write variable" }, Texts(twoOverRow));

                // Items[1] is Insert, so B/New lands before A/Row1 and there are now three rows.
                overRow.Items[1].PerformClick();
                Assert.Equal(new[] { "A/Row0", "B/New", "A/Row1" }, Paths(host));

                // Items[2] is Replace, and it acts on the row that was under the point when the
                // menu was built. That row, A/Row1, has moved to index 2 after the insert, and it
                // becomes B/New.
                overRow.Items[2].PerformClick();
                Assert.Equal(new[] { "A/Row0", "B/New", "B/New" }, Paths(host));

                // Append from the empty-space menu adds a fourth row at the end, even though the
                // rows changed after the menu was built.
                overEmpty.Items[0].PerformClick();
                Assert.Equal(new[] { "A/Row0", "B/New", "B/New", "B/New" }, Paths(host));
            }
        }

        [Fact]
        public void RightDragMenuConnectsAnUnconnectedRowAndOffersNothingWhenInactive()
        {
            using (TestHost host = new TestHost("A/Row0"))
            {
                // Rows.Add appends a row with no variable, and the menu then offers Connect where
                // a connected row shows Replace.
                host.Instrument.Rows.Add();
                var data = VariableDragData.Create(Add(host, "B/New"));

                ContextMenuStrip menu = RightDropMenu(host, data, RowPoint(host, 1, true));
                Assert.Equal(new[] { "Append", "Insert", "Connect", "Connect additional write variable" }, Texts(menu));
                // Items[2] connects B/New to the empty row 1 instead of adding a row, so there are
                // still two rows.
                menu.Items[2].PerformClick();
                Assert.Equal(new[] { "A/Row0", "B/New" }, Paths(host));

                // With the instrument inactive, the menu keeps its four items but every item is
                // disabled.
                host.Instrument.SetActive(false);
                menu = RightDropMenu(host, data, RowPoint(host, 0, true));
                Assert.Equal(4, menu.Items.Count);
                Assert.DoesNotContain(menu.Items.Cast<ToolStripItem>(), i => i.Enabled);
            }
        }

        [Fact]
        public void UnsupportedVariablesAreRefused()
        {
            using (TestHost host = new TestHost("A/Row0"))
            {
                // Bus and axis-vector variables are kinds the connection object refuses to
                // connect.
                PlatformVariable bus = host.Platform.Add(new PlatformVariable("B/Bus") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcBus });
                PlatformVariable axis = host.Platform.Add(new PlatformVariable("B/Axis") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcAxisVector });

                // With only refused variables, DragOver answers None, so Drop sends a leave and no
                // drop.
                Assert.Equal(DragDropEffects.None, Drop(host, host.ConnectionObject, VariableDragData.Create(bus, axis), EmptyPoint(host), LeftButton));
                // With mixed data the refused variables are skipped and only B/Ok1 is appended.
                // The next drop, in the upper half of row 0, inserts B/Ok2 before A/Row0.
                Drop(host, host.ConnectionObject, VariableDragData.Create(bus, Add(host, "B/Ok1"), axis), EmptyPoint(host), LeftButton);
                Drop(host, host.ConnectionObject, VariableDragData.Create(bus, Add(host, "B/Ok2"), axis), RowPoint(host, 0, true), LeftButton);

                Assert.Equal(new[] { "B/Ok2", "A/Row0", "B/Ok1" }, Paths(host));

                // The right-drag menu offers nothing to connect for them.
                ContextMenuStrip menu = RightDropMenu(host, VariableDragData.Create(bus), RowPoint(host, 1, true));
                // For a bus alone the menu still lists Append, Insert and the write item, with no
                // Replace, and none of them is enabled.
                Assert.Equal(new[] { "Append", "Insert", "Connect additional write variable" }, Texts(menu));
                Assert.DoesNotContain(menu.Items.Cast<ToolStripItem>(), i => i.Enabled);

                // A script connecting a row's main variable is refused these kinds too.
                Assert.ThrowsAny<System.Exception>(() => ((IViRow)host.Row(1)).MainVariable = "B/Bus");
                // Row 1 is A/Row0, which moved down when B/Ok2 was inserted.
                Assert.ThrowsAny<System.Exception>(() => ((IViRow)host.Row(1)).MainVariable = "B/Axis");
                // Both refused assignments threw and left the row's connection as it was.
                Assert.Equal("A/Row0", Path(host.Row(1)));
            }
        }

        [Fact]
        public void DroppedArrayGivesARowPerElement()
        {
            // A host created with no paths starts with no rows.
            using (TestHost host = new TestHost())
            {
                // A parent variable with three vcElement children. Dropping the parent appends one
                // row per element, in element order, and no row for the parent itself.
                var array = new PlatformVariable("B/Array");
                for (int i = 0; i < 3; i++)
                {
                    array.AddElement(new PlatformVariable("B/Array[" + i + "]") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcElement });
                }

                Drop(host, host.ConnectionObject, VariableDragData.Create(host.Platform.Add(array)), EmptyPoint(host), LeftButton);

                Assert.Equal(new[] { "B/Array[0]", "B/Array[1]", "B/Array[2]" }, Paths(host));
            }
        }

        /// <summary>A drop on a row's navigator entry replaces its variable only with the full feature set (off here).</summary>
        // ---- Additional write variables ----

        [Fact]
        public void AdditionalWriteVariableTakesTheRowsWrites()
        {
            // Two rows are needed so the test can show that the additional write goes only to the
            // row under the drop point.
            using (TestHost host = new TestHost("A/Main", "A/Other"))
            {
                PlatformVariable write = Add(host, "A/Write");
                ContextMenuStrip menu = RightDropMenu(host, VariableDragData.Create(write), RowPoint(host, 0, true));
                // The write-variable item is always the last item in the menu.
                ToolStripItem item = menu.Items.Cast<ToolStripItem>().Last();

                Assert.Equal("Connect additional write variable", item.Text);
                Assert.True(item.Enabled);
                item.PerformClick();

                // Only row 0, the row under the drop point, gets the additional write connection.
                Assert.Equal(new[] { "A/Write" }, host.Row(0).VariableManager.AdditionalWriteConnections.Cast<VariableAdapter>().Select(a => a.Path));
                Assert.Empty(host.Row(1).VariableManager.AdditionalWriteConnections);

                ((IViRow)host.Row(0)).Value = 7.0;

                // One write to row 0 reaches both the additional write variable and the row's main
                // variable. Row 1's variable stays unwritten, and reads back as null.
                Assert.Equal(7.0, host.Platform.Read("A/Write"));
                Assert.Equal(7.0, host.Platform.Read("A/Main"));
                Assert.Null(host.Platform.Read("A/Other"));
            }
        }

        [Fact]
        public void AdditionalWriteItemIsDisabledForReadOnlySameOrNoRow()
        {
            using (TestHost host = new TestHost("A/Main"))
            {
                // The three cases that must disable the write item are a read-only variable, the
                // row's own main variable, and a drop over empty space.
                PlatformVariable readOnly = host.Platform.AddVariable("A/ReadOnly", readOnly: true);
                PlatformVariable main = host.Platform.GetVariable("A/Main");

                foreach (var (variable, point) in new[] { (readOnly, RowPoint(host, 0, true)), (main, RowPoint(host, 0, true)), (Add(host, "A/Write"), EmptyPoint(host)) })
                {
                    ToolStripItem item = RightDropMenu(host, VariableDragData.Create(variable), point).Items.Cast<ToolStripItem>().Last();
                    Assert.Equal("Connect additional write variable", item.Text);
                    // The variable path is passed as the assertion message, so a failure names the
                    // case that failed.
                    Assert.False(item.Enabled, variable.Path);
                    // The click is sent anyway. The empty-list check after the loop shows that
                    // nothing was connected.
                    item.PerformClick();
                }

                Assert.Empty(host.Row(0).VariableManager.AdditionalWriteConnections);
            }
        }

        // ---- Drag rows ----

        [Fact]
        public void RowsDraggedOntoARowMoveThere()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1", "A/R2", "A/R3"))
            {
                // ConnectionDeleted reports each connection that the move removes, identified here
                // by its main path.
                var deleted = new List<object>();
                host.Instrument.ConnectionDeleted += (sender, connection) => deleted.Add(connection);
                // NavigatorChildren is set as the notification sink of the instrument's navigator
                // children, so the removal of row entries is recorded.
                var navigator = new NavigatorChildren();
                host.Window.GetNavigatorInfo(host.Instrument).Children.SetNotificationSink(navigator);
                var moved = new[] { ((INavigatorInfoAccess)host.Row(0)).NavigatorInfo, ((INavigatorInfoAccess)host.Row(1)).NavigatorInfo };
                // Select followed by SelectMulti leaves rows 0 and 1 both selected, and the drag
                // carries both.
                host.Row(0).Select();
                host.Row(1).SelectMulti();

                // The drag starts on row 0 and drops on the lower half of row 2. The two selected
                // rows move after A/R2 and keep their former order.
                DragRows(host, RowPoint(host, 0, true), host.ConnectionObject, RowPoint(host, 2, false));

                Assert.Equal(new[] { "A/R2", "A/R0", "A/R1", "A/R3" }, Paths(host));
                Assert.Equal(new object[] { "A/R0", "A/R1" }, deleted);
                // The removed entries equal the moved rows' entries, and a count of two means each
                // was removed exactly once.
                Assert.Equal(moved, navigator.Removed.Distinct());
                Assert.Equal(2, navigator.Removed.Count);
            }
        }

        [Fact]
        public void RowsDraggedOntoEmptySpaceMoveToTheEnd()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1", "A/R2"))
            {
                host.Row(0).Select();

                // Dropping the selection below the last row moves A/R0 to the end.
                DragRows(host, RowPoint(host, 0, true), host.ConnectionObject, EmptyPoint(host));

                Assert.Equal(new[] { "A/R1", "A/R2", "A/R0" }, Paths(host));
            }
        }

        [Fact]
        public void RowsDraggedToAnotherInstrumentMoveThere()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1", "A/R2"))
            {
                // The window is widened to 1100 so the target's rectangle, spanning x 530 to 1030,
                // fits inside it.
                host.Window.Width = 1100;
                var target = new VariableArrayInstrument();
                host.Window.AddInstrument(target, new Rectangle(530, 10, 500, 300));
                var targetObject = (VariableArrayConnectionObject)target.ConnectionObject;
                host.Row(1).Select();

                // The drop goes to the target's connection object, at a point below its last row.
                // The source loses A/R1 and the target gains it, so the rows are moved, not
                // copied.
                DragRows(host, RowPoint(host, 1, true), targetObject, new Point(target.VariableRowArray.Left + 40, target.VariableRowArray.Bottom - 10));

                Assert.Equal(new[] { "A/R0", "A/R2" }, Paths(host));
                Assert.Equal(new[] { "A/R1" }, target.Rows.Cast<VariableRow>().Select(Path));
            }
        }

        [Fact]
        public void RowDragStartsOnTheRowHeaderNotOnACell()
        {
            // The host starts a drag only where the press hits a variable label.
            using (TestHost host = new TestHost("A/R0"))
            {
                // RowPoint gives x = grid.Left + 40 and y = top + 2, so this point is at grid.Left
                // + 100 and top + Height / 2, inside a data cell.
                Point cell = RowPoint(host, 0, true) + new Size(60, host.Instrument.Rows[0].Height / 2 - 2);

                // At grid.Left + 8 on the same line the hit test answers VariableLabel, where the
                // host lets a drag begin. The cell answers Content.
                Assert.Equal(InstrRegionType.VariableLabel, host.Instrument.QueryHitPointEx(new Point(host.Instrument.VariableRowArray.Left + 8, cell.Y)));
                Assert.Equal(InstrRegionType.Content, host.Instrument.QueryHitPointEx(cell));
            }
        }

        // ---- Connection export / import, save / load, sufficient connection ----

        [Fact]
        public void ExportedConnectionsReimportIntoANewInstrument()
        {
            using (TestHost source = new TestHost("A/R0", "A/R1"))
            using (TestHost target = new TestHost("X/Old0", "X/Old1", "X/Old2", "X/Old3"))
            {
                // An unconnected third row and an additional write variable on row 0 let both
                // export modes be checked.
                source.Instrument.Rows.Add();
                source.ConnectionObject.ConnectAsAdditionalWriteVariables(new IVaVariableInfo[] { Add(source, "A/W") }.ToVariableInfos(), source.Row(0).VariableManager);

                // ExportConnections(false) leaves out the unconnected row. ExportConnections(true)
                // keeps it with a null main variable. Each entry carries a single key, "Row"
                // followed by the row index.
                List<ConnectionInfo> connected = source.ConnectionObject.ExportConnections(false);
                List<ConnectionInfo> all = source.ConnectionObject.ExportConnections(true);

                Assert.Equal(new[] { "Row0", "Row1" }, connected.Select(c => c.Key.Single()));
                Assert.Equal(new[] { "Row0", "Row1", "Row2" }, all.Select(c => c.Key.Single()));
                Assert.Equal(new[] { "A/R0", "A/R1", null }, all.Select(c => c.MainVariable?.Path));
                Assert.Equal(new[] { "A/W" }, all[0].AdditionalWriteVariables.Select(v => v.Path));

                // A dynamic import into a host with four rows leaves exactly three, the number of
                // exported entries. The empty row stays empty, and row 0 gets A/W back.
                target.ConnectionObject.ImportConnections(all, ConnectionImportType.Dynamic, false);

                Assert.Equal(new[] { "A/R0", "A/R1", null }, Paths(target));
                Assert.Equal(new[] { "A/W" }, target.Row(0).VariableManager.AdditionalWriteConnections.Cast<VariableAdapter>().Select(a => a.Path));
            }
        }

        [Fact]
        public void SavedLayoutLoadsItsConnections()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1"))
            {
                host.ConnectionObject.ConnectAsAdditionalWriteVariables(new IVaVariableInfo[] { Add(host, "A/W") }.ToVariableInfos(), host.Row(1).VariableManager);

                // Save and load produce a separate instrument. A write through its row 1 reaches
                // both A/R1 and A/W, so the main connection and the additional write connection
                // survive the round trip.
                var loaded = (VariableArrayInstrument)host.Window.LoadInstrument(host.Window.SaveInstrument(host.Instrument));
                var row = (VariableRow)loaded.Rows[1];
                ((IViRow)row).Value = 3.0;

                Assert.Equal(new[] { "A/R0", "A/R1" }, loaded.Rows.Cast<VariableRow>().Select(Path));
                Assert.True(loaded.ConnectionObject.IsSufficientConnected());
                Assert.Equal(3.0, host.Platform.Read("A/R1"));
                Assert.Equal(3.0, host.Platform.Read("A/W"));
            }
        }

        [Fact]
        public void KeyBasedImportConnectsTheKeyedRowsAndWarnsOfTheRest()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1", "A/R2"))
            {
                PlatformVariable bus = host.Platform.Add(new PlatformVariable("B/Bus") { VariableCharacteristics = VaVariableCharacteristicsConstants.vcBus });
                // Messages recorded before the import are skipped, so only those the import raises
                // are compared.
                int before = MessageHandler.Instance.Messages.Count;
                // One entry per case: a valid key with a write variable, a refused bus, a null
                // main variable, an index past the last row, a prefixed key, a key without an
                // index, and an entry with no key.
                var infos = new List<ConnectionInfo>
                {
                    Info("Row2", Add(host, "B/New2"), Add(host, "B/W2")),
                    Info("Row0", bus),
                    Info("Row1", null),
                    Info("Row9", Add(host, "B/New9")),
                    Info("XRow1", Add(host, "B/X")),
                    Info("Row", Add(host, "B/Y")),
                    new ConnectionInfo(Add(host, "B/Z"), new List<string>(), null),
                };

                // A Keys import matches entries to rows by key, not by position.
                host.ConnectionObject.ImportConnections(infos, ConnectionImportType.Keys, false);

                // Only Row2 changes. Row0 keeps A/R0 because the bus is refused, and Row1 keeps
                // A/R1 because its entry has no main variable.
                Assert.Equal(new[] { "A/R0", "A/R1", "B/New2" }, Paths(host));
                Assert.Equal(new[] { "B/W2" }, host.Row(2).VariableManager.AdditionalWriteConnections.Cast<VariableAdapter>().Select(a => a.Path));
                // The bus entry appears by its path, and the null-main entry yields null. The
                // missing row 9, the two unmatched keys and the keyless entry each produce a
                // warning text.
                Assert.Equal(
                    new[] { "B/Bus", null, "Warning: Row 9 not found.", "Warning: Key XRow1 not found.", "Warning: Key Row not found.", "Warning: " },
                    MessageHandler.Instance.Messages.Skip(before).Select(m => m is WarningConnectionImportFailed f ? f.Path : m.Text));
            }
        }

        [Theory]
        [InlineData(false, new[] { "B/X", "B/Y" })]
        [InlineData(true, new[] { "A/Invalid", "B/X", "B/Y" })]
        public void DynamicImportReusesRowsByPositionAndCanKeepInvalidOnes(bool keepInvalid, string[] expected)
        {
            using (TestHost host = new TestHost())
            {
                // A variable of base type VarArray, connected as row 1, gives that row an invalid
                // connection.
                PlatformVariable invalid = host.Platform.AddVariable("A/Invalid", BaseType.VarArray);
                host.Connect(Add(host, "A/R0"), invalid, Add(host, "A/R2"));
                Assert.True(host.Row(1).IsConnectionInvalid);

                // Dynamic import of two entries into three rows. Without keepInvalid the imported
                // variables replace the rows. With it, the invalid row stays at the front and the
                // imported rows follow.
                host.ConnectionObject.ImportConnections(new List<ConnectionInfo> { Info("Row0", Add(host, "B/X")), Info("Row1", Add(host, "B/Y")) }, ConnectionImportType.Dynamic, keepInvalid);

                Assert.Equal(expected, Paths(host));
                // IgnoreConnectingAllowed is false after the import in both cases.
                Assert.False(host.ConnectionObject.IgnoreConnectingAllowed);
            }
        }

        [Fact]
        public void SufficientlyConnectedOnlyWithRowsThatAreAllConnected()
        {
            using (TestHost host = new TestHost())
            {
                // With no rows the instrument is not sufficiently connected. One connected row
                // makes it so, and adding an empty row undoes that.
                Assert.False(host.ConnectionObject.IsSufficientConnected());
                host.Connect(Add(host, "A/R0"));
                Assert.True(host.ConnectionObject.IsSufficientConnected());
                host.Instrument.Rows.Add();
                Assert.False(host.ConnectionObject.IsSufficientConnected());
            }
        }

        // ---- Value-change and row events ----

        [Fact]
        public void ValueAndRowEventsReachScriptHandlersInOrder()
        {
            using (TestHost host = new TestHost("A/R0", "A/R1"))
            {
                // The handlers are attached after the rows are connected, so connecting adds
                // nothing to the log.
                List<string> log = Subscribe(host.Instrument);

                ((IViRow)host.Row(0)).Value = 50.0;
                ((IViRow)host.Row(0)).Value = 150.0;
                // The log shows row 1 deselected before row 0 is selected, so row 1 held the
                // selection until now.
                host.Row(0).Select();
                // FireValueChanged(true) raises Value between Begin and End for the selected row.
                // FireValueChanged(false) raises only Begin and End.
                host.Instrument.FireValueChanged(true);
                host.Instrument.FireValueChanged(false);

                // The write of 50 gives Begin, Value, End. The write of 150 adds Range before
                // Value.
                Assert.Equal(
                    new[]
                    {
                        "Begin A/R0", "Value A/R0", "End A/R0",
                        "Begin A/R0", "Range A/R0", "Value A/R0", "End A/R0",
                        "Deselected A/R1", "Selected A/R0",
                        "Begin A/R0", "Value A/R0", "End A/R0",
                        "Begin A/R0", "End A/R0",
                    },
                    log);
            }
        }

        [Fact]
        public void NoValueOrRangeEventWithoutAChangeAndAFailingHandlerStopsNoOther()
        {
            using (TestHost host = new TestHost("A/R0"))
            {
                // This handler throws, and it is attached before the logging handlers, so they run
                // after it.
                host.Instrument.ValueChanged += (sender, row) => throw new System.InvalidOperationException("script error");
                List<string> log = Subscribe(host.Instrument);
                ((IViRow)host.Row(0)).Value = 150.0;
                // The log is cleared after a first write of 150, so the next writes start from a
                // known value.
                log.Clear();

                ((IViRow)host.Row(0)).Value = 150.0;
                ((IViRow)host.Row(0)).Value = 60.0;

                // Writing 150 again gives only Begin and End, with no Value or Range, because the
                // value did not change. Writing 60 logs Value, so the logging handler still ran
                // after the throwing one.
                Assert.Equal(new[] { "Begin A/R0", "End A/R0", "Begin A/R0", "Value A/R0", "End A/R0" }, log);
            }
        }

        /// <summary>Subscribes the instrument's row events as a script does and logs "event path".</summary>
        private static List<string> Subscribe(VariableArrayInstrument instrument)
        {
            var log = new List<string>();
            // Each IViRow is cast back to VariableRow so its main path can be read.
            string Name(IViRow row) => Path((VariableRow)row);
            instrument.BeginValueChange += (sender, row) => log.Add("Begin " + Name(row));
            instrument.ValueChanged += (sender, row) => log.Add("Value " + Name(row));
            instrument.EndValueChange += (sender, row) => log.Add("End " + Name(row));
            instrument.RangeExceeded += (sender, row) => log.Add("Range " + Name(row));
            // Selection events carry a flag that tells selecting from deselecting.
            instrument.RowSelectionStateChanged += (sender, row, selected) => log.Add((selected ? "Selected " : "Deselected ") + Name(row));
            return log;
        }

        // ---- helpers: the host's part of a drag & drop ----

        /// <summary>The navigator view's side of the instrument's row entries.</summary>
        private sealed class NavigatorChildren : INavigatorInfosCallback
        {
            /// <summary>
            /// Only removals are recorded; additions and collection changes are ignored.
            /// </summary>
            public List<INavigatorInfo> Removed { get; } = new List<INavigatorInfo>();

            public void OnChildAdded(INavigatorInfo child)
            {
            }

            public void OnChildRemoved(INavigatorInfo child) => this.Removed.Add(child);

            public void OnCollectionChanged()
            {
            }
        }

        /// <summary>
        /// Every variable made here has range 0 to 100 and unit V.
        /// </summary>
        private static PlatformVariable Add(TestHost host, string path) => host.Platform.AddVariable(path, min: 0, max: 100, unit: "V");

        private static string Path(VariableRow row) => row.VariableManager.MainVariable.Path;

        private static string[] Paths(TestHost host) => host.Instrument.Rows.Cast<VariableRow>().Select(Path).ToArray();

        /// <summary>A point (layout window coordinates) in the upper or lower half of a row.</summary>
        private static Point RowPoint(TestHost host, int index, bool upperHalf)
        {
            MultiVarArray grid = host.Instrument.VariableRowArray;
            Row row = host.Instrument.Rows[index];
            // Row.Top is measured in the grid's content, so the scroll offset is subtracted to get
            // window coordinates. For example, grid.Top 10, row.Top 40 and scroll 20 give top 30,
            // so the upper point is at y 32 and, for a height of 20, the lower point is at y 47.
            int top = grid.Top + row.Top - grid.VerticalScrollValue;
            return new Point(grid.Left + 40, upperHalf ? top + 2 : top + row.Height - 3);
        }

        /// <summary>A point in the grid below the last row.</summary>
        private static Point EmptyPoint(TestHost host)
        {
            MultiVarArray grid = host.Instrument.VariableRowArray;
            // The tests rely on this point, 10 pixels above the grid's bottom, lying below the
            // last row.
            return new Point(grid.Left + 40, grid.Bottom - 10);
        }

        /// <summary>
        /// A row drag as the host runs it: the hit test at the start point tells the instrument what is
        /// dragged, its drag data providers fill the data object, the target gets enter/over/drop and the
        /// source is told the resulting effect.
        /// </summary>
        private static DragDropEffects DragRows(TestHost host, Point from, ConnectionObject target, Point to)
        {
            // The hit test comes first because it tells the instrument what lies at the start
            // point. Only then is the drag data provider asked for that point.
            host.Instrument.QueryHitPointEx(from);
            ClipboardDataContainer data = ClipboardDataContainer.FromProvider(host.Instrument.GetContextRelatedDragDataProvider(from).Single());
            DragDropEffects effect = Drop(host, target, data, to, LeftButton);
            // The source is told the effect after the drop; with Move, the dragged rows leave the
            // source.
            data.NotifyDropEffect(effect);
            return effect;
        }

        /// <summary>
        /// Builds an entry with exactly one key and the given additional write variables, which may
        /// be none.
        /// </summary>
        private static ConnectionInfo Info(string key, IVaVariableInfo main, params IVaVariableInfo[] additionalWrite) => new ConnectionInfo(main, new List<string> { key }, additionalWrite.ToList());

        private static string[] Texts(ToolStrip menu) => menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// A drag with the right button: at the drop the host shows the instrument's drag & drop menu
        /// with the connection object's items; the menu is built here the same way instead of shown.
        /// </summary>
        private static ContextMenuStrip RightDropMenu(TestHost host, IDataObject data, Point point)
        {
            // Enter and over are sent with the right button held, as during a right-drag.
            host.ConnectionObject.DragEnter(Args(host, data, point, RightButton));
            host.ConnectionObject.DragOver(Args(host, data, point, RightButton));
            // Key state 0 marks the button as released at the drop.
            DragEventArgs drop = Args(host, data, point, 0);
            ContextMenuStrip menu = host.Instrument.GetContextMenuDragDrop(point, drop);
            // The connection object adds its items to the instrument's menu through a ref
            // parameter, which also lets it return a different menu.
            host.ConnectionObject.FillDragDropContextMenu(ref menu, point, drop);
            // No drop follows while the menu is open, so a leave ends the drag on the target.
            host.ConnectionObject.DragLeave(System.EventArgs.Empty);
            return menu;
        }

        private static DragEventArgs Args(TestHost host, IDataObject data, Point point, int keyState)
        {
            // DragEventArgs expects screen coordinates, so the window point is converted. Copy,
            // Move and Link are all allowed, and the current effect starts as None.
            Point screen = host.Window.PointToScreen(point);
            return new DragEventArgs(data, keyState, screen.X, screen.Y, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link, DragDropEffects.None);
        }

        /// <summary>
        /// Enter, over and drop (the button released) at the point, as the layout window hands them on;
        /// as in OLE drag & drop, a target that answers no effect gets a leave instead of the drop.
        /// </summary>
        private static DragDropEffects Drop(TestHost host, ConnectionObject target, IDataObject data, Point point, int keyState)
        {
            DragEventArgs over = Args(host, data, point, keyState);
            target.DragEnter(over);
            target.DragOver(over);
            // A target that refuses the data leaves Effect at None in DragOver.
            if (over.Effect == DragDropEffects.None)
            {
                target.DragLeave(System.EventArgs.Empty);
                return DragDropEffects.None;
            }

            // The drop gets a fresh args object, so the effect returned is the one DragDrop sets.
            DragEventArgs drop = Args(host, data, point, 0);
            target.DragDrop(drop);
            return drop.Effect;
        }
    }
}
