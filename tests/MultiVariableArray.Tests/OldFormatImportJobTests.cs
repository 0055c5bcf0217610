/*
 * Tests that importing an old binary layout stream through Window.ImportOldFormat builds the
 * instrument's grid columns, widths, cell types, rows and row colours. The nested writer emits the
 * stream with BinaryWriter in a fixed order: an archive version word, a version word, the
 * array-control blocks (written only in the tests that use version word 0x10000), a sub-instrument
 * count, then one record per sub-instrument. The import must consume the stream exactly, which
 * each test checks by comparing Position with Length before looking at the layout. The writer's
 * Top grows by 20 per record unless a test sets it, which lets the last test write records out of
 * vertical order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using torneTec.Visualization.Instruments.MultiVariableArray;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>A layout of the old matrix array control is imported into the instrument.</summary>
    public class OldFormatImportJobTests
    {
        /// <summary>
        /// The first 16 bytes of each sub-instrument record; the value column gets Bar when the
        /// deciding record uses BarGuid and Alphanumeric when it uses NumericInputGuid.
        /// </summary>
        private static readonly Guid NumericInputGuid = new Guid("d6776972-3d85-11d6-9e60-0060978046d1");
        private static readonly Guid BarGuid = new Guid("C1749FC5-A5AC-4071-92ED-AB8F977080FA");

        [Fact]
        public void Job45_ImportedLayoutBuildsColumnsAndRowsFromTheFirstSubInstrument()
        {
            using (TestHost host = new TestHost())
            {
                // With version word 0x10000 the array-control blocks follow the two header words;
                // their settings bytes and the column changes 7 and 8 are not asserted on, only
                // read past.
                var writer = new OldFormatWriter(versionWord: 0x10000);
                writer.ArrayControlBlocks(new byte[] { 1, 2, 3 }, 7, 8);
                writer.Count(2);
                // Only this record carries a highlight block with colours and the four widths 10,
                // 40, 30 and 20, which sum to 100; the Torque record below has a null highlight,
                // so just a 0 flag follows its name.
                writer.SubInstrument(BarGuid, "Speed", highlighted: true, Color.Orange, Color.DarkRed, 10, 40, 30, 20);
                writer.SubInstrument(NumericInputGuid, "Torque");
                MemoryStream stream = writer.ToStream();

                host.Window.ImportOldFormat(stream, host.Instrument);

                // The trailing record without colours or widths must also be read exactly, or the
                // position would fall short of the length.
                Assert.Equal(stream.Length, stream.Position);
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // The column order is fixed: indicator, label, value, label.
                Assert.Equal(new[] { typeof(IndicatorColumn), typeof(LabelColumn), typeof(ValueColumn), typeof(LabelColumn) }, grid.Columns.Cast<ColumnBase>().Select(c => c.GetType()));
                int width = host.Instrument.ClientPosition.Width;
                // Widths are percentages of the client width, multiplied before the integer
                // division; a client width of 250 gives 25, 100, 75 and 50.
                Assert.Equal(new[] { 10 * width / 100, 40 * width / 100, 30 * width / 100, 20 * width / 100 }, grid.Columns.Cast<ColumnBase>().Select(c => c.Width));
                Assert.Equal(ValueCellTypes.Bar, ((ValueColumn)grid.Columns[2]).CellType);
                Assert.Equal("{%BLOCK%}/{%VARIABLE%}", ((LabelColumn)grid.Columns[1]).Label);
                Assert.Equal(torneTec.Common.Automation.Enums.TextAbbreviationRule.PathEllipsis, ((LabelColumn)grid.Columns[1]).TextAbbreviationRule);
                Assert.Equal("{%UNIT%}{%DISPLAYMODESOURCE%}", ((LabelColumn)grid.Columns[3]).Label);
                // The imported layout hides both headers and switches the instrument border off.
                Assert.Equal(0, grid.Header.ColumnHeader.Height);
                Assert.Equal(0, grid.Header.RowHeader.Width);
                Assert.False(host.Instrument.InstrumentBorder.Enabled);

                // There is one row per sub-instrument, and every value cell takes the first
                // record's Bar type, including the Torque row written with NumericInputGuid.
                Assert.Equal(2, host.Instrument.Rows.Count);
                Assert.All(host.Instrument.Rows.Cast<Row>(), r => Assert.IsType<BarValueCell>(r.Cells[2]));
                // Custom colours come only from a record whose highlight flag is true; row 1 had
                // no highlight block at all.
                Assert.True(host.Row(0).UseCustomColors);
                Assert.Equal(Color.Orange.ToArgb(), host.Row(0).BackgroundColor.ToArgb());
                Assert.Equal(Color.DarkRed.ToArgb(), host.Row(0).ForegroundColor.ToArgb());
                Assert.False(host.Row(1).UseCustomColors);
            }
        }

        [Fact]
        public void Job45_OtherVersionWordHasNoArrayControlBlocks()
        {
            using (TestHost host = new TestHost())
            {
                // With version word 0 no array-control blocks are written, so the count follows
                // the header words directly.
                var writer = new OldFormatWriter(versionWord: 0);
                writer.Count(1);
                // The highlight block is present here but its flag is false, so the row must not
                // use the stored orange and dark red.
                writer.SubInstrument(NumericInputGuid, "Torque", highlighted: false, Color.Orange, Color.DarkRed, 10, 40, 30, 20);
                MemoryStream stream = writer.ToStream();

                host.Window.ImportOldFormat(stream, host.Instrument);

                Assert.Equal(stream.Length, stream.Position);
                MultiVarArray grid = host.Instrument.VariableRowArray;
                Assert.Equal(4, grid.Columns.Count);
                Assert.Equal(ValueCellTypes.Alphanumeric, ((ValueColumn)grid.Columns[2]).CellType);
                Row row = Assert.Single(host.Instrument.Rows.Cast<Row>());
                Assert.IsType<AlphanumericValueCell>(row.Cells[2]);
                Assert.False(row.UseCustomColors);
            }
        }

        [Fact]
        public void Job45_RowsAreImportedTopToBottomAndTheTopOneSetsTheLayout()
        {
            using (TestHost host = new TestHost())
            {
                var writer = new OldFormatWriter(versionWord: 0);
                // The records are written in the order Speed, Torque, Power, with tops of 44, 0
                // and 22.
                writer.Count(3);
                writer.Top = 44;
                writer.SubInstrument(BarGuid, "Speed", highlighted: true, Color.Orange, Color.Black, 10, 40, 30, 20);
                writer.Top = 0;
                writer.SubInstrument(NumericInputGuid, "Torque", highlighted: true, Color.Red, Color.Black, 10, 40, 30, 20);
                writer.Top = 22;
                writer.SubInstrument(NumericInputGuid, "Power", highlighted: true, Color.Green, Color.Black, 10, 40, 30, 20);

                host.Window.ImportOldFormat(writer.ToStream(), host.Instrument);

                // Rows come out sorted by top: Torque at 0 (red), Power at 22 (green), Speed at 44
                // (orange).
                Assert.Equal(new[] { Color.Red.ToArgb(), Color.Green.ToArgb(), Color.Orange.ToArgb() }, Enumerable.Range(0, 3).Select(i => host.Row(i).BackgroundColor.ToArgb()));
                // Alphanumeric, because the topmost record, Torque, uses NumericInputGuid, even
                // though the first one written, Speed, uses BarGuid.
                Assert.Equal(ValueCellTypes.Alphanumeric, ((ValueColumn)host.Instrument.VariableRowArray.Columns[2]).CellType);
            }
        }

        /// <summary>Writes a stream in the layout MfcReaders.cs documents (little-endian Int32 words).</summary>
        private sealed class OldFormatWriter
        {
            /// <summary>
            /// Each Write(int) puts four little-endian bytes; names do not go through this writer's
            /// string encoding but are written as raw UTF-16 bytes.
            /// </summary>
            private readonly BinaryWriter writer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);

            public OldFormatWriter(int versionWord)
            {
                // Every stream starts with an archive version of 1, followed by the version word
                // the test chooses.
                this.writer.Write(1); // ArchiveVersion
                this.writer.Write(versionWord);
            }

            /// <summary>
            /// The block layout is: the byte count of the settings, the settings bytes, the number
            /// of column changes, then each change as an Int32.
            /// </summary>
            public void ArrayControlBlocks(byte[] settings, params int[] columnChanges)
            {
                this.writer.Write(settings.Length);
                this.writer.Write(settings);
                this.writer.Write(columnChanges.Length);
                Array.ForEach(columnChanges, this.writer.Write);
            }

            public void Count(int count) => this.writer.Write(count);

            /// <summary>The next sub-instrument's top; each one written moves it 20 down.</summary>
            public int Top { get; set; }

            /// <summary>
            /// The record layout is: GUID bytes, then left, top, width and height, the name's
            /// length in chars, the name as UTF-16, and a flag telling whether the highlight block
            /// follows (the highlight flag, background ARGB, foreground ARGB, then each width).
            /// </summary>
            public void SubInstrument(Guid type, string name, bool? highlighted = null, Color background = default, Color foreground = default, params int[] widths)
            {
                this.writer.Write(type.ToByteArray());
                Array.ForEach(new[] { 0, this.Top, 200, 20 }, this.writer.Write); // left, top, width, height
                // The top advances after writing, so consecutive records stack 20 apart: 0, 20, 40
                // unless a test resets Top.
                this.Top += 20;
                // This is the character count, not the byte count; "Speed" writes 5 followed by 10
                // bytes.
                this.writer.Write(name.Length);
                this.writer.Write(Encoding.Unicode.GetBytes(name));
                this.writer.Write(highlighted.HasValue ? 1 : 0);
                if (highlighted.HasValue)
                {
                    this.writer.Write(highlighted.Value ? 1 : 0);
                    this.writer.Write(background.ToArgb());
                    this.writer.Write(foreground.ToArgb());
                    // Widths exist only inside the highlight block; a record without it carries
                    // none.
                    Array.ForEach(widths, this.writer.Write);
                }
            }

            /// <summary>
            /// The bytes are copied into a fresh stream positioned at 0, so the import reads from
            /// the start and Length counts exactly the written bytes.
            /// </summary>
            public MemoryStream ToStream() => new MemoryStream(((MemoryStream)this.writer.BaseStream).ToArray());
        }
    }
}
