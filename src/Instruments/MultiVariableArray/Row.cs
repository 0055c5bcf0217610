/*
 * Represents one row of a multi-variable grid: it holds one cell per column, works out the row's
 * display colors, draws its background, bottom separator and visible cells, and tracks selection
 * and pre-selection. The constructor and OnDeserialization both call InitRow, which subscribes the
 * row to the array's column added/removed events and hooks HeightChanged to the array's row
 * collection. Dispose removes those same handlers and disposes every cell. Top and Height place
 * the row in content coordinates; screen positions subtract VariableArray.VerticalScrollValue or
 * go through the array's scroll-offset helpers. GetObjectData writes format version 4, and the
 * deserializing constructor also reads the older layouts.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;

[Serializable]
[ConfigurationDescriptor(typeof(RowConfigurationDescriptor))]
public class Row : MvaElement, IList<GridCell>, IRow, IClipRegionProvider, IMenuProvider, IComparable, INotifyPropertyChanged, IZOrderInternal
{
	#region Events

	public event EventHandler HeightChanged;

	public event PropertyChangedEventHandler PropertyChanged;

	public event EventHandler TopChanged;

	#endregion

	#region Const Fields

	/// <summary>
	/// Written as "RowVersion". The deserializing constructor branches on it: 2 or less reads cells
	/// as a CellBase list, 3 reads a GridCell list, and anything higher reads a CellCollection;
	/// only version 1 reads the old "UseGlobalColor" flag.
	/// </summary>
	private const int ROWVERSION = 4;

	#endregion

	#region Fields

	private int height;

	private bool isPreSelected;

	private int top;

	private bool useCustomColors;

	#endregion

	#region Constructors and Destructors

	/// <summary>
	/// Starts with an empty cell collection, and cells for existing columns are added only through
	/// CreateNewCellsForRow. InitRow needs the owner's Columns and Rows to exist already.
	/// </summary>
	public Row(MultiVarArray owner, RowCollection owningRowColl)
	: base(owner)
	{
		Cells = new(this);
		IsSelected = false;
		isPreSelected = false;
		RowCollection = owningRowColl;
		top = 0;
		height = 0;
		Header = new(owner, this);
		useCustomColors = false;
		CustomBackgroundColor = Color.Yellow;
		CustomForegroundColor = Color.Black;

		InitRow();
	}

	/// <summary>
	/// Event subscriptions are not made here; OnDeserialization makes them later through InitRow.
	/// </summary>
	protected Row(SerializationInfo info, StreamingContext context)
	   : base(info, context)
	{
		int rowVersion = info.GetInt32("RowVersion");
		if (rowVersion <= 2)
		{
			// Entries of the old base-type list that are not GridCell are dropped.
			List<CellBase> list = info.GetValue<List<CellBase>>("Cells");
			Cells = new(this);
			foreach (GridCell cell in list.OfType<GridCell>())
			{
				Cells.Add(cell);
			}
		}
		else if (rowVersion == 3)
		{
			List<GridCell> list = info.GetValue<List<GridCell>>("Cells");
			Cells = new(this);
			foreach (GridCell cell in list)
			{
				Cells.Add(cell);
			}
		}
		else
		{
			Cells = info.GetValue<CellCollection>("Cells");
		}

		IsSelected = info.GetBoolean("IsSelected");
		isPreSelected = info.GetBoolean("IsPreSelected");
		RowCollection = info.GetValue<RowCollection>("RowCollection");
		top = info.GetInt32("Top");
		height = info.GetInt32("Height");
		Header = info.GetValue<RowHeaderCell>("Header");
		// Version 1 stored the inverse flag, so UseGlobalColor true becomes UseCustomColors false.
		if (rowVersion == 1)
		{
			bool useGlobalColor = info.GetBoolean("UseGlobalColor");
			useCustomColors = !useGlobalColor;
		}
		else
		{
			useCustomColors = info.GetBoolean("UseCustomColors");
		}

		CustomBackgroundColor = info.GetValue<Color>("IndividualRowColor");
		CustomForegroundColor = info.GetValue<Color>("IndividualForegroundColor");
	}

	#endregion

	#region Properties

	[SortOrder(-2)]
	[UseCustomSettings("UseCustomColors")]
	[VariableArrayDisplayName(nameof(Resources.VARIABLEARRAY_DISPLAYNAME_ROW_INDIVIDUALROWCOLOR))]
	[VariableArrayDescription(nameof(Resources.VARIABLEARRAY_DESCRIPTION_ROW_INDIVIDUALROWCOLOR))]
	[HelpID(503332912)]
	[TableCellDefaultWidth(35)]
	public Color BackgroundColor
	{
		// Priority: custom color, used only while the array is enabled; then alternating colors by
		// index parity (index 0, 2, … first, 1, 3, … second); then the pre-selection color for
		// rows that are not selected; otherwise SystemColors.Control.
		get
		{
			if (UseCustomColors && VariableArray.Enabled)
			{
				return CustomBackgroundColor;
			}

			if (Instrument.AlternatingRowColors.Enabled)
			{
				if (Index % 2 != 0)
				{
					return Instrument.AlternatingRowColors.SecondBackgroundColor;
				}

				return Instrument.AlternatingRowColors.FirstBackgroundColor;
			}

			if (IsPreSelected && !IsSelected)
			{
				return VariableArray.ColorProvider.PreSelectionUnselected;
			}

			return SystemColors.Control;
		}
		set
		{
			// Only stores the custom color, so the getter shows it only while UseCustomColors is
			// on and the array is enabled.
			CustomBackgroundColor = value;
			Invalidate();
			VariableArray.SetModified();
			OnPropertyChanged(nameof(BackgroundColor));
		}
	}

	[Browsable(false)]
	public int Bottom
	{
		// Exclusive edge: Top 20 with Height 15 gives 35.
		get { return top + height; }
	}

	[Browsable(false)]
	public Rectangle Bounds
	{
		// Width and height are one pixel short of the content span and row height; Draw builds the
		// same rectangle.
		get { return new Rectangle(VariableArray.ContentBoundsLeft, Top, VariableArray.ContentBoundsRight - VariableArray.ContentBoundsLeft - 1, Height - 1); }
	}

	[Browsable(false)]
	public int Count
	{
		get { return Cells.Count; }
	}

	[SortOrder(-3)]
	[UseCustomSettings("UseCustomColors")]
	[VariableArrayDisplayName(nameof(Resources.VARIABLEARRAY_DISPLAYNAME_ROW_INDIVIDUALFORECOLOR))]
	[VariableArrayDescription(nameof(Resources.VARIABLEARRAY_DESCRIPTION_ROW_INDIVIDUALFORECOLOR))]
	[HelpID(503332913)]
	[TableCellDefaultWidth(35)]
	public Color ForegroundColor
	{
		get
		{
			if (UseCustomColors && VariableArray.Enabled)
			{
				return CustomForegroundColor;
			}

			// The selected-text color applies only when the array is the main selected item;
			// otherwise a selected row falls through to the alternating or unselected colors.
			if (IsPreSelected || IsSelected)
			{
				if (VariableArray.IsSelectedAsMainItem)
				{
					return VariableArray.ColorProvider.TextSelected;
				}
			}

			if (Instrument.AlternatingRowColors.Enabled)
			{
				if (Index % 2 != 0)
				{
					return Instrument.AlternatingRowColors.SecondForegroundColor;
				}

				return Instrument.AlternatingRowColors.FirstForegroundColor;
			}

			return VariableArray.ColorProvider.TextUnselected;
		}
		set
		{
			CustomForegroundColor = value;
			Invalidate();
			VariableArray.SetModified();
			OnPropertyChanged(nameof(ForegroundColor));
		}
	}

	[Browsable(false)]
	public RowHeaderCell Header
	{
		get;
	}

	[Browsable(false)]
	public int Height
	{
		get { return height; }
		set
		{
			// Negative values clamp to 0, and the event fires on every set, even when the value is
			// unchanged.
			height = Math.Max(0, value);
			HeightChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	[Browsable(false)]
	public bool IsFocused
	{
		get { return Cells.Any(cell => cell.IsFocused); }
	}

	[Browsable(false)]
	public bool IsPreSelected
	{
		get { return isPreSelected; }
		set { SetPreSelectionState(value); }
	}

	[Browsable(false)]
	public bool IsReadOnly
	{
		get { return false; }
	}

	[Browsable(false)]
	public bool IsSelected
	{
		get;
		private set;
	}

	[Browsable(false)]
	public int Top
	{
		get { return top; }
		set
		{
			// Clamps to 0 and raises TopChanged on every set, like Height.
			top = Math.Max(0, value);
			TopChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	[Browsable(false)]
	public bool UseCustomColors
	{
		get { return useCustomColors; }
		set
		{
			// Returning early skips the redundant repaint and the modified flag.
			if (useCustomColors == value)
			{
				return;
			}

			useCustomColors = value;
			Invalidate();
			VariableArray.SetModified();

			OnPropertyChanged(nameof(UseCustomColors));

			// Both color getters depend on this flag, so their notifications fire as well.
			OnPropertyChanged(nameof(ForegroundColor));
			OnPropertyChanged(nameof(BackgroundColor));
		}
	}

	[Browsable(false)]
	public virtual VisualizationState VisualizationState
	{
		get { return VisualizationState.None; }
	}

	[Browsable(false)]
	internal Color CustomBackgroundColor
	{
		get;
		set;
	}

	[Browsable(false)]
	internal Color CustomForegroundColor
	{
		get;
		set;
	}

	internal int Index
	{
		// Linear search through the collection; it is -1 when the row is not in the collection.
		get { return RowCollection.IndexOf(this); }
	}

	internal RowCollection RowCollection
	{
		get;
	}

	protected internal CellCollection Cells
	{
		get;
	}

	protected internal bool IsValid
	{
		get { return VariableArray.IsValid && RowCollection.Contains(this); }
	}

	public GridCell this[int index]
	{
		get { return Cells[index]; }
		set { Cells[index] = value; }
	}

	#endregion

	#region Interface Methods

	public void Add(GridCell item)
	{
		Cells.Add(item);
	}

	public void Clear()
	{
		Cells.Clear();
	}

	[Browsable(false)]
	public int CompareTo(object obj)
	{
		// Compares by the collection's current sort column. The result stays 0 when that index is
		// out of range for this row or the cell is not IComparable. obj must be a Row, and its
		// cell at the same index is passed to the comparison.
		int compRes = 0;

		int columnIdx = RowCollection.ColumnIndexForSorting;

		if (columnIdx >= 0 && columnIdx < Cells.Count)
		{
			if (Cells[columnIdx] is IComparable firstValue)
			{
				compRes = firstValue.CompareTo(((Row)obj)[columnIdx]);
			}
		}

		return compRes;
	}

	public bool Contains(GridCell item)
	{
		return Cells.Contains(item);
	}

	public void CopyTo(GridCell[] array, int arrayIndex)
	{
		Cells.CopyTo(array, arrayIndex);
	}

	public void Delete()
	{
		RowCollection.Remove(this);
	}

	public void Deselect()
	{
		Deselect(false);
	}

	public void Deselect(bool preventEvent)
	{
		SetSelectionState(false);

		if (!preventEvent)
		{
			OnSelectionStateChanged();
		}
	}

	public override void Draw(PaintEventArgs e)
	{
		// The rectangle is first inflated by one pixel so the visibility test uses the cell size,
		// then shrunk back for painting. Example: Top 40 and Height 20 give a 19-pixel-high
		// rectangle, which becomes 21 for the clip test.
		VariableArray.GetIndicesOfFirstAndLastVisibleColumn(out int firstCol, out int lastCol);
		var rect = new Rectangle(VariableArray.ContentBoundsLeft,
		Top,
		VariableArray.ContentBoundsRight - VariableArray.ContentBoundsLeft - 1,
		Height - 1);
		VariableArray.RemoveScrollOffset(ref rect);
		rect.Inflate(1, 1); // needs to have same size as cells

		if (!e.ClipRectangle.IntersectsWith(rect) || rect.Width <= 0 || rect.Height <= 0)
		{
			return;
		}

		rect.Inflate(-1, -1);
		// draw Background 
		using (SolidBrush brush = new(BackgroundColor))
		{
			e.Graphics.FillRectangle(brush, rect);
		}

		// draw seperator line at bottom:
		using (Pen pen = new(Instrument.SeperatorColor))
		{
			e.Graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
		}

		// draw Cells
		for (int xPos = firstCol; xPos <= lastCol; ++xPos)
		{
			// A row with fewer cells than visible columns simply skips the missing ones.
			if (Cells.Count <= xPos)
			{
				continue;
			}

			Cells[xPos].Draw(e);
		}
	}

	public void ExcludeClipRegion(Graphics g)
	{
		// A one-pixel-high strip along the row's last pixel line, from the row header's right edge
		// to the content's right edge, is removed from clipping; then each visible cell excludes
		// its own region.
		Rectangle clipRegion = new(
			VariableArray.Header.RowHeader.Right,
			VariableArray.RemoveVerticalScrollOffset(Bottom - 1),
			VariableArray.RemoveVerticalScrollOffset(VariableArray.ContentBoundsRight) - VariableArray.Header.RowHeader.Right,
			1);

		g.ExcludeClip(clipRegion);

		VariableArray.GetIndicesOfFirstAndLastVisibleColumn(out int firstCol, out int lastCol);
		for (int i = firstCol; i <= lastCol; ++i)
		{
			Cells[i].ExcludeClipRegion(g);
		}
	}

	public virtual ContextMenuStrip GetContextMenu(Point point)
	{
		return GetContextMenu();
	}

	public virtual ContextMenuStrip GetContextMenu()
	{
		return new MultipleSelectionRowContextMenu(VariableArray);
	}

	public virtual ContextMenuStrip GetContextMenuAndPosition(out Point point)
	{
		// No position is computed; callers get (0, 0).
		point = default(Point);
		return GetContextMenu();
	}

	public virtual ContextMenuStrip GetContextMenuBottom()
	{
		return null;
	}

	public virtual ContextMenuStrip GetContextMenuTop()
	{
		return null;
	}

	public IEnumerator<GridCell> GetEnumerator()
	{
		return Cells.GetEnumerator();
	}

	/// <summary>
	/// The keys must match the ones the deserializing constructor reads. The current version and
	/// the UseCustomColors key are always written.
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("RowVersion", ROWVERSION);
		info.AddValue("Cells", Cells);
		info.AddValue("IsSelected", IsSelected);
		info.AddValue("IsPreSelected", isPreSelected);
		info.AddValue("RowCollection", RowCollection);
		info.AddValue("Top", top);
		info.AddValue("Height", height);
		info.AddValue("Header", Header);
		info.AddValue("UseCustomColors", useCustomColors);
		info.AddValue("IndividualRowColor", CustomBackgroundColor);
		info.AddValue("IndividualForegroundColor", CustomForegroundColor);
	}

	public int IndexOf(GridCell item)
	{
		return Cells.IndexOf(item);
	}

	public void Insert(int index, GridCell item)
	{
		Cells.Insert(index, item);
	}

	public void KillFocusAllCells()
	{
		foreach (GridCell cell in Cells)
		{
			cell.KillFocus();
		}
	}

	public void MoveDown()
	{
		RowCollection.MoveDown(RowCollection.IndexOf(this));
	}

	public void MoveToBottom()
	{
		RowCollection.MoveTo(RowCollection.IndexOf(this), RowCollection.Count - 1);
	}

	public void MoveToTop()
	{
		RowCollection.MoveTo(RowCollection.IndexOf(this), 0);
	}

	public void MoveUp()
	{
		RowCollection.MoveUp(RowCollection.IndexOf(this));
	}

	public void NotifyRowCollectionTopChanged()
	{
		VariableArray.Rows.OnRowTopChanged(this);
	}

	public override void OnDeserialization(object sender)
	{
		base.OnDeserialization(sender);
		// Restores the column and height subscriptions for the deserialized row.
		InitRow();
	}

	public virtual void OnSelectionStateChanged()
	{ }

	/// <summary>
	/// Sets the height to the tallest preferred cell height and repositions all rows. Example:
	/// preferred heights 18, 24 and 20 give 24. Nothing happens for an empty row or when the height
	/// is unchanged.
	/// </summary>
	public void OptimizeRowHeight()
	{
		if (Cells.Count == 0)
		{
			return;
		}

		int val = Cells.Max(cell => cell.PreferredHeight);
		if (Height == val)
		{
			return;
		}

		Height = val;
		RowCollection.RepositionRows(true);
	}

	public void OptimizeRowHeightTop()
	{
		// GetRowAbove can return null, in which case nothing is done.
		RowCollection.GetRowAbove(this)?.OptimizeRowHeight();
	}

	public bool Remove(GridCell item)
	{
		// The item is disposed even when it was not in this row.
		bool result = Cells.Remove(item);
		item?.Dispose();
		return result;
	}

	public void RemoveAt(int index)
	{
		GridCell cell = Cells[index];
		_ = Cells.Remove(cell);
		cell.Dispose();
	}

	public void Select()
	{
		// The lock flag stays raised while the other rows are deselected and this row is selected.
		// It is lowered before this row's index is recorded as MulSelStartID and
		// OnSelectionStateChanged runs.
		VariableArray.SelectionChangedUpdateLocked = true;

		VariableArray.OnNewSingleSelection();
		RowCollection.DeselectAllOtherRows(this);
		SetSelectionState(true);

		VariableArray.SelectionChangedUpdateLocked = false;

		VariableArray.MulSelStartID = RowCollection.IndexOf(this);
		OnSelectionStateChanged();
	}

	public void SelectMulti()
	{
		SelectMulti(false);
	}

	public void SelectMulti(bool preventEvent)
	{
		// Other rows stay selected. preventEvent only suppresses SelectedRowChangedInternal;
		// OnSelectionStateChanged runs either way.
		SetSelectionState(true, preventEvent);
		OnSelectionStateChanged();
	}

	public void SetSelectionFlagOnly()
	{
		// Sets the flag and repaints without notifying the instrument or the array; a row that is
		// already selected is left alone.
		if (IsSelected)
		{
			return;
		}

		IsSelected = true;
		// Top minus the vertical scroll value converts the row to screen coordinates; the width
		// passed is ContentBoundsRight itself.
		VariableArray.Invalidate(new Rectangle(VariableArray.ContentBoundsLeft,
			Top - VariableArray.VerticalScrollValue,
			VariableArray.ContentBoundsRight,
			Height));
	}

	#endregion

	#region Explicit Interface Methods

	IEnumerator IEnumerable.GetEnumerator()
	{
		return Cells.GetEnumerator();
	}

	#endregion

	#region Methods

	internal void ColumnAdded(object sender, ColumnCollectionStateChangedEventArgs e)
	{
		// A null argument is ignored.
		if (e == null)
		{
			return;
		}

		// The new cell goes in at the column's index so cell order keeps matching column order,
		// and subclasses can prepare it first through PerformActionForNewCell.
		GridCell newCell = e.Column.CreateCell(this);

		PerformActionForNewCell(newCell);

		Cells.Insert(e.Index, newCell);
	}

	internal void ColumnRemoved(object sender, ColumnCollectionStateChangedEventArgs e)
	{
		if (e == null)
		{
			return;
		}

		// If the removed cell had focus, the array's focus is cleared, and afterwards the cell at
		// the same index, or the last one, takes focus. Example: 5 cells with focused index 4
		// removed leave 4 cells, so min(3, 4) = 3 gets focus.
		bool wasFocused = false;

		if (e.Index >= 0 && e.Index < Cells.Count)
		{
			if (Cells[e.Index].IsFocused)
			{
				wasFocused = true;
				VariableArray.FocusedElement = null;
			}
		}

		Cells.RemoveAt(e.Index);

		if (!wasFocused)
		{
			return;
		}

		int ind = Math.Min(Cells.Count - 1, e.Index);
		if (ind >= 0)
		{
			Cells[ind].IsFocused = true;
		}
	}

	internal void ExchangeCellsInList(int id1, int id2)
	{
		// Out-of-range indices are ignored without an error.
		if (id1 < 0 || id2 < 0 || id1 >= Cells.Count || id2 >= Cells.Count)
		{
			return;
		}

		GridCell temp = this[id1];
		Cells[id1] = Cells[id2];
		Cells[id2] = temp;
	}

	internal void Invalidate()
	{
		// Only cells in the visible column range that exist in this row are repainted.
		VariableArray.GetIndicesOfFirstAndLastVisibleColumn(out int firstCol, out int lastCol);
		for (int i = firstCol; i <= lastCol; ++i)
		{
			if (Cells.Count > i)
			{
				Cells[i].Invalidate();
			}
		}
	}

	internal void ReplaceCell(ValueColumnElement oldCell, ValueColumnElement newCell)
	{
		// Focus is read before replacing, since oldCell is disposed afterwards. If oldCell is not
		// in this row nothing is replaced, but the height update, focus transfer and SetModified
		// still run.
		int index = Cells.IndexOf(oldCell);
		bool isFocused = GetIsCellFocused(oldCell);
		if (index >= 0)
		{
			Cells[index] = newCell;
			newCell.Invalidate();
			oldCell.Dispose();
		}

		OptimizeRowHeight();

		if (isFocused)
		{
			// The cell's own flag is what the focus searches read; setting it also makes the new
			// cell the array's focused element.
			newCell.IsFocused = true;
			VariableArray.OnFocusedCellTypeChanged();
		}

		VariableArray.SetModified();
	}

	protected void CreateNewCellsForRow()
	{
		// The Select is lazy: each cell is created while the loop enumerates it, one per column in
		// column order.
		IEnumerable<GridCell> createdCells = VariableArray.Columns.Select(column => column.CreateCell(this));
		foreach (GridCell cell in createdCells)
		{
			PerformActionForNewCell(cell);

			Cells.Add(cell);
		}
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		// Removes the handlers that InitRow added and disposes every cell.
		VariableArray.Columns.ColumnAdded -= ColumnAdded;
		VariableArray.Columns.ColumnRemoved -= ColumnRemoved;
		HeightChanged -= VariableArray.Rows.RowHeightChanged;

		foreach (GridCell cell in Cells)
		{
			cell.Dispose();
		}
	}

	protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new(propertyName));
	}

	protected virtual void PerformActionForNewCell(GridCell newCell)
	{ }

	private bool GetIsCellFocused(ValueColumnElement oldCell)
	{
		// Compares by reference, and is false when there is no array.
		return VariableArray != null && ReferenceEquals(VariableArray.FocusedElement, oldCell);
	}

	private void InitRow()
	{
		VariableArray.Columns.ColumnAdded += ColumnAdded;
		VariableArray.Columns.ColumnRemoved += ColumnRemoved;
		HeightChanged += VariableArray.Rows.RowHeightChanged;
	}

	private void SetPreSelectionState(bool value)
	{
		// The guard avoids repainting when the state has not changed.
		if (value == isPreSelected)
		{
			return;
		}

		isPreSelected = value;
		// Repaints the row's screen area so the pre-selection color shows.
		VariableArray.Invalidate(new Rectangle(VariableArray.ContentBoundsLeft,
			Top - VariableArray.VerticalScrollValue,
			VariableArray.ContentBoundsRight,
			Height));
	}

	private void SetSelectionState(bool value, bool preventEvent = false)
	{
		if (value == IsSelected)
		{
			return;
		}

		IsSelected = value;
		// The cast gives null unless the runtime type implements IViRow.
		VariableArray.Instrument?.OnRowSelectionStateChanged(this as IViRow, value);
		
		VariableArray.Invalidate(new Rectangle(VariableArray.ContentBoundsLeft,
			Top - VariableArray.VerticalScrollValue,
			VariableArray.ContentBoundsRight,
			Height));

		// preventEvent only suppresses the array's selection-changed notification; the instrument
		// call and the repaint still happen.
		if (!preventEvent)
		{
			VariableArray.SelectedRowChangedInternal();
		}
	}

	#endregion
}
