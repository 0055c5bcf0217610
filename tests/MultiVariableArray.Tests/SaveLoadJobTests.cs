/*
 * Checks that a variable array instrument saved through the host window and loaded back keeps its
 * table, colours, fonts, header and variable connections, and that streams in older formats still
 * load. RoundTrip saves the host's instrument and takes its grid out of the window. It then loads
 * the bytes and compares bounds, the Shape string and every rendered pixel. SaveAsOlder serializes
 * with a BinaryFormatter whose SurrogateSelector sends chosen types to OlderWriter. OlderWriter
 * takes the values the current writer produces, lets a per-type rewrite change them, and writes
 * the result. Every load goes through the window's LoadInstrument, so the instrument's own readers
 * see the older layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using Xunit;
using Rewrites = System.Collections.Generic.Dictionary<System.Type, System.Action<object, System.Collections.Generic.Dictionary<string, object>>>;

namespace MultiVariableArray.Tests
{
    /// <summary>The instrument is saved with its layout and loaded back.</summary>
    public class SaveLoadJobTests
    {
        /// <summary>
        /// Changes columns, an LED state, row and instrument colours, the font and the header, then
        /// round-trips. Each change must survive, and the loaded rows must still write to the
        /// platform and fill the header when selected.
        /// </summary>
        [Fact]
        public void Job44_LoadedInstrumentHasTheSavedTableAndWritesThroughItsRows()
        {
            // Each path becomes one connected row, in order. A missing variable is added with
            // range 0 to 100, so row 1 is Torque.
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque", "Model/Engine/Mode"))
            {
                VariableArrayInstrument instrument = host.Instrument;
                MultiVarArray grid = instrument.VariableRowArray;

                // A changed column set: the unit column goes, a min/max column comes, widths change.
                grid.Columns.RemoveAt(3);
                // The added column must come back with its own type and width, which Shape in
                // RoundTrip compares.
                grid.Columns.Add(ColumnTypes.MinMax);
                grid.Columns[2].Width = 150;
                grid.Columns[1].Header.Text = "Signal";

                // Row 2 shows an LED with one state of its own.
                LedValueCell led = (LedValueCell)((ValueColumnElement)grid.Rows[2].Cells[2]).ChangeCellType(ValueCellTypes.LED, false);
                // The new state is the only one, which is why the loaded cell is checked with
                // Assert.Single.
                LedState state = led.LedStates.Add();
                state.Color = Color.Lime;
                state.Text = "running";

                // The flag must be set for the row's own background colour to be kept and painted.
                // The loaded colour is checked further down.
                grid.Rows[1].UseCustomColors = true;
                grid.Rows[1].BackgroundColor = Color.Orange;
                // No assertion reads this colour back; only the pixel comparison inside RoundTrip
                // covers it.
                instrument.AlternatingRowColors.SecondForegroundColor = Color.DarkRed;
                instrument.SeperatorColor = Color.Blue;
                // With the global font off, TextFont reaches the grid, and the loaded grid's label
                // font must equal it.
                instrument.UseGlobalFont = false;
                instrument.TextFont = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Italic);
                instrument.CustomHeaderText = "Engine";
                instrument.HeaderSettings = HeaderSettings.VisibleWithoutVariableSettings;
                // A value on the platform puts text in the value cell, so the pixel comparison
                // also covers how values are drawn.
                host.Platform.Write("Model/Engine/Speed", 12.5);

                VariableArrayInstrument loaded = RoundTrip(host);
                MultiVarArray loadedGrid = loaded.VariableRowArray;

                // Both the variable paths and their order must match, so every row keeps its
                // place.
                Assert.Equal(instrument.Rows.Select(r => ((VariableRow)r).VariableManager.MainVariable.Path), loaded.Rows.Select(r => ((VariableRow)r).VariableManager.MainVariable.Path));
                Assert.All(loaded.Rows, r => Assert.True(((VariableRow)r).VariableManager.IsConnected));
                Assert.Equal("Signal", loadedGrid.Columns[1].Header.Text);

                LedState loadedState = Assert.Single(((LedValueCell)loadedGrid.Rows[2].Cells[2]).LedStates);
                Assert.Equal(Color.Lime, loadedState.Color);
                Assert.Equal("running", loadedState.Text);

                Assert.Equal(Color.Orange, loadedGrid.Rows[1].BackgroundColor);
                Assert.Equal(Color.Blue, loaded.SeperatorColor);
                Assert.False(loaded.UseGlobalFont);
                Assert.Equal(instrument.TextFont, loadedGrid.FontProvider.LabelFont);
                Assert.Equal(HeaderSettings.VisibleWithoutVariableSettings, loaded.HeaderSettings);
                // With this header setting, header cell (0,0,0) shows the custom text followed by
                // a colon: "Engine" becomes "Engine:".
                Assert.Equal("Engine:", DisplayJobTests.HeaderCell(loaded, 0, 0, 0).Text);
                Assert.Equal(instrument.Header.Bounds, loaded.Header.Bounds);

                // The loaded rows write to the platform; their selection fills the header again.
                ((IValueAccessAsDouble)((VariableRow)loaded.Rows[1]).VariableManager).Value = 7.0;
                // Row 1 is bound to the second path, so the value written through its manager
                // shows up in Torque.
                Assert.Equal(7.0, host.Platform.Read("Model/Engine/Torque"));
                // A value written at run time must not count as a change to the loaded layout.
                Assert.False(loaded.IsModified);
                loaded.Rows[1].Select();
                // Selecting row 1 fills header cell (0,0,1) with the last path segment, "Torque".
                Assert.Equal("Torque", DisplayJobTests.HeaderCell(loaded, 0, 0, 1).Text);
            }
        }

        /// <summary>
        /// Each cell type gets its own row. The type of every row's value cell must come back from
        /// the stream unchanged.
        /// </summary>
        [Fact]
        public void Job44_EveryCellTypeReadsWhatItsWriterWrote()
        {
            // Ten types, one row each. Position i in this array is row i and variable "Model/" +
            // the type name.
            ValueCellTypes[] types = { ValueCellTypes.Alphanumeric, ValueCellTypes.Bitfield, ValueCellTypes.LED, ValueCellTypes.Bar, ValueCellTypes.Slider, ValueCellTypes.CheckButton, ValueCellTypes.PushButton, ValueCellTypes.OnOffButton, ValueCellTypes.SelectionBox, ValueCellTypes.Display };

            using (TestHost host = new TestHost(types.Select(t => "Model/" + t).ToArray()))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // The extra range check and min/max columns put those cells into every row, so
                // their writers run for each cell type.
                grid.Columns.Add(ColumnTypes.RangeCheck);
                grid.Columns.Add(ColumnTypes.MinMax);

                for (int i = 0; i < types.Length; i++)
                {
                    ((ValueColumnElement)grid.Rows[i].Cells[2]).ChangeCellType(types[i], false);
                    // 5.0 lies inside the 0 to 100 range the host gives each variable.
                    host.Platform.Write("Model/" + types[i], 5.0);
                }

                VariableArrayInstrument loaded = RoundTrip(host);

                // The cell types are compared as ordered lists, so a type coming back in the wrong
                // row fails too.
                Assert.Equal(types.ToList(), loaded.VariableRowArray.Rows.Cast<Row>().Select(r => ((ValueColumnElement)r.Cells[2]).CellType).ToList());
            }
        }

        /// <summary>
        /// For button and bar cells, a stream from writer version 1 or 2 must still yield the
        /// written value pair. Version 1 stored only one number per pair.
        /// </summary>
        [Theory]
        [InlineData(ValueCellTypes.CheckButton, 1)]
        [InlineData(ValueCellTypes.CheckButton, 2)]
        [InlineData(ValueCellTypes.OnOffButton, 1)]
        [InlineData(ValueCellTypes.OnOffButton, 2)]
        [InlineData(ValueCellTypes.PushButton, 1)]
        [InlineData(ValueCellTypes.PushButton, 2)]
        [InlineData(ValueCellTypes.Bar, 1)]
        [InlineData(ValueCellTypes.Bar, 2)]
        public void Job44_OlderValueCellStreamsKeepTheirValues(ValueCellTypes type, int version)
        {
            using (TestHost host = new TestHost("Model/A"))
            {
                ValueColumnElement cell = (ValueColumnElement)((ValueColumnElement)host.Instrument.Rows[0].Cells[2]).ChangeCellType(type, false);
                // Weak limits are switched off on scale cells before the pair is set and saved.
                if (cell is LinearScaleValueCell scaleCell)
                {
                    scaleCell.UseWeakLimits = false;
                }

                // The pair is the on value of a check or on/off button, the value of a push
                // button, or the minimum of a bar.
                SourceConvertedValuePair2 pair = ValuePair(cell);
                // Source 4 and converted 8 differ, so the test can tell which number the reader
                // used for the source.
                pair.SourceValue = 4;
                pair.ConvertedValue = 8;
                // All scale cells share one version key. Other cells use their class name, e.g.
                // "CheckButtonValueCellVersion".
                string versionKey = cell is LinearScaleValueCell ? "LinearScaleValueCellVersion" : cell.GetType().Name + "Version";

                // Only objects of exactly this cell's type are rewritten; the rest of the
                // instrument is written as now.
                byte[] data = SaveAsOlder(host.Instrument, cell.GetType(), (obj, values) =>
                {
                    values[versionKey] = version;

                    if (obj is LinearScaleValueCell scale)
                    {
                        // CustomRange is replaced by separate Min and Max entries. These hold pair
                        // objects, which the loop below then turns into numbers.
                        values.Remove("CustomRange");
                        values["Min"] = scale.Min;
                        values["Max"] = scale.Max;
                    }

                    // Older writers kept each pair as numbers: one (version 1) or source and converted.
                    foreach (string key in values.Keys.Where(k => values[k] is SourceConvertedValuePair2).ToList())
                    {
                        // The keys were copied to a list first, because the loop removes and adds
                        // dictionary entries.
                        SourceConvertedValuePair2 old = (SourceConvertedValuePair2)values[key];
                        // The pair entry is removed before its number entries are added under the
                        // same or derived names.
                        values.Remove(key);

                        if (version == 1)
                        {
                            // Version 1 keeps one number, the converted value: e.g. "OnValue" = 8.
                            values[key] = old.ConvertedValue;
                        }
                        else
                        {
                            // Version 2 splits the pair: "OnValueSource" = 4 and
                            // "OnValueConverted" = 8.
                            values[key + "Source"] = old.SourceValue;
                            values[key + "Converted"] = old.ConvertedValue;
                        }
                    }
                });

                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);
                ValueColumnElement loadedCell = (ValueColumnElement)loaded.Rows[0].Cells[2];
                SourceConvertedValuePair2 loadedPair = ValuePair(loadedCell);

                Assert.Equal(type, loadedCell.CellType);
                // The converted value 8 survives in both versions.
                Assert.Equal(8, loadedPair.ConvertedValue);
                // A version 1 reader has only one number and uses it for the source too, giving 8.
                // Version 2 restores the source 4.
                Assert.Equal(version == 1 ? 8 : 4, loadedPair.SourceValue);
                // Painting the loaded grid must not throw; the bitmap is disposed at once.
                DisplayJobTests.RenderGrid(loaded.VariableRowArray).Dispose();
            }
        }

        /// <summary>
        /// Instrument streams of versions 1 and 2 lack newer entries. Loading must fill defaults
        /// and leave the loaded colours live.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Job44_OlderInstrumentStreamsLoadWithDefaultsForWhatTheyLack(int version)
        {
            using (TestHost host = new TestHost("Model/A", "Model/B"))
            {
                VariableArrayInstrument instrument = host.Instrument;
                instrument.AlternatingRowColors.Enabled = true;
                instrument.AlternatingRowColors.SecondBackgroundColor = Color.Pink;
                instrument.SeperatorColor = Color.Blue;
                instrument.CustomHeaderText = "Engine";

                byte[] data = SaveAsOlder(instrument, typeof(VariableArrayInstrument), (obj, values) =>
                {
                    // Both versions lack the custom header text, so it loads as null.
                    values["VariableArrayInstrumentVersion"] = version;
                    values.Remove("CustomHeaderText");
                    if (version == 1)
                    {
                        // Version 1 also lacks the alternating colours and the separator colour.
                        values.Remove("AlternatingRowColors");
                        values.Remove("SeperatorColor");
                    }
                });

                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);

                Assert.Null(loaded.CustomHeaderText);
                // Without the entry, the separator falls back to SystemColors.ControlDark. Version
                // 2 keeps Blue.
                Assert.Equal(version == 1 ? SystemColors.ControlDark : Color.Blue, loaded.SeperatorColor);
                Assert.Equal(version != 1, loaded.AlternatingRowColors.Enabled);
                // Row 1 is the second row, so it takes the second alternating background: Pink in
                // version 2. In version 1, alternating is off and the row shows
                // SystemColors.Control.
                Assert.Equal(version == 1 ? SystemColors.Control : Color.Pink, loaded.Rows[1].BackgroundColor);

                // The colours belong to the loaded instrument: a change marks it modified.
                loaded.ResetModified();
                loaded.AlternatingRowColors.FirstBackgroundColor = Color.Azure;
                Assert.True(loaded.IsModified);
            }
        }

        /// <summary>
        /// Row streams of versions 1 to 3 must rebuild the same cells, link each cell to its row,
        /// restore the custom colour flag and give every row a range checker.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void Job44_OlderRowStreamsRebuildTheirCellsAndColourFlag(int version)
        {
            using (TestHost host = new TestHost("Model/A", "Model/B"))
            {
                VariableArrayInstrument instrument = host.Instrument;
                // Only row 0 uses custom colours, so the two rows show whether the flag is
                // restored per row.
                instrument.Rows[0].UseCustomColors = true;
                instrument.Rows[0].BackgroundColor = Color.Orange;

                Rewrites rewrites = new Rewrites
                {
                    [typeof(VariableRow)] = (obj, values) =>
                    {
                        Row row = (Row)obj;
                        values["RowVersion"] = version;
                        // Versions up to 2 stored the cells as a list of CellBase. Version 3
                        // stores the list typed by the Cells element type.
                        values["Cells"] = version <= 2 ? (object)row.Cells.Cast<CellBase>().ToList() : row.Cells.ToList();
                        if (version == 1)
                        {
                            values.Remove("UseCustomColors");
                            // Version 1 stored the inverse flag: custom colours on means
                            // UseGlobalColor false.
                            values["UseGlobalColor"] = !row.UseCustomColors;
                            // The rows of then kept no range check object: their value cells did.
                            values["VariableRowVersion"] = 1;
                            values.Remove("VariableRowRangeCheckObject");
                        }
                    },
                };

                if (version == 1)
                {
                    rewrites[typeof(AlphanumericValueCell)] = (obj, values) =>
                    {
                        values["ValueColumnElementVersion"] = 1;
                        // The checker comes from the cell's row, so each row's checker is written
                        // once, inside its value cell.
                        values["RangeChecker"] = ((VariableRow)((GridCell)obj).Row).RangeChecker;
                    };
                }

                // Several types are rewritten in one save, each by its own entry.
                byte[] data = SaveAsOlder(instrument, rewrites);

                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);

                // Shape covers column types and widths, row heights and cell types, so missing or
                // misplaced cells fail here.
                Assert.Equal(Shape(instrument.VariableRowArray), Shape(loaded.VariableRowArray));
                // Each rebuilt cell must point back to the very row that holds it.
                Assert.All(loaded.Rows, row => Assert.All(row.Cells, cell => Assert.Same(row, cell.Row)));
                Assert.True(loaded.Rows[0].UseCustomColors);
                Assert.False(loaded.Rows[1].UseCustomColors);
                Assert.Equal(Color.Orange, loaded.Rows[0].BackgroundColor);
                // The range checker must be present on every row, including version 1 rows where
                // it was read from the value cell.
                Assert.All(loaded.Rows, row => Assert.NotNull(((VariableRow)row).RangeChecker));

                ((IValueAccessAsDouble)((VariableRow)loaded.Rows[1]).VariableManager).Value = 3.0;
                // Row 1 is bound to Model/B, so writing through it changes that variable.
                Assert.Equal(3.0, host.Platform.Read("Model/B"));
            }
        }

        /// <summary>
        /// Old label columns must rewrite their macros and default the abbreviation rule they lack.
        /// Version 1 gets braces and a "{%BLOCK%}/" prefix. Version 2 gets only the prefix. Version
        /// 3 stays as written.
        /// </summary>
        [Theory]
        [InlineData(1, "%VARIABLE% [%UNIT%] %DISPLAYMODESOURCE%", "{%BLOCK%}/{%VARIABLE%} [{%UNIT%}] {%DISPLAYMODESOURCE%}")]
        [InlineData(2, "{%VARIABLE%} {%UNIT%}", "{%BLOCK%}/{%VARIABLE%} {%UNIT%}")]
        [InlineData(3, "{%VARIABLE%}", "{%VARIABLE%}")]
        public void Job44_OldLabelColumnsUpgradeTheirMacros(int version, string label, string expected)
        {
            using (TestHost host = new TestHost("Model/A"))
            {
                byte[] data = SaveAsOlder(host.Instrument, typeof(LabelColumn), (obj, values) =>
                {
                    values["LabelColumnVersion"] = version;
                    values["Label"] = label;
                    // No version here stores the abbreviation rule, so it loads as the enum's
                    // default.
                    values.Remove("StringAbbreviationRule");
                });

                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);

                // Column 1 of the grid is the label column.
                Assert.Equal(expected, ((LabelColumn)loaded.VariableRowArray.Columns[1]).Label);
                Assert.Equal(default(torneTec.Common.Automation.Enums.TextAbbreviationRule), ((LabelColumn)loaded.VariableRowArray.Columns[1]).TextAbbreviationRule);
            }
        }

        /// <summary>
        /// A version 1 LED stream must keep its default and range states and give both blinking
        /// off, and the loaded cell must light its state for a value in range.
        /// </summary>
        [Fact]
        public void Job44_OldLedStreamsKeepTheirStatesAndGetBlinkingDefaults()
        {
            using (TestHost host = new TestHost("Model/A"))
            {
                LedValueCell led = (LedValueCell)((ValueColumnElement)host.Instrument.Rows[0].Cells[2]).ChangeCellType(ValueCellTypes.LED, false);
                led.DefaultState.Color = Color.Gray;
                led.DefaultState.Text = "off";
                LedState state = led.LedStates.Add();
                state.Color = Color.Lime;
                // The range 10 to 20 uses the same source and converted numbers, so either reading
                // lights the state at 15.
                state.RangeMinSource = 10;
                state.RangeMaxSource = 20;
                state.RangeMinConverted = 10;
                state.RangeMaxConverted = 20;

                // Three types are rewritten in one stream: the cell, its states and its default
                // state.
                byte[] data = SaveAsOlder(
                    host.Instrument,
                    new Rewrites
                    {
                        [typeof(LedValueCell)] = (obj, values) =>
                        {
                            // Version 1 kept the default as a plain state.
                            values["LedValueCellVersion"] = 1;
                            // The default is written as an ordinary LedState copying colour, text
                            // and ShowText. Its LedState type means the LedState rewrite below
                            // also runs for it.
                            values["DefaultState"] = new LedState(led) { Color = led.DefaultState.Color, Text = led.DefaultState.Text, ShowText = led.DefaultState.ShowText };
                        },
                        [typeof(LedState)] = (obj, values) =>
                        {
                            LedState s = (LedState)obj;
                            values["LedStateVersion"] = 1;
                            // Version 1 states had no value range object and no blinking. The
                            // range is written as four separate numbers.
                            values.Remove("ValueRange");
                            values.Remove("BlinkingStateProvider");
                            values["MinSource"] = s.RangeMinSource;
                            values["MinConverted"] = s.RangeMinConverted;
                            values["MaxSource"] = s.RangeMaxSource;
                            values["MaxConverted"] = s.RangeMaxConverted;
                        },
                        [typeof(LedStateDefault)] = (obj, values) =>
                        {
                            values["LedStateDefaultVersion"] = 1;
                            // The default state likewise loses its blinking data, so it must load
                            // with blinking off.
                            values.Remove("BlinkingStateProvider");
                        },
                    });

                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);
                LedValueCell loadedLed = (LedValueCell)loaded.Rows[0].Cells[2];

                Assert.Equal(Color.Gray, loadedLed.DefaultState.Color);
                Assert.Equal("off", loadedLed.DefaultState.Text);
                Assert.False(loadedLed.DefaultState.BlinkingEnabled);
                LedState loadedState = Assert.Single(loadedLed.LedStates);
                Assert.Equal(Color.Lime, loadedState.Color);
                Assert.Equal(10, loadedState.RangeMinSource);
                Assert.Equal(20, loadedState.RangeMaxSource);
                // The converted maximum is checked as well, so the four-number form fills both
                // halves of the range.
                Assert.Equal(20, loadedState.RangeMaxConverted);
                Assert.False(loadedState.BlinkingEnabled);

                // The loaded LED lights its state for a value in the range.
                host.Platform.Write("Model/A", 15.0);
                using (Bitmap bitmap = DisplayJobTests.RenderGrid(loaded.VariableRowArray))
                {
                    GridCell cell = loaded.Rows[0].Cells[2];
                    // Every pixel of the cell's rectangle except its last row is searched for one
                    // that DisplayJobTests.Same judges equal to Lime.
                    Assert.Contains(Enumerable.Range(cell.Left, cell.Width).SelectMany(x => Enumerable.Range(cell.Top, cell.Height - 1).Select(y => bitmap.GetPixel(x, y))), c => DisplayJobTests.Same(Color.Lime, c));
                }
            }
        }

        /// <summary>
        /// Saves the host's instrument and loads it back in place of it (its grid window leaves the layout);
        /// the loaded instrument has the same rows, columns and cells and paints the same.
        /// </summary>
        private static VariableArrayInstrument RoundTrip(TestHost host)
        {
            MultiVarArray grid = host.Instrument.VariableRowArray;
            // The stream is taken while the original is still complete, so it is what the host
            // would save.
            byte[] data = host.Window.SaveInstrument(host.Instrument);

            // The original grid is rendered before it leaves the window, as the reference picture.
            using (Bitmap before = DisplayJobTests.RenderGrid(grid))
            {
                host.Window.Controls.Remove(grid);
                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(data);
                MultiVarArray loadedGrid = loaded.VariableRowArray;

                // The bounds are compared first, so the two renders below cover the same area.
                Assert.Equal(grid.Bounds, loadedGrid.Bounds);
                Assert.Equal(Shape(grid), Shape(loadedGrid));

                using (Bitmap after = DisplayJobTests.RenderGrid(loadedGrid))
                {
                    // Every pixel pair is compared, and the count of differing pixels must be
                    // zero.
                    Assert.Equal(0, Enumerable.Range(0, before.Width).Sum(x => Enumerable.Range(0, before.Height).Count(y => before.GetPixel(x, y) != after.GetPixel(x, y))));
                }

                return loaded;
            }
        }

        /// <summary>Column types and widths, row heights and cell types of a grid.</summary>
        private static string Shape(MultiVarArray grid)
        {
            // Columns are written as "type width" joined by ";", then "|", then each row as
            // "height:" plus its cell type names joined by ",". E.g. two columns of widths 100 and
            // 150 and one row of height 20 give "A 100;B 150|20:X,Y".
            return string.Join(";", grid.Columns.Cast<ColumnBase>().Select(c => c.GetType().Name + " " + c.Width))
                + "|" + string.Join(";", grid.Rows.Cast<Row>().Select(r => r.Height + ":" + string.Join(",", r.Cells.Select(c => c.GetType().Name))));
        }

        /// <summary>The value a button writes (the on value of a two-state button), or the minimum of a scale.</summary>
        private static SourceConvertedValuePair2 ValuePair(ValueColumnElement cell)
        {
            // A cell that is none of the three buttons is cast to a scale cell, so any other type
            // throws InvalidCastException.
            return cell switch
            {
                CheckButtonValueCell check => check.OnValue,
                OnOffButtonValueCell onOff => onOff.OnValue,
                PushButtonValueCell push => push.Value,
                _ => ((LinearScaleValueCell)cell).Min,
            };
        }

        /// <summary>
        /// Wraps one type and its rewrite into a one-entry table.
        /// </summary>
        private static byte[] SaveAsOlder(VariableArrayInstrument instrument, Type type, Action<object, Dictionary<string, object>> rewrite)
        {
            return SaveAsOlder(instrument, new Rewrites { [type] = rewrite });
        }

        /// <summary>
        /// Saves the instrument as the host does, but the objects of the given types are written the
        /// way an older writer wrote them (the rewrite changes the current writer's values).
        /// </summary>
        private static byte[] SaveAsOlder(VariableArrayInstrument instrument, Rewrites rewrites)
        {
            // Connections are saved into the connection object first, so the written graph carries
            // them.
            instrument.ConnectionObject.SaveConnections();
            SurrogateSelector selector = new SurrogateSelector();

            foreach (KeyValuePair<Type, Action<object, Dictionary<string, object>>> rewrite in rewrites)
            {
                // SurrogateSelector matches the exact type, so a subclass is only rewritten if it
                // has its own entry.
                selector.AddSurrogate(rewrite.Key, new StreamingContext(StreamingContextStates.All), new OlderWriter(rewrite.Value));
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // Registered types go through OlderWriter in place of their own GetObjectData; all
                // other objects are written normally.
                new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, instrument);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Stands in for a type's writer. It turns what the type writes today into what the rewrite
        /// makes of it.
        /// </summary>
        private sealed class OlderWriter : ISerializationSurrogate
        {
            /// <summary>
            /// Takes the object being written and a dictionary of its entry names and values. The
            /// rewrite changes the dictionary in place.
            /// </summary>
            private readonly Action<object, Dictionary<string, object>> rewrite;

            public OlderWriter(Action<object, Dictionary<string, object>> rewrite)
            {
                this.rewrite = rewrite;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                // A scratch SerializationInfo collects the current writer's entries. The object
                // must implement ISerializable, or the cast fails.
                SerializationInfo current = new SerializationInfo(obj.GetType(), new FormatterConverter());
                ((ISerializable)obj).GetObjectData(current, context);
                Dictionary<string, object> values = new Dictionary<string, object>();

                foreach (SerializationEntry entry in current)
                {
                    // Entry names in a SerializationInfo are unique, so each becomes one
                    // dictionary key.
                    values[entry.Name] = entry.Value;
                }

                // The rewrite may change, remove or add entries, including new objects that are
                // then written through their own surrogates.
                this.rewrite(obj, values);

                foreach (KeyValuePair<string, object> value in values)
                {
                    // Dictionary keys are unique, so AddValue never meets a duplicate name.
                    info.AddValue(value.Key, value.Value);
                }
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // Reading always goes through the window's LoadInstrument and its own formatter,
                // so this surrogate only writes.
                throw new NotSupportedException();
            }
        }
    }
}
