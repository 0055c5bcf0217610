/*
 * Tests that a variable-array instrument builds its grid and header and paints them correctly. The
 * tests use helpers that paint the grid or the whole instrument into a bitmap cleared to magenta,
 * so any pixel left magenta was never painted. Most tests build a TestHost with variable paths,
 * change instrument settings, and then check grid properties, header cell texts or sampled pixel
 * colours. Pixel checks sample fixed offsets inside a row's label cell. Cell text is checked
 * through HeaderCell.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Instruments.MultiVariableArray;
using Xunit;

namespace MultiVariableArray.Tests
{
    /// <summary>The table is created and shown (columns, painting, colours, fonts, header, active state).</summary>
    public class DisplayJobTests
    {
        /// <summary>Paints the grid window as its WM_PAINT does (Mono's DrawToBitmap skips the paint path of child windows).</summary>
        internal static Bitmap RenderGrid(MultiVarArray grid)
        {
            // The bitmap matches the grid's own size, so grid coordinates such as row and column
            // bounds index the bitmap directly.
            Bitmap bitmap = new Bitmap(grid.Width, grid.Height);

            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // Magenta marks pixels the paint did not touch; later tests compare against it
                // (255, 255, 0, 255) to find unpainted areas or a paint that was skipped.
                graphics.Clear(Color.Magenta);
                // OnPaint is protected, so it is fetched from Control by reflection; invoking the
                // MethodInfo dispatches virtually to the grid's override. The clip rectangle
                // covers the whole grid, so every row is painted.
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new PaintEventArgs(graphics, new Rectangle(Point.Empty, grid.Size)) });
            }

            return bitmap;
        }

        /// <summary>Paints the instrument into the layout window's coordinates, as the layout window's paint does.</summary>
        internal static Bitmap RenderInstrument(TestHost host)
        {
            // Unlike RenderGrid, this bitmap covers the layout window's client area, because the
            // instrument paints at its own Bounds inside that window.
            Bitmap bitmap = new Bitmap(host.Window.ClientSize.Width, host.Window.ClientSize.Height);

            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Magenta);
                // The clip rectangle passed is the instrument's Bounds, so only that part of the
                // bitmap is painted and the rest stays magenta.
                host.Instrument.PerformDraw(new PaintEventArgs(graphics, host.Instrument.Bounds));
            }

            return bitmap;
        }

        /// <summary>
        /// Colour equality with == also compares how a Color was made, such as a named colour
        /// versus one read back by GetPixel, so only the ARGB values are compared here. For
        /// example, Color.Red and the pixel read back from a red fill compare equal.
        /// </summary>
        internal static bool Same(Color expected, Color actual) => expected.ToArgb() == actual.ToArgb();

        /// <summary>A pixel inside the row's label cell (column 1), in grid coordinates, away from any text.</summary>
        internal static Point RowPixel(MultiVarArray grid, int row) => new Point(grid.Columns[1].Right - 3, grid.Rows[row].Top + 2);

        /// <summary>The colour painted at <see cref="RowPixel"/> of the row.</summary>
        internal static Color PaintedRowColour(MultiVarArray grid, int row)
        {
            using (Bitmap bitmap = RenderGrid(grid))
            {
                // The grid is painted anew on each call, so the colour reflects the grid's state
                // at that moment; the bitmap is disposed before returning.
                return bitmap.GetPixel(RowPixel(grid, row).X, RowPixel(grid, row).Y);
            }
        }

        internal static ITextCell HeaderCell(VariableArrayInstrument instrument, int line, int areaLine, int cell)
        {
            // Walks header line, then its first area, then that area's line, then the cell. The
            // cast throws if the cell is not a text cell, which would fail the test.
            return (ITextCell)instrument.Header.Lines.Item(line).Areas.Item(0).Lines.Item(areaLine).Cells.Item(cell);
        }

        [Fact]
        public void Job1_CreatedInstrumentHasTheDefaultColumnsAndHeaderSizes()
        {
            // A host with no variables, so the instrument starts with no rows.
            using (TestHost host = new TestHost())
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;

                // Column order matters: index 1 is the name label, index 2 the value column and
                // index 3 the unit label. The other tests rely on these indexes.
                Assert.Equal(new[] { typeof(IndicatorColumn), typeof(LabelColumn), typeof(ValueColumn), typeof(LabelColumn) }, grid.Columns.Cast<object>().Select(c => c.GetType()));
                Assert.Equal("{%CONBLOCK%}/{%CONNECTION%}", ((LabelColumn)grid.Columns[1]).Label);
                Assert.Equal(182, grid.Columns[1].Width);
                Assert.Equal("{%CONUNIT%}{%DISPLAYMODESOURCE%}", ((LabelColumn)grid.Columns[3]).Label);
                Assert.Equal(55, grid.Columns[3].Width);
                Assert.Equal(20, host.Instrument.RowHeaderWidth);
                Assert.Equal(20, host.Instrument.ColumnHeaderHeight);
                Assert.Empty(host.Instrument.Rows);

                // A later layout pass (SetExtent) does not add the default columns again.
                host.Instrument.ClientPosition = new Rectangle(20, 20, 400, 200);
                // The count stays four after relayout, so the default columns were not added
                // twice.
                Assert.Equal(4, grid.Columns.Count);
            }
        }

        [Fact]
        public void Job2_GridPaintsRowsSeparatorsHeadersAndItsDisabledLook()
        {
            // Two variables give two rows, so the disabled cross can be checked on the second row.
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // Red makes the separator lines easy to tell apart from the SystemColors.Control
                // row background.
                host.Instrument.SeperatorColor = Color.Red;

                using (Bitmap bitmap = RenderGrid(grid))
                {
                    Row row = grid.Rows[0];
                    Point inside = RowPixel(grid, 0);

                    // RowPixel sits 3 px left of the label column's right edge and 2 px below the
                    // row top, which puts it clear of the separator lines and the text.
                    Assert.True(Same(SystemColors.Control, bitmap.GetPixel(inside.X, inside.Y)));
                    // Bottom line of the row and the vertical line at the label column's right edge.
                    Assert.True(Same(Color.Red, bitmap.GetPixel(inside.X, row.Bottom - 1)));
                    // The separator is checked at Right - 1, the last pixel of the label column;
                    // RowPixel stays off it by taking Right - 3.
                    Assert.True(Same(Color.Red, bitmap.GetPixel(grid.Columns[1].Right - 1, row.Top + 2)));
                    // The label cell shows the variable's name, the column header its text: dark pixels.
                    Assert.True(CountDark(bitmap, new Rectangle(grid.Columns[1].Left, row.Top, grid.Columns[1].Width, row.Height - 1)) > 10);
                    // The column-header band is checked with its bottom pixel row excluded (height
                    // - 1), so the line there is not counted as text.
                    Assert.True(CountDark(bitmap, new Rectangle(grid.Columns[1].Left, 0, grid.Columns[1].Width, grid.Header.ColumnHeader.Height - 1)) > 10);
                    // Nothing is left unpainted.
                    Assert.DoesNotContain(Enumerable.Range(0, bitmap.Width), x => bitmap.GetPixel(x, grid.Height / 2) == Color.FromArgb(255, 255, 0, 255));
                }

                // While an update lock is held the grid paints nothing.
                using (new UpdateLock(grid))
                using (Bitmap bitmap = RenderGrid(grid))
                {
                    // The lock is still held while rendering, so the grid skips its paint and the
                    // sampled pixel keeps the magenta clear colour.
                    Assert.Equal(Color.FromArgb(255, 255, 0, 255), bitmap.GetPixel(RowPixel(grid, 0).X, RowPixel(grid, 0).Y));
                }

                // Deactivating the instrument also disables its grid, which changes how cells are
                // painted.
                host.Instrument.SetActive(false);
                Assert.False(grid.Enabled);

                using (Bitmap bitmap = RenderGrid(grid))
                {
                    // The disabled cross runs from the cell's top-left corner to its bottom-right corner.
                    GridCell cell = grid.Rows[1].Cells[2];
                    // The centre of the value cell lies on the diagonal from top-left to
                    // bottom-right. For example, Left 200 and Width 101 give mid.X = 200 + 50 =
                    // 250.
                    Point mid = new Point(cell.Left + ((cell.Width - 1) / 2), cell.Top + ((cell.Height - 1) / 2));
                    Color crossColor = grid.ColorProvider.DisabledLeftUpUnSelected;
                    // Range(-1, 3) yields -1, 0 and 1, so the check allows one pixel of rounding
                    // above or below the centre on the drawn diagonal.
                    Assert.Contains(Enumerable.Range(-1, 3), dy => Same(crossColor, bitmap.GetPixel(mid.X, mid.Y + dy)));
                }
            }
        }

        [Fact]
        public void Job2_CellsOfARowWhoseVariableIsUnavailableAreCrossed()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed", "Model/Engine/Torque"))
            {
                // The instrument is saved and deleted first so that the reload below meets a
                // platform on which Torque no longer exists.
                byte[] saved = host.Window.SaveInstrument(host.Instrument);
                host.Instrument.Delete();
                host.Platform.Remove("Model/Engine/Torque");
                // The reloaded instrument still has both rows, but the row for Torque now refers
                // to a variable the platform cannot provide.
                MultiVarArray grid = ((VariableArrayInstrument)host.Window.LoadInstrument(saved)).VariableRowArray;
                Color crossColor = grid.ColorProvider.DisabledLeftUpUnSelected;

                using (Bitmap bitmap = RenderGrid(grid))
                {
                    foreach (int row in new[] { 0, 1 })
                    {
                        GridCell cell = grid.Rows[row].Cells[2];
                        Point mid = new Point(cell.Left + ((cell.Width - 1) / 2), cell.Top + ((cell.Height - 1) / 2));
                        // The expected value is row == 1, so this asserts both ways: the Torque
                        // row is crossed and the Speed row is not.
                        Assert.Equal(row == 1, Enumerable.Range(-1, 3).Any(dy => Same(crossColor, bitmap.GetPixel(mid.X, mid.Y + dy))));
                    }
                }
            }
        }

        [Fact]
        public void Job2_InstrumentPaintsItsHeaderAboveTheGrid()
        {
            using (TestHost host = new TestHost("Model/Engine/Speed"))
            {
                // The header has a real height and ends exactly where the grid begins, so header
                // and grid neither overlap nor leave a gap.
                Rectangle header = host.Instrument.Header.Bounds;
                Assert.True(header.Height > 0);
                Assert.Equal(header.Bottom, host.Instrument.VariableRowArray.Top);

                using (Bitmap bitmap = RenderInstrument(host))
                {
                    // The instrument name (with a colon) is written in the header.
                    Assert.Equal(host.Instrument.Name + ":", HeaderCell(host.Instrument, 0, 0, 0).Text);
                    // The header rectangle is in the same window coordinates as the rendered
                    // bitmap, so dark pixels there come from the header text.
                    Assert.True(CountDark(bitmap, header) > 10);
                }
            }
        }

        [Fact]
        public void Job3_AlternatingRowColoursAndSeparatorColourArePaintedAndKeptWhenSaved()
        {
            // Three rows give indexes 0, 1 and 2, so both alternating colours are used and the
            // first colour repeats on row 2.
            using (TestHost host = new TestHost("Model/A", "Model/B", "Model/C"))
            {
                AlternatingRowColors colors = host.Instrument.AlternatingRowColors;
                colors.FirstBackgroundColor = Color.FromArgb(200, 230, 200);
                colors.SecondBackgroundColor = Color.FromArgb(180, 180, 250);
                colors.SecondForegroundColor = Color.DarkRed;
                // The modified flag is reset first, so the next assertion shows that enabling
                // alternating colours alone marks the instrument modified.
                host.Instrument.ResetModified();
                colors.Enabled = true;
                Assert.True(host.Instrument.IsModified);
                ((IViVariableArrayInstrument)host.Instrument).SeperatorColor = ColorTranslator.ToOle(Color.Blue);

                // Row 1 has an odd index, so it takes the second foreground colour.
                Assert.Equal(Color.DarkRed, host.Instrument.Rows[1].ForegroundColor);
                // Separator blue was set through the COM interface as an OLE colour; the painted
                // pixel shows it was converted back to the same RGB.
                AssertRowColours(host.Instrument.VariableRowArray, Color.FromArgb(200, 230, 200), Color.FromArgb(180, 180, 250), Color.Blue);

                // A save and load round trip; the same assertions on the loaded copy show that
                // colours and the enabled flag are persisted.
                VariableArrayInstrument loaded = (VariableArrayInstrument)host.Window.LoadInstrument(host.Window.SaveInstrument(host.Instrument));

                Assert.True(loaded.AlternatingRowColors.Enabled);
                Assert.Equal(Color.DarkRed, loaded.Rows[1].ForegroundColor);
                AssertRowColours(loaded.VariableRowArray, Color.FromArgb(200, 230, 200), Color.FromArgb(180, 180, 250), Color.Blue);

                // The COM view gives and takes OLE colours.
                ((IViAlternatingColors)loaded.AlternatingRowColors).FirstBackgroundColor = ColorTranslator.ToOle(Color.Yellow);
                // Row 2 has an even index, so it shows the first background colour set through the
                // COM view.
                Assert.Equal(Color.Yellow.ToArgb(), loaded.Rows[2].BackgroundColor.ToArgb());

                // A row's own colour wins over the alternating colours, but only while the grid is enabled.
                Row row = loaded.Rows[1];
                row.BackgroundColor = Color.Orange;
                // Without UseCustomColors the row reports the alternating colour even after its
                // own colour was set; the Orange value is kept but not used. colors belongs to the
                // saved instrument, whose second colour equals the loaded one.
                Assert.Equal(colors.SecondBackgroundColor, row.BackgroundColor);
                row.UseCustomColors = true;
                Assert.Equal(Color.Orange, row.BackgroundColor);
                loaded.SetActive(false);
                // Deactivation disables the grid, so the row's custom colour gives way to the
                // alternating colour again.
                Assert.Equal(colors.SecondBackgroundColor, row.BackgroundColor);
            }
        }

        [Fact]
        public void Job4_CustomFontsReachTheCellsAndRowHeightsRefit()
        {
            using (TestHost host = new TestHost("Model/A", "Model/B"))
            {
                MultiVarArray grid = host.Instrument.VariableRowArray;
                // The starting row height is kept to show later that turning custom fonts off
                // restores it.
                int height = grid.Rows[0].Height;
                // 24-point is large enough that a refit to this font has to change the row height.
                Font big = new Font(FontFamily.GenericSansSerif, 24f);

                // Custom fonts are not used while the instrument takes the global fonts.
                host.Instrument.TextFont = big;
                // Height unchanged and label font unchanged: a custom font has no effect while
                // UseGlobalFont is true.
                Assert.Equal(height, grid.Rows[0].Height);
                Assert.NotEqual(big, grid.FontProvider.LabelFont);

                host.Instrument.UseGlobalFont = false;
                Assert.Equal(big, grid.FontProvider.LabelFont);
                Assert.True(grid.Rows[0].Height >= big.Height, "row height refits to the text font");
                // After the refit the rows still stack with no gap or overlap.
                Assert.Equal(grid.Rows[0].Bottom, grid.Rows[1].Top);

                Font numeric = new Font(FontFamily.GenericMonospace, 30f);
                host.Instrument.NumericOutputFont = numeric;
                Assert.Equal(numeric, grid.FontProvider.NumericOutputFont);
                // The larger 30-point numeric font also drives the row height, not only the text
                // font.
                Assert.True(grid.Rows[0].Height >= numeric.Height, "row height refits to the numeric font");

                ((IViVariableArrayInstrument)host.Instrument).UseCustomFonts = false;
                // Turning custom fonts off through the COM interface brings the row back to its
                // starting height.
                Assert.Equal(height, grid.Rows[0].Height);

                // The layout's fonts reach the cells of an instrument that uses them.
                host.Window.GlobalSettings.TextFont = big;
                // The instrument now follows the layout's global settings, so changing the
                // layout's text font reaches the grid's label font.
                Assert.Equal(big, grid.FontProvider.LabelFont);
                Assert.True(grid.Rows[0].Height >= big.Height, "row height refits to the layout's text font");
            }
        }

        [Fact]
        public void Job5_HeaderShowsTheVariableInfoOfOneSelectedRow()
        {
            using (TestHost host = new TestHost())
            {
                // Variables are added with explicit range, unit and description, and these values
                // appear in the header cells below.
                var speed = host.Platform.AddVariable("Model/Engine/Speed", min: 0, max: 100, unit: "rpm");
                speed.Description = "Engine speed";
                var torque = host.Platform.AddVariable("Model/Engine/Torque", min: -5, max: 5, unit: "Nm");
                host.Connect(speed, torque);
                VariableArrayInstrument instrument = host.Instrument;

                instrument.Rows[0].Select();

                Assert.Equal("Speed", HeaderCell(instrument, 0, 0, 1).Text);
                Assert.Equal("[rpm]", HeaderCell(instrument, 0, 0, 2).Text);
                Assert.Equal("0..100", HeaderCell(instrument, 1, 0, 0).Text);
                Assert.Equal(host.Row(0).VariableManager.ConversionModeName, HeaderCell(instrument, 1, 0, 1).Text);
                Assert.Equal(host.Row(0).VariableManager.IncrementString, HeaderCell(instrument, 1, 0, 2).Text);
                Assert.Equal("Engine speed", HeaderCell(instrument, 1, 1, 0).Text);

                // The header follows the selected row's variable settings.
                var manager = host.Row(0).VariableManager;
                manager.ValueConversionMode = torneTec.Common.Automation.ValueConversionMode.Source;
                // In Source conversion mode the unit cell is empty.
                Assert.Equal(string.Empty, HeaderCell(instrument, 0, 0, 2).Text);
                Assert.Equal(manager.ConversionModeName, HeaderCell(instrument, 1, 0, 1).Text);
                manager.SmallIncrement = 0.25;
                // Changing the small increment updates the increment text the header shows.
                Assert.Equal(manager.IncrementString, HeaderCell(instrument, 1, 0, 2).Text);

                // Two selected rows: no variable info.
                instrument.Rows[1].SelectMulti();
                // With two rows selected, both the name cell and the range cell are cleared.
                Assert.Equal(string.Empty, HeaderCell(instrument, 0, 0, 1).Text);
                Assert.Equal(string.Empty, HeaderCell(instrument, 1, 0, 0).Text);

                // One row again; a disabled grid shows no variable info either.
                instrument.Rows[1].Select();
                // Select on row 1 replaces the multi-selection, so the header now shows Torque's
                // range, -5..5.
                Assert.Equal("-5..5", HeaderCell(instrument, 1, 0, 0).Text);
                instrument.SetActive(false);
                Assert.Equal(string.Empty, HeaderCell(instrument, 0, 0, 1).Text);
            }
        }

        [Fact]
        public void Job5_HeaderSettingsAndCustomHeaderTextShapeTheHeader()
        {
            using (TestHost host = new TestHost("Model/A"))
            {
                VariableArrayInstrument instrument = host.Instrument;
                // The full header height, with variable info, is the reference for later size
                // checks.
                int fullHeader = instrument.Header.Bounds.Height;
                bool visibleChanged = false;
                // The flag takes the inverse of the last visibility reported, so it is true only
                // if the latest event said the header was hidden.
                instrument.HeaderVisibleChanged += visible => visibleChanged = !visible;

                instrument.CustomHeaderText = new string('x', 300);
                // A 300-character text is cut to 250 characters.
                Assert.Equal(250, instrument.CustomHeaderText.Length);
                instrument.CustomHeaderText = "Engine";
                Assert.Equal("Engine:", HeaderCell(instrument, 0, 0, 0).Text);
                instrument.CustomHeaderText = " ";
                // A whitespace-only custom text falls back to the instrument name.
                Assert.Equal(instrument.Name + ":", HeaderCell(instrument, 0, 0, 0).Text);

                instrument.HeaderSettings = HeaderSettings.VisibleWithoutVariableSettings;
                Assert.Equal(HeaderSettings.VisibleWithoutVariableSettings, instrument.HeaderSettings);
                Assert.False(instrument.Header.Lines.Item(1).Configuration.Visible);
                // Hiding the variable-info line makes the header shorter, but it is still visible
                // (height at least 1).
                Assert.InRange(instrument.Header.Bounds.Height, 1, fullHeader - 1);
                Assert.Equal(instrument.Header.Bounds.Bottom, instrument.VariableRowArray.Top);

                instrument.HeaderSettings = HeaderSettings.Unvisible;
                Assert.Equal(HeaderSettings.Unvisible, instrument.HeaderSettings);
                Assert.True(visibleChanged);
                // A hidden header has zero height, and the grid moves up to meet its bottom.
                Assert.Equal(0, instrument.Header.Bounds.Height);
                Assert.Equal(instrument.Header.Bounds.Bottom, instrument.VariableRowArray.Top);

                // Shown again, the variable-info choice made before hiding comes back.
                instrument.HeaderVisible = true;
                // Showing the header again restores the variable-info choice made before it was
                // hidden, not the full header.
                Assert.Equal(HeaderSettings.VisibleWithoutVariableSettings, instrument.HeaderSettings);

                // The COM header object sets the same.
                var comHeader = (IViHeaderWithVarInfo)((torneTec.Visualization.Automation.Internal.ISupportsHeaderInternal)instrument).Header;
                // The COM header is reached through the internal interface; its
                // DisplayVariableInfo flag maps onto HeaderSettings.
                comHeader.DisplayVariableInfo = true;
                Assert.Equal(HeaderSettings.VisibleWithVariableSettings, instrument.HeaderSettings);
                Assert.Equal(fullHeader, instrument.Header.Bounds.Height);
                comHeader.CustomHeaderText = "Gearbox";
                Assert.Equal("Gearbox:", HeaderCell(instrument, 0, 0, 0).Text);

                // With the global settings the layout decides.
                instrument.HeaderSettings = HeaderSettings.UseGlobalSettings;
                Assert.Equal(fullHeader, instrument.Header.Bounds.Height);
                host.Window.GlobalSettings.InstrumentHeaderVisible = false;
                // In UseGlobalSettings mode the layout's header-visible flag alone decides, so
                // turning it off collapses the header to zero height.
                Assert.Equal(0, instrument.Header.Bounds.Height);
            }
        }

        [Fact]
        public void Job6_GridFollowsActiveStateAndShowsSelectionOnlyForTheMainItem()
        {
            using (TestHost host = new TestHost("Model/A", "Model/B"))
            {
                VariableArrayInstrument instrument = host.Instrument;
                MultiVarArray grid = instrument.VariableRowArray;
                // Selecting a row alone does not make the grid the main item, so the selection
                // colour is not painted yet.
                instrument.Rows[0].Select();
                Color selection = grid.ColorProvider.SelectionGradientBegin;

                Assert.False(grid.IsSelectedAsMainItem);
                Assert.False(Same(selection, PaintedRowColour(grid, 0)));

                instrument.Select();
                Assert.True(grid.IsSelectedAsMainItem);
                // Once the instrument is the main item, only the selected row 0 paints the
                // selection colour; row 1 does not.
                Assert.True(Same(selection, PaintedRowColour(grid, 0)));
                Assert.False(Same(selection, PaintedRowColour(grid, 1)));

                // Selected but no longer the main item (another instrument became it).
                VariableArrayInstrument other = new VariableArrayInstrument();
                // The second instrument is placed away from the first one's area.
                host.Window.AddInstrument(other, new Rectangle(520, 10, 100, 100));
                other.Select();
                Assert.False(grid.IsSelectedAsMainItem);
                // A multi-selection keeps this instrument selected, but the main-item role stays
                // with the other instrument.
                instrument.Select(multiSelection: true);
                Assert.True(instrument.IsSelected());
                Assert.False(grid.IsSelectedAsMainItem);

                instrument.Select();
                instrument.SetActive(false);
                Assert.False(grid.Enabled);
                // A disabled grid paints no selection colour even while its instrument is the main
                // item.
                Assert.False(Same(selection, PaintedRowColour(grid, 0)));

                instrument.SetActive(true);
                Assert.True(grid.Enabled);

                // Losing the main-item state closes an open editor.
                grid.Rows[0].Cells[2].IsFocused = true;
                grid.StartEditing();
                Assert.True(grid.IsCurrentlyEditing);
                instrument.Deselect();
                Assert.False(grid.IsSelectedAsMainItem);
                // Deselecting removes the main-item state, and that closes the open editor.
                Assert.False(grid.IsCurrentlyEditing);
            }
        }

        /// <summary>
        /// Paints the grid once and checks every row against the alternating pattern and the
        /// separator colour.
        /// </summary>
        private static void AssertRowColours(MultiVarArray grid, Color first, Color second, Color separator)
        {
            using (Bitmap bitmap = RenderGrid(grid))
            {
                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    Point p = RowPixel(grid, i);
                    // Even indexes take the first colour and odd indexes the second, so row 0 is
                    // first, row 1 second and row 2 first again.
                    Color expected = i % 2 == 0 ? first : second;
                    // The failure message includes the actual pixel, so a wrong colour shows what
                    // was painted.
                    Assert.True(Same(expected, bitmap.GetPixel(p.X, p.Y)), $"row {i}: {bitmap.GetPixel(p.X, p.Y)}");
                    // The row's last pixel line is where the separator is painted.
                    Assert.True(Same(separator, bitmap.GetPixel(p.X, grid.Rows[i].Bottom - 1)), $"row {i} bottom line");
                }
            }
        }

        private static int CountDark(Bitmap bitmap, Rectangle area)
        {
            int count = 0;

            // The bounds are clamped to the bitmap, so an area that reaches past the edges is cut
            // off rather than making GetPixel throw.
            for (int x = Math.Max(0, area.Left); x < Math.Min(bitmap.Width, area.Right); x++)
            {
                for (int y = Math.Max(0, area.Top); y < Math.Min(bitmap.Height, area.Bottom); y++)
                {
                    // GetBrightness returns lightness from 0 to 1; below 0.35 counts as dark,
                    // which matches text pixels rather than light backgrounds or magenta.
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.35f)
                    {
                        count++;
                    }
                }
            }

            return count;
        }
    }
}
