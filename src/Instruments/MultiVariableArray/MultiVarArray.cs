using torneTec.Common.UndoService;
using torneTec.Visualization;
using torneTec.Visualization.Common;
using torneTec.Visualization.DragAndDrop;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.VariableVisualization;
using torneTec.Visualization.Layouter;
using torneTec.Visualization.PropertyGrid;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  [Serializable]
  public class MultiVarArray : 
    Control,
    ISerializable,
    IMenuProvider,
    IDeserializationCallback,
    IValueChangeProviderInternal
  {
    #region Members

    /// <summary>Editing control.</summary>
    private IEditingControl activeEditingControl;

    /// <summary>Mouse input receiver for object.</summary>
    private torneTec.Visualization.Common.IInstrumentMouseInputReceiver currentMouseReceiver;

    /// <summary>Needed for ToggleCurColSort</summary>
    private bool currentSortOrderAscending;

    /// <summary>To prevent objects from being disposed several times.</summary>
    private bool disposed;

    /// <summary>
    /// Fallback receiver that FindMouseInputReceiver returns for a point inside the client
    /// rectangle that hits no header or cell; it is created in InitMultiVarArray.
    /// </summary>
    private DummyMouseInputReceiver dummyMouseInputReceiver;

    /// <summary>
    /// Backing field for FocusedElement. InitMultiVarArray resets it directly, so no KillFocus is
    /// sent for that reset.
    /// </summary>
    private IKeyboardInputReceiver focusedElement;

    /// <summary>
    /// Guards Dispose, so the disposed check and the whole teardown run under one lock.
    /// </summary>
    private readonly object lockObject = new object();

    /// <summary>
    /// Backing field for IsSelectedAsMainItem.
    /// </summary>
    private bool isMainItem;

    /// <summary>Index of the column that was sorted last.</summary>
    private int lastSortedColumnIndex = -1;

    /// <summary>
    /// Defaults to true and is read back only from streams of version 2 or higher, so an older
    /// stream leaves it true.
    /// </summary>
    private bool quickSortingEnabled = true;

    /// <summary>Area between the two scroll bars.</summary>
    private System.Drawing.Rectangle scrollBarLeak;

    /// <summary>
    /// While true, SelectedRowChangedInternal raises nothing; the SelectionChangedUpdateLocked
    /// setter sends the deferred notification when the flag is cleared.
    /// </summary>
    private bool selectionChangedUpdateLocked;
    #endregion Members

    #region Constructor/Distructor
    /// <summary>
    /// Initializes a new instance of the MultiVarArray class.
    /// </summary>
    /// <param name="initColProv">color provider</param>
    public MultiVarArray(torneTec.Visualization.Common.IControlColorProvider initColProv, IGlobalFontAccess globalFonts, IModifiedReciever modifiedReceiver, IRequiredExtentReceiver extentReceiver)
    {
      // Columns and Header are built here, but Rows stays null until InitMultiVarArray calls
      // CreateRowCollection.
      this.Columns = new ColumnCollection(this);
      this.Header = new HeaderArea(this);
      this.ColorProvider = new ColorProvider(initColProv);
      this.FontProvider = new FontProvider(globalFonts);
      this.ModifiedReceiver = modifiedReceiver;
      this.ExtentReceiver = extentReceiver;
      this.HorizontalScrollBar = new torneTec.Visualization.HorizontalScrollBar();
      this.HorizontalScrollBar.Minimum = 0;
      this.VerticalScrollBar = new torneTec.Visualization.VerticalScrollBar();
      this.VerticalScrollBar.Minimum = 0;
      // The control starts disabled. QueryHitPointEx reports a disabled control as Label
      // everywhere except on the scroll bars, and OnPaint uses the disabled background colour for
      // it.
      base.Enabled = false;
    }

    /// <summary>
    /// Deserialization constructor.
    /// </summary>
    /// <param name="info">The serialization info.</param>
    /// <param name="context">The streaming context.</param>
    protected MultiVarArray(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    {
      // Scroll bars are not part of the stream, so new ones are created before the stored entries
      // are read.
      this.HorizontalScrollBar = new torneTec.Visualization.HorizontalScrollBar();
      this.VerticalScrollBar = new torneTec.Visualization.VerticalScrollBar();
      // Later entries depend on this number: QuickSortingEnabled is read only for version 2 or
      // above, ModifiedReceiver for 3 or above, and ExtentReceiver for 4 or above. GetObjectData
      // writes version 5 with all of them.
      int version = info.GetInt32("MultiVarArrayVersion");
      this.Columns = info.GetValue<ColumnCollection>("ColumnCollection");
      this.Rows = info.GetValue<RowCollection>("RowCollection");
      this.Header = info.GetValue<HeaderArea>("HeaderArea");
      this.ColorProvider = info.GetValue<ColorProvider>("ColorProvider");
      this.FontProvider = info.GetValue<FontProvider>("FontProvider");
      if (version >= 2)
      {
        this.quickSortingEnabled = info.GetBoolean("QuickSortingEnabled");
      }

      if (version >= 3)
      {
        this.ModifiedReceiver = info.GetValue<IModifiedReciever>("ModifiedReceiver");
      }

      // A stream below version 4 leaves ExtentReceiver null, so OptimizeInstrumentHeight and
      // OptimizeInstrumentWidth then do nothing.
      if (version >= 4)
      {
        this.ExtentReceiver = info.GetValue<IRequiredExtentReceiver>("ExtentReceiver");
      }
    }
    #endregion Constructor/Distructor

    #region Events
    /// <summary>
    /// The event is called, when new child controls have been created or then controls are hidden.
    /// It is expected that Parent collects all required window handles.
    /// </summary>
    public event System.EventHandler ChildWindowsChanged;

    /// <summary>
    /// Occurs when the content has changed. Mouse resizes shouldn't trigger this event.
    /// </summary>
    public event System.EventHandler ContentChanged;

    /// <summary>
    /// A value change of a widget has ended.
    /// </summary>
    public event System.EventHandler EndValueChangeInternal;

    /// <summary>
    /// The focused cell type event occurs if the focused cell type has changed.
    /// </summary>
    public event System.EventHandler FocusedCellTypeChanged;

    /// <summary>
    /// Occurs when the focused element changed.
    /// </summary>
    public event System.EventHandler FocusedElementChanged;

    /// <summary>
    /// Raised through FireMultiDeleteEnded at the end of DeleteRow, after focus has been placed on
    /// a remaining row.
    /// </summary>
    public event System.EventHandler MultiDeleteEnded;

    /// <summary>
    /// Raised through FireMultiDeleteStarts by DeleteRow before any row is removed. It is not
    /// raised when no row is focused and no single row is selected.
    /// </summary>
    public event System.EventHandler MultiDeleteStarts;

    /// <summary>
    /// The range of a widget has been exceeded.
    /// </summary>
    public event System.EventHandler RangeExceededInternal;

    /// <summary>
    /// Occurs when the selection has marked changed, which means the the selection of the cells by toggling with CTRL key.
    /// </summary>
    public event System.EventHandler RowSelectionChanged;

    /// <summary>
    /// A value change of a widget has started.
    /// </summary>
    public event System.EventHandler StartValueChangeInternal;

    /// <summary>
    /// The value of a widget has been changed. This event is not fired when the value of the widget is changed
    /// by program code. It is only fired when the value of the widget is changed by the user interface.
    /// </summary>
    public event System.EventHandler ValueChangeInternal;
    #endregion Events

    #region Properties
    /// <summary>
    /// Built from ColorProvider in InitMultiVarArray. It is re-initialised when the colour provider
    /// changes or when system colours change.
    /// </summary>
    public BrushProvider BrushProvider { get; private set; }

    /// <summary>
    /// Set by SetInternalCapture and cleared by ReleaseInternalCapture. While it is non-null,
    /// FindMouseInputReceiver returns it for every point, so a drag keeps going to the element
    /// where it started.
    /// </summary>
    public torneTec.Visualization.Common.IInstrumentMouseInputReceiver CapturedMouseReceiver { get; private set; }

    public ColorProvider ColorProvider { get; }

    public ColumnCollection Columns { get; }

    /// <summary>
    /// Bottom of the last row in content coordinates, or the column header bottom when there are no
    /// rows, which makes the content height 0 for an empty grid; the height is used for scroll
    /// ranges and instrument sizing.
    /// </summary>
    public int ContentBoundsBottom
    {
      get
      {
        int result = this.Header.ColumnHeader.Bottom;
        if (this.Rows.Count > 0)
        {
          result = this.Rows[this.Rows.Count - 1].Bottom;
        }

        return result;
      }
    }

    /// <summary>
    /// Content starts at the right edge of the row header.
    /// </summary>
    public int ContentBoundsLeft => this.Header.RowHeader.Right;

    /// <summary>
    /// Right edge of the last column, or the row header right edge when there are no columns, which
    /// makes the content width 0 in that case.
    /// </summary>
    public int ContentBoundsRight
    {
      get
      {
        int result = this.Header.RowHeader.Right;
        if (this.Columns.Count > 0)
        {
          result = this.Columns[this.Columns.Count - 1].Right;
        }

        return result;
      }
    }

    /// <summary>
    /// Content starts below the column header.
    /// </summary>
    public int ContentBoundsTop => this.Header.ColumnHeader.Bottom;

    /// <summary>
    /// Built from FontProvider in InitMultiVarArray.
    /// </summary>
    public ControlDimensionProvider ControlDimensionProvider { get; private set; }

    /// <summary>
    /// The element currently under the mouse. The setter sends OnMouseLeave to the old receiver
    /// only when it differs from the new one, but sends OnMouseEnter to every non-null value, even
    /// when the same receiver is set again.
    /// </summary>
    public torneTec.Visualization.Common.IInstrumentMouseInputReceiver CurrentMouseReceiver
    {
      get
      {
        return this.currentMouseReceiver;
      }

      set
      {
        if (this.currentMouseReceiver != null && this.currentMouseReceiver != value)
        {
          this.currentMouseReceiver.OnMouseLeave(System.EventArgs.Empty);
        }

        this.currentMouseReceiver = value;
        this.currentMouseReceiver?.OnMouseEnter(System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Reads and writes the cursor of the instrument container window, not of this control, so
    /// Instrument must be set before Cursor is used. The setter ignores changes while the HSplit
    /// cursor is shown and the selected alphanumeric cell's text-box renderer reports that a drag
    /// is in progress, so the split cursor stays for that drag.
    /// </summary>
    public override Cursor Cursor
    {
      get
      {
        return this.Instrument.InstrumentContainer.ContainerWindow.GetCursor();
      }

      set
      {
        if (this.Instrument.InstrumentContainer.ContainerWindow.GetCursor() == Cursors.HSplit)
        {
          var cell = this.SelectedCell as torneTec.Visualization.Instruments.MultiVariableArray.AlphanumericValueCell;
          if ((cell?.VariableVisualization?.CurrentControlRenderer as AlphaNumericTextBoxVisualization)?.IsCurrentlyDragging == true)
          {
            return;
          }
        }

        this.Instrument.InstrumentContainer.ContainerWindow.SetCursor(value);
      }
    }

    /// <summary>
    /// Setting a different element first calls KillFocus on the old one, then stores the new one
    /// and raises FocusedElementChanged. Setting the same element does nothing.
    /// </summary>
    public IKeyboardInputReceiver FocusedElement
    {
      get
      {
        return this.focusedElement;
      }

      set
      {
        if (this.focusedElement != value)
        {
          this.focusedElement?.KillFocus();
          this.focusedElement = value;
          this.FocusedElementChanged?.Invoke(this, System.EventArgs.Empty);
        }
      }
    }

    public FontProvider FontProvider { get; }

    public HeaderArea Header { get; }

    public HScrollBar HorizontalScrollBar { get; }

    public int HorizontalScrollValue { get; private set; }

    /// <summary>
    /// Control height minus the horizontal bar height while that bar is visible; for example, 200
    /// pixels with a visible 17-pixel bar gives 183.
    /// </summary>
    public int InnerHeight
    {
      get
      {
        var h = base.Height;
        if (this.HorizontalScrollBar.Visible)
        {
          h -= this.HorizontalScrollBar.Height;
        }

        return h;
      }
    }

    /// <summary>
    /// Control width minus the vertical bar width while that bar is visible; for example, 400
    /// pixels with a visible 17-pixel bar gives 383.
    /// </summary>
    public int InnerWidth
    {
      get
      {
        int result = base.Width;
        if (this.VerticalScrollBar.Visible)
        {
          result -= this.VerticalScrollBar.Width;
        }

        return result;
      }
    }

    /// <summary>
    /// Owning instrument. The ActiveEditingControl setter and Cursor use it without a null check,
    /// so it must be set before either is used.
    /// </summary>
    public VariableArrayInstrument Instrument { get; set; }

    public bool IsCurrentlyEditing => this.activeEditingControl != null;

    /// <summary>
    /// Clearing this flag also sets ActiveEditingControl to null, which deletes any open editor.
    /// Every assignment repaints the control.
    /// </summary>
    public bool IsSelectedAsMainItem
    {
      get
      {
        return this.isMainItem;
      }

      set
      {
        this.isMainItem = value;
        if (!value)
        {
          this.ActiveEditingControl = null;
        }

        base.Invalidate();
      }
    }

    public PenProvider PenProvider { get; private set; }

    /// <summary>
    /// Only an actual change of the value marks the document as modified through ModifiedReceiver.
    /// </summary>
    public bool QuickSortingEnabled
    {
      get
      {
        return this.quickSortingEnabled;
      }

      set
      {
        if (this.quickSortingEnabled != value)
        {
          this.quickSortingEnabled = value;
          this.SetModified();
        }
      }
    }

    /// <summary>
    /// True when the content height plus room for a horizontal bar exceeds the height below the
    /// column header; for example, 300 of content plus a 17-pixel bar is 317, which exceeds 320 -
    /// 20 = 300, so the result is true.
    /// </summary>
    public bool RequireVerticalScrollBar => this.ContentBoundsBottom - this.ContentBoundsTop + this.HorizontalScrollBar.Height > base.Bounds.Height - this.Header.ColumnHeader.Height;

    public RowCollection Rows { get; private set; }

    /// <summary>
    /// System thickness of a scroll bar. AdjustScrollArea uses it as the height of the horizontal
    /// bar and as the width of the vertical bar.
    /// </summary>
    public int ScrollBarWidth => SystemInformation.VerticalScrollBarWidth;

    /// <summary>
    /// Lets a caller change many row selections while RowSelectionChanged is held back; clearing
    /// the flag sends one notification for the whole batch. Every change of the flag, in either
    /// direction, repositions rows and columns and recomputes the scroll area.
    /// </summary>
    public bool SelectionChangedUpdateLocked
    {
      get
      {
        return this.selectionChangedUpdateLocked;
      }

      set
      {
        if (value != this.selectionChangedUpdateLocked)
        {
          this.selectionChangedUpdateLocked = value;

          if (this.selectionChangedUpdateLocked == false)
          {
            this.SelectedRowChangedInternal();
          }

          this.Rows.RepositionRows();
          this.Columns.RepositionColumns();
          this.AdjustScrollArea();
        }
      }
    }

    /// <summary>
    /// True while UpdateReferenceCount is above zero; OnPaint and AdjustScrollArea then return at
    /// once.
    /// </summary>
    public bool UpdateLocked => this.UpdateReferenceCount > 0;

    public VScrollBar VerticalScrollBar { get; }

    public int VerticalScrollValue { get; private set; }

    /// <summary>
    /// The setter deletes the previous editor when it is replaced. A new non-null editor notifies
    /// the instrument and subscribes ActiveEditingControlDeleted, so the field is cleared when the
    /// editor reports its own deletion. Assigning null only deletes the old editor.
    /// </summary>
    internal IEditingControl ActiveEditingControl
    {
      get
      {
        return this.activeEditingControl;
      }

      set
      {
        if (this.activeEditingControl != null && this.activeEditingControl != value)
        {
          this.activeEditingControl.DeleteControl();
        }

        this.activeEditingControl = value;

        if (this.activeEditingControl == null)
        {
          return;
        }

        this.Instrument.OnObjectChanged();
        this.activeEditingControl.ControlDeleted += this.ActiveEditingControlDeleted;
      }
    }

    /// <summary>
    /// ValidationCheckProvider must be assigned before this is read.
    /// </summary>
    internal bool IsValid => this.ValidationCheckProvider.IsValid;

    /// <summary>
    /// Anchor row for range selection, where -1 means no anchor. SelectMultiOneUp and
    /// SelectMultiOneDown set it from the focused row when it is -1.
    /// </summary>
    internal int MulSelStartID { get; set; }

    /// <summary>
    /// The cell at the focused row and column, or null when either index is -1; this covers a
    /// focused row header, a focused column header and having no focus at all.
    /// </summary>
    internal GridCell SelectedCell
    {
      get
      {
        GridCell result = null;
        int rowIndex = this.GetIndexOfFocusedRow();
        int colIndex = this.GetIndexOfFocusedCol();
        if (rowIndex > -1 && colIndex > -1)
        {
          result = this.Rows[rowIndex][colIndex];
        }

        return result;
      }
    }

    /// <summary>
    /// Indicates how many times update was locked without unlocking it.
    /// </summary>
    internal int UpdateReferenceCount { get; set; }

    internal IValidationCheckProvider ValidationCheckProvider { get; set; }

    /// <summary>
    /// Receives size requests from OptimizeInstrumentHeight and OptimizeInstrumentWidth; when it is
    /// null, both do nothing.
    /// </summary>
    protected internal IRequiredExtentReceiver ExtentReceiver { get; set; }

    /// <summary>
    /// Notified by SetModified. ConfigureObject and ConfigureObjects also use it when it implements
    /// IConfigurationProvider.
    /// </summary>
    protected internal IModifiedReciever ModifiedReceiver { get; set; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Acts only on a focused data cell, and only when that cell reports that it can be configured.
    /// </summary>
    public void ConfigureCell()
    {
      int rowIndex = this.GetIndexOfFocusedRow();
      int colIndex = this.GetIndexOfFocusedCol();
      if (rowIndex <= -1 || colIndex <= -1)
      {
        return;
      }

      if (this.Rows[rowIndex][colIndex].IsConfigurable())
      {
        this.Rows[rowIndex][colIndex].Configure();
      }
    }

    /// <summary>
    /// Opens the column dialog modally, centred on its parent; ShowDialog returns only after the
    /// dialog is closed.
    /// </summary>
    public void ConfigureColumns()
    {
      var dialog = new ConfigureColumnsDialog(this)
      {
        StartPosition = FormStartPosition.CenterParent
      };
      dialog.ShowDialog();
    }

    /// <summary>
    /// Deletes every selected row, not just the focused one, and then focuses the row that now sits
    /// at the old focused index, limited to the last row. For example, with 5 rows, focus on row 3
    /// and rows 3 and 4 selected, 3 rows remain and row 2 gets selected and focused. The focused
    /// column is kept when its index is above 0 and still valid; otherwise the row header gets the
    /// focus.
    /// </summary>
    public void DeleteRow()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();

      // For singleselect (pro only) the deleting behavior is a little bit strange to do it, because
      // every cell can get the focus, even when the row header is focused.
      if (this.Rows.SingleSelectedRow == null && rowIndx == -1)
      {
        return;
      }

      this.FireMultiDeleteStarts();

      /* using a "for" loop does not work, since Rows.count decreases with every deletion, without
       * knowing rowIndx. So we have to do it this way, little bit slower, but OK. */
      int index = 0;
      // The update lock holds back painting and scroll layout while rows are removed one at a
      // time.
      using (new UpdateLock(this))
      {
        while (index < this.Rows.Count)
        {
          if (this.Rows[index].IsSelected)
          {
            this.Rows.Remove(index);

            // Take care: Do not increment "index" here, because the next row to check
            // for selection now has the same "index" as the deleted row.
          }
          else
          {
            index++;
          }
        }
      }

      if (this.Rows.Count > 0)
      {
        // Math.Min handles a focus below the new end. Math.Max turns the -1 index, which occurs
        // when only a single selected row let the method continue, into row 0.
        int indx2Focus = Math.Min(this.Rows.Count - 1, rowIndx);
        indx2Focus = Math.Max(indx2Focus, 0);

        this.Rows[indx2Focus].Select();

        if (colIndx > 0 && colIndx < this.Columns.Count)
        {
          this.Rows[indx2Focus][colIndx].IsFocused = true;
        }
        else
        {
          this.Rows[indx2Focus].Header.IsFocused = true;
        }
      }

      this.FireMultiDeleteEnded();
    }

    /// <summary>
    /// Selects the focused row before asking its focused cell to open the drop-down.
    /// </summary>
    public void DropDownComboBox()
    {
      int rowIndex = this.GetIndexOfFocusedRow();
      int colIndex = this.GetIndexOfFocusedCol();
      if (rowIndex <= -1 || colIndex <= -1)
      {
        return;
      }

      this.Rows[rowIndex].Select();
      this.Rows[rowIndex][colIndex].DropDownComboBox();
    }

    /// <summary>
    /// The point is in screen coordinates, and any open editor is closed first. A point whose
    /// client X and Y are both 0 or less goes to GetContextMenuKeyboard, which uses the focused
    /// cell. Any other point goes to GetContextMenuMouse, which hit-tests the point.
    /// </summary>
    public ContextMenuStrip GetContextMenu(Point point)
    {
      this.ActiveEditingControl = null;

      Point clientPoint = this.PointToClient(point);
      if (clientPoint.X <= 0 && clientPoint.Y <= 0)
      {
        return this.GetContextMenuKeyboard();
      }

      return this.GetContextMenuMouse(clientPoint);
    }

    /// <summary>
    /// This overload always returns null.
    /// </summary>
    public ContextMenuStrip GetContextMenu()
    {
      return null;
    }

    /// <summary>
    /// Asks the focused data cell for a menu and its position, and otherwise uses the default menu.
    /// The position starts at the client origin and keeps that value unless the cell writes one; it
    /// is returned in screen coordinates.
    /// </summary>
    public ContextMenuStrip GetContextMenuAndPosition(out System.Drawing.Point point)
    {
      ContextMenuStrip result = null;

      this.ActiveEditingControl = null;
      System.Drawing.Point pointNew = new System.Drawing.Point();

      int currentRowIndex = this.GetIndexOfFocusedRow();
      int currentColIndex = this.GetIndexOfFocusedCol();

      if (currentRowIndex >= 0 && currentColIndex >= 0)
      {
        IMenuProvider mp = this.Rows[currentRowIndex][currentColIndex];
        if (mp != null)
        {
          result = mp.GetContextMenuAndPosition(out pointNew);
        }
      }

      if (result == null)
      {
        var cm = new DefaultContextMenuProvider(this);
        result = cm.GetContextMenu();
      }

      point = this.PointToScreen(pointNew);
      return result;
    }

    /// <summary>
    /// A focused column header takes precedence, and the first one found gives its index. Otherwise
    /// the method scans the cells of the focused row. A focused row header, or no focused row or
    /// cell, gives -1.
    /// </summary>
    public int GetIndexOfFocusedCol()
    {
      int colIndx = -1;
      for (int i = 0; i < this.Columns.Count && colIndx == -1; i++)
      {
        if (this.Columns[i].Header.IsFocused)
        {
          colIndx = i;
        }
      }

      if (colIndx == -1)
      {
        int rowIndx = this.GetIndexOfFocusedRow();
        if (rowIndx > -1)
        {
          if (this.Rows[rowIndx].Header.IsFocused)
          {
            colIndx = -1;
          }
          else
          {
            for (int j = 0; j < this.Rows[rowIndx].Count && colIndx == -1; j++)
            {
              if (this.Rows[rowIndx][j].IsFocused)
              {
                colIndx = j;
              }
            }
          }
        }
      }

      return colIndx;
    }

    /// <summary>
    /// Returns -1 as soon as any column header is focused, because the header is not a data row.
    /// Otherwise it returns the first row whose header or row itself is focused, or -1 when there
    /// is none.
    /// </summary>
    public int GetIndexOfFocusedRow()
    {
      int result = -1;
      bool focusedElementFound = false;

      for (int i = 0; i < this.Columns.Count && !focusedElementFound; i++)
      {
        if (this.Columns[i].Header.IsFocused)
        {
          focusedElementFound = true;
        }
      }

      if (focusedElementFound == false)
      {
        for (int j = 0; j < this.Rows.Count && result == -1; j++)
        {
          // Problem of Areas which are only used to get focused and
          // no data would be shown but are a Row.
          if (this.Rows[j].Header.IsFocused || this.Rows[j].IsFocused)
          {
            result = j;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Writes stream version 5 under the same keys that the deserialization constructor reads. The
    /// scroll bars, the providers built in InitMultiVarArray, and the sort state are not written.
    /// </summary>
    public virtual void GetObjectData(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
    {
      info.AddValue("MultiVarArrayVersion", 5);
      info.AddValue("RowCollection", this.Rows);
      info.AddValue("ColumnCollection", this.Columns);
      info.AddValue("HeaderArea", this.Header);
      info.AddValue("ColorProvider", this.ColorProvider);
      info.AddValue("FontProvider", this.FontProvider);
      info.AddValue("QuickSortingEnabled", this.quickSortingEnabled);
      info.AddValue("ModifiedReceiver", this.ModifiedReceiver);
      info.AddValue("ExtentReceiver", this.ExtentReceiver);
    }

    /// <summary>
    /// Finishes setup after either constructor; OnDeserialization calls it after deserialization.
    /// Rows is created only when it is still null, so a deserialized collection is kept.
    /// </summary>
    public void InitMultiVarArray()
    {
      dummyMouseInputReceiver = new DummyMouseInputReceiver(this);
      this.ColorProvider.ColorsChanged += this.OnColorProviderChanged;
      this.FontProvider.FontChanged += this.FontProviderFontChanged;

      // The update lock keeps the many property changes below from starting layout or painting
      // before setup is complete.
      using(new UpdateLock(this))
      {
        if(this.Rows == null)
        {
          this.Rows = this.CreateRowCollection();
        }
        this.scrollBarLeak = new Rectangle();
        this.BrushProvider = new BrushProvider(this.ColorProvider);
        this.PenProvider = new PenProvider(this.ColorProvider);
        this.ControlDimensionProvider = new ControlDimensionProvider(this.FontProvider);
        this.focusedElement = null;
        this.MulSelStartID = -1;
        this.BackColor = this.ColorProvider.ControlBackground;
        this.DoubleBuffered = true;
        this.Visible = true;
        this.HorizontalScrollBar.Parent = this;
        this.HorizontalScrollBar.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
        this.HorizontalScrollBar.Scroll += this.HorScrollBar_Scroll;
        this.HorizontalScrollBar.ValueChanged += this.HorScrollBar_ValueChanged;
        this.HorizontalScrollBar.VisibleChanged += this.HorScrollBar_VisibleChanged;
        // Both bars use the default row height as SmallChange, so one arrow click moves one row
        // height, horizontally as well.
        this.HorizontalScrollBar.SmallChange = this.Rows.DefaultHeight;
        this.VerticalScrollBar.Parent = this;
        this.VerticalScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        this.VerticalScrollBar.Scroll += this.VerticalScrollBar_Scroll;
        this.VerticalScrollBar.ValueChanged += this.VerticalScrollBar_ValueChanged;
        this.VerticalScrollBar.VisibleChanged += this.VerticalScrollBar_VisibleChanged;
        this.VerticalScrollBar.SmallChange = this.Rows.DefaultHeight;
      }
    }

    /// <summary>
    /// Walks from the second-to-last row up to the first and swaps each selected row with an
    /// unselected row directly below it. Going bottom-up moves a selected block as a whole: A, B*,
    /// C*, D becomes A, B*, D, C* and then A, D, B*, C*. A selected block that already ends at the
    /// last row does not move.
    /// </summary>
    public void MoveRowDown()
    {
      for (int i = this.Rows.Count - 2; i >= 0; i--)
      {
        if (this.Rows[i].IsSelected && !this.Rows[i + 1].IsSelected)
        {
          this.Rows.ExchangeRows(i, i + 1);
        }
      }

      // The anchor is set to wherever the focus is after the swaps, so a following range selection
      // starts there.
      this.MulSelStartID = this.GetIndexOfFocusedRow();
      this.ScrollToFocusedCell();
      this.Rows.FirePropertyChanged();
      this.Rows.OnOrderChanged();
    }

    /// <summary>
    /// Walks from the second row down to the last and swaps each selected row with an unselected
    /// row directly above it, so a selected block moves up as a whole. A block that already starts
    /// at row 0 does not move.
    /// </summary>
    public void MoveRowUp()
    {
      for (int i = 1; i < this.Rows.Count; i++)
      {
        if (this.Rows[i].IsSelected && !this.Rows[i - 1].IsSelected)
        {
          this.Rows.ExchangeRows(i, i - 1);
        }
      }

      this.MulSelStartID = this.GetIndexOfFocusedRow();
      this.ScrollToFocusedCell();
      this.Rows.FirePropertyChanged();
      this.Rows.OnOrderChanged();
    }

    /// <summary>
    /// Brushes and pens are derived from the colours, so they are rebuilt before the repaint.
    /// </summary>
    public void OnColorProviderChanged(object sender, System.EventArgs e)
    {
      this.BrushProvider.Init();
      this.PenProvider.Init();
      this.Invalidate();
    }

    /// <summary>
    /// IDeserializationCallback runs after the whole object graph has been deserialized, so the
    /// collections read in the constructor are complete when setup runs.
    /// </summary>
    public virtual void OnDeserialization(object sender)
    {
      this.InitMultiVarArray();
    }

    /// <summary>
    /// This method and the three after it pass a widget's value-change and range events on with the
    /// original sender and arguments, not with this control as sender.
    /// </summary>
    public void OnEndValueChangeInternal(object sender, System.EventArgs e)
    {
      this.EndValueChangeInternal?.Invoke(sender, e);
    }

    public void OnRangeExceededInternal(object sender, System.EventArgs e)
    {
      this.RangeExceededInternal?.Invoke(sender, e);
    }

    public void OnStartValueChangeInternal(object sender, System.EventArgs e)
    {
      this.StartValueChangeInternal?.Invoke(sender, e);
    }

    public void OnValueChangeInternal(object sender, System.EventArgs e)
    {
      this.ValueChangeInternal?.Invoke(sender, e);
    }

    /// <summary>
    /// Selects the focused row, then presses the button of its focused cell; nothing happens when a
    /// header or nothing is focused.
    /// </summary>
    public void PressButton()
    {
      int rowIndex = this.GetIndexOfFocusedRow();
      int colIndex = this.GetIndexOfFocusedCol();

      if (rowIndex <= -1 || colIndex <= -1)
      {
        return;
      }

      this.Rows[rowIndex].Select();
      this.Rows[rowIndex][colIndex].PressButton();
    }

    /// <summary>
    /// Classifies a client point. Outside the client rectangle it returns Void; on a visible scroll
    /// bar it returns Widget; in the corner square between two visible bars it returns Label.
    /// Elsewhere a disabled control gives Label, and an enabled one asks the receiver under the
    /// point with coordinates transformed into that receiver's system. Anything left over is Label.
    /// </summary>
    public InstrRegionType QueryHitPointEx(System.Drawing.Point point)
    {
      var result = InstrRegionType.Void;

      if (this.ClientRectangle.Contains(point))
      {
        if (this.HorizontalScrollBar.Visible
          && this.HorizontalScrollBar.Bounds.Contains(point))
        {
          result = InstrRegionType.Widget;
        }

        if (result == InstrRegionType.Void
          && this.VerticalScrollBar.Visible
          && this.VerticalScrollBar.Bounds.Contains(point))
        {
          result = InstrRegionType.Widget;
        }

        if (this.VerticalScrollBar is {Visible: true} && this.HorizontalScrollBar is {Visible: true})
        {
          // The corner square lies directly below the vertical bar, as wide as that bar and as
          // high as the horizontal bar; it is the same area that AdjustScrollArea stores as
          // scrollBarLeak.
          var r = new Rectangle(this.VerticalScrollBar.Bounds.X, this.VerticalScrollBar.Bounds.Y + this.VerticalScrollBar.Bounds.Height, this.VerticalScrollBar.Bounds.Width, this.HorizontalScrollBar.Bounds.Height);
          if (r.Contains(point))
          {
            result = InstrRegionType.Label;
          }
        }

        if (result == InstrRegionType.Void)
        {
          if (!this.Enabled)
          {
            return InstrRegionType.Label;
          }

          torneTec.Visualization.Common.IInstrumentMouseInputReceiver rec = this.FindMouseInputReceiver(point);
          if (rec != null)
          {
            var p = rec.TransformMouseCoordinates(point);
            return rec.QueryHitPointEx(p);
          }
        }

        // Void remains here only when no receiver was found. The hover receiver is then dropped,
        // which sends it OnMouseLeave, unless a captured receiver is active.
        if (result == InstrRegionType.Void && this.currentMouseReceiver != null && this.CapturedMouseReceiver == null)
        {
          this.CurrentMouseReceiver = null;
        }

        if (result == InstrRegionType.Void)
        {
          result = InstrRegionType.Label;
        }

        if (!this.Enabled)
        {
          result = InstrRegionType.Label;
        }
      }

      return result;
    }

    /// <summary>
    /// Turns a content x into a client x; for example, a column with Left 500 and a horizontal
    /// scroll of 120 is drawn at 380.
    /// </summary>
    public int RemoveHorizontalScrollOffset(int pos)
    {
      return pos - this.HorizontalScrollValue;
    }

    /// <summary>
    /// These overloads all subtract both scroll offsets. The ref overloads change the argument in
    /// place, and the others return a new value.
    /// </summary>
    public void RemoveScrollOffset(ref System.Drawing.Rectangle rect)
    {
      rect.Offset(-this.HorizontalScrollValue, -this.VerticalScrollValue);
    }

    public void RemoveScrollOffset(ref System.Drawing.RectangleF rect)
    {
      rect.Offset(-this.HorizontalScrollValue, -this.VerticalScrollValue);
    }

    public System.Drawing.Rectangle RemoveScrollOffset(System.Drawing.Rectangle rect)
    {
      return new System.Drawing.Rectangle(
        rect.X - this.HorizontalScrollValue,
        rect.Y - this.VerticalScrollValue,
        rect.Width,
        rect.Height);
    }

    public void RemoveScrollOffset(ref System.Drawing.Point point)
    {
      point.X -= this.HorizontalScrollValue;
      point.Y -= this.VerticalScrollValue;
    }

    public System.Drawing.Point RemoveScrollOffset(System.Drawing.Point point)
    {
      return new System.Drawing.Point(
        point.X - this.HorizontalScrollValue,
        point.Y - this.VerticalScrollValue);
    }

    /// <summary>
    /// Turns a content y into a client y by subtracting the vertical scroll value.
    /// </summary>
    public int RemoveVerticalScrollOffset(int pos)
    {
      return pos - this.VerticalScrollValue;
    }

    /// <summary>
    /// Acts only on a focused data cell; header focus does nothing.
    /// </summary>
    public void ResetIndicator()
    {
      int rowIndex = this.GetIndexOfFocusedRow();
      int colIndex = this.GetIndexOfFocusedCol();

      if (rowIndex > -1 && colIndex > -1)
      {
        this.Rows[rowIndex][colIndex].ResetIndicator();
      }
    }

    /// <summary>
    /// Marks each row through SetSelectionFlagOnly. When there is at least one row and one column,
    /// it then focuses the first cell and scrolls to it.
    /// </summary>
    public void SelectAllRows()
    {
      foreach (Row rw in this.Rows)
      {
        rw.SetSelectionFlagOnly();
      }

      if (this.Rows.Count > 0 && this.Columns.Count > 0)
      {
        this.Rows[0][0].IsFocused = true;
        this.ScrollToFocusedCell();
      }
    }

    /// <summary>
    /// Selects the last row and focuses its last cell, taking the cell count from that row and not
    /// from Columns. It does nothing without rows or when the last row has no cells.
    /// </summary>
    public void SelectEnd()
    {
      int countRows = this.Rows.Count;
      if (countRows <= 0)
      {
        return;
      }

      int countCols = this.Rows[countRows - 1].Count;
      if (countCols <= 0)
      {
        return;
      }

      this.Rows[countRows - 1].Select();
      this.Rows[countRows - 1][countCols - 1].IsFocused = true;
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// On a focused data row the focus moves to column 0 of that row. When no data row is focused,
    /// either because nothing is focused or because a column header is, the first column header
    /// takes the focus.
    /// </summary>
    public void SelectFirstCell()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      if (rowIndx > -1)
      {
        if (this.Rows[rowIndx].Count > 0)
        {
          this.Rows[rowIndx].Select();
          this.Rows[rowIndx][0].IsFocused = true;
          this.ScrollToFocusedCell();
        }
      }
      else
      {
        if (rowIndx == -1)
        {
          if (this.Columns.Count > 0)
          {
            this.Columns[0].Header.IsFocused = true;
          }
        }
        else
        {
          this.SelectHome();
        }
      }
    }

    /// <summary>
    /// Toggles the focused row. A selected row is deselected but marked as preselected, and an
    /// unselected row is added to the multi-selection.
    /// </summary>
    public void SelectFromPre()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      if (rowIndx <= -1)
      {
        return;
      }

      if (this.Rows[rowIndx].IsSelected)
      {
        this.Rows[rowIndx].IsPreSelected = true;
        this.Rows[rowIndx].Deselect();
      }
      else
      {
        this.Rows[rowIndx].SelectMulti();
      }

      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Selects row 0 and focuses its first cell. It does nothing without rows or when row 0 has no
    /// cells.
    /// </summary>
    public void SelectHome()
    {
      if (this.Rows.Count <= 0)
      {
        return;
      }

      if (this.Rows[0].Count <= 0)
      {
        return;
      }

      this.Rows[0].Select();
      this.Rows[0][0].IsFocused = true;
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// On a focused data row the focus moves to that row's last cell. Otherwise the last column
    /// header takes the focus.
    /// </summary>
    public void SelectLastCell()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      if (rowIndx > -1)
      {
        if (this.Rows[rowIndx].Count > 0)
        {
          int colIndx = this.Rows[rowIndx].Count - 1;
          this.Rows[rowIndx].Select();
          this.Rows[rowIndx][colIndx].IsFocused = true;
          this.ScrollToFocusedCell();
        }
      }
      else
      {
        if (rowIndx == -1)
        {
          if (this.Columns.Count > 0)
          {
            this.Columns[this.Columns.Count - 1].Header.IsFocused = true;
          }
        }
        else
        {
          this.SelectHome();
        }
      }
    }

    /// <summary>
    /// Extends the range from the anchor to the next row down. For example, with anchor 2 and focus
    /// on row 4, rows 2 to 5 become selected and row 5 is focused. On the last row the index stays
    /// the same. A focused row header stays on the header of the new row.
    /// </summary>
    public void SelectMultiOneDown()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx < -1)
      {
        return;
      }

      int newRowIndx = Math.Min(this.Rows.Count - 1, rowIndx + 1);
      if (this.MulSelStartID == -1)
      {
        this.MulSelStartID = rowIndx;
      }

      this.MultiSelectRows(newRowIndx);

      if (colIndx == -1)
      {
        this.Rows[newRowIndx].Header.IsFocused = true;
      }
      else
      {
        this.Rows[newRowIndx][colIndx].IsFocused = true;
      }

      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Extends the range from the anchor to the next row up. For example, with anchor 2 and focus
    /// on row 1, rows 0 to 2 become selected and row 0 is focused. On row 0 the index stays at 0.
    /// </summary>
    public void SelectMultiOneUp()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx < -1)
      {
        return;
      }

      int newRowIndx = Math.Max(0, rowIndx - 1);
      if (this.MulSelStartID == -1)
      {
        this.MulSelStartID = rowIndx;
      }

      this.MultiSelectRows(newRowIndx);

      if (colIndx == -1)
      {
        this.Rows[newRowIndx].Header.IsFocused = true;
      }
      else
      {
        this.Rows[newRowIndx][colIndx].IsFocused = true;
      }

      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Moves the focus one row down, limited to the last row, and scrolls to it.
    /// </summary>
    public void SelectOneDown()
    {
      this.MoveSelection(1);
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// From a cell, moves one column left and stops at column 0 without entering the row header. A
    /// focused row header stays where it is, and a focused column header moves to the previous
    /// column header. With nothing focused, SelectHome focuses the first cell.
    /// </summary>
    public void SelectOneLeft()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();

      if (rowIndx != -1 || colIndx != -1)
      {
        // -1 means at rowHeader
        int newColIndx = colIndx == -1 ? -1 : Math.Max(0, colIndx - 1);

        if (rowIndx > -1)
        {
          this.Rows[rowIndx].Select();
        }

        if (newColIndx == -1)
        {
          this.Rows[rowIndx].Header.IsFocused = true;
        }
        else
        {
          if (rowIndx == -1)
          {
            this.Columns[newColIndx].Header.IsFocused = true;
          }
          else
          {
            this.Rows[rowIndx][newColIndx].IsFocused = true;
          }
        }

        this.ScrollToFocusedCell();
      }
      else
      {
        this.SelectHome();
      }
    }

    /// <summary>
    /// Moves one column right and stops at the last column. For example, with 3 columns, focus on
    /// column 2 stays on column 2. A focused row header (-1) moves to column 0, and a column header
    /// moves to the next column header.
    /// </summary>
    public void SelectOneRight()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx != -1 || colIndx != -1)
      {
        int newColIndx = Math.Min(this.Columns.Count - 1, colIndx + 1);
        if (rowIndx > -1)
        {
          this.Rows[rowIndx].Select();
        }

        if (newColIndx == -1)
        {
          this.Rows[rowIndx].Header.IsFocused = true;
        }
        else
        {
          if (rowIndx == -1)
          {
            this.Columns[newColIndx].Header.IsFocused = true;
          }
          else
          {
            this.Rows[rowIndx][newColIndx].IsFocused = true;
          }
        }

        this.ScrollToFocusedCell();
      }
      else
      {
        this.SelectHome();
      }
    }

    public void SelectOneUp()
    {
      this.MoveSelection(-1);
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Moves down by the number of visible rows minus one; for example, with rows 10 to 19 visible,
    /// the focus moves 9 rows. It acts only when a data cell is focused.
    /// </summary>
    public void SelectPageDown()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();

      if (rowIndx <= -1 || colIndx <= -1)
      {
        return;
      }

      this.GetIndicesOfFirstAndLastVisibleRow(out var firstVisibleIndx, out var lastVisibleIndx);
      int lines = lastVisibleIndx - firstVisibleIndx;

      this.MoveSelection(lines);
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Moves up by the number of visible rows minus one. It acts only when a data cell is focused.
    /// </summary>
    public void SelectPageUp()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx <= -1)
      {
        return;
      }

      this.GetIndicesOfFirstAndLastVisibleRow(out var firstVisibleIndx, out var lastVisibleIndx);
      int lines = lastVisibleIndx - firstVisibleIndx;

      this.MoveSelection(-lines);
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Moves the preselection marker one row down: the current row loses its preselected flag, the
    /// next row gets it, and the same column there receives the focus. It does nothing on the last
    /// row or when a header is focused.
    /// </summary>
    public void SelectPreOneDown()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx <= -1)
      {
        return;
      }

      int newRowIndx = Math.Max(0, rowIndx + 1);

      if (newRowIndx >= this.Rows.Count)
      {
        return;
      }

      if (this.Rows[rowIndx].IsPreSelected && rowIndx != newRowIndx)
      {
        this.Rows[rowIndx].IsPreSelected = false;
      }

      this.Rows[newRowIndx].IsPreSelected = true;
      this.Rows[newRowIndx][colIndx].IsFocused = true;
      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Moves the preselection marker one row up, and also works from a focused row header. On row 0
    /// the old and new index are equal, so that row stays preselected.
    /// </summary>
    public void SelectPreOneUp()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx < -1)
      {
        return;
      }

      int newRowIndx = Math.Max(0, rowIndx - 1);

      if (this.Rows[rowIndx].IsPreSelected && rowIndx != newRowIndx)
      {
        this.Rows[rowIndx].IsPreSelected = false;
      }

      this.Rows[newRowIndx].IsPreSelected = true;

      if (colIndx == -1)
      {
        this.Rows[newRowIndx].Header.IsFocused = true;
      }
      else
      {
        this.Rows[newRowIndx][colIndx].IsFocused = true;
      }

      this.ScrollToFocusedCell();
    }

    /// <summary>
    /// Records the column and direction, so that a following ToggleCurColSort flips the order
    /// relative to this sort.
    /// </summary>
    public void SortByCurColDown()
    {
      this.lastSortedColumnIndex = this.GetIndexOfFocusedCol();
      this.currentSortOrderAscending = false;
      this.Rows.SortByColumnDescending(this.lastSortedColumnIndex);
    }

    /// <summary>
    /// Records the focused column as sorted ascending before the rows are sorted, for the same
    /// reason.
    /// </summary>
    public void SortByCurColUp()
    {
      this.lastSortedColumnIndex = this.GetIndexOfFocusedCol();
      this.currentSortOrderAscending = true;
      this.Rows.SortByColumnAscending(this.lastSortedColumnIndex);
    }

    /// <summary>
    /// Selects the focused row and opens the editor of its focused cell; nothing happens when a
    /// header is focused.
    /// </summary>
    public void StartEditing()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx <= -1)
      {
        return;
      }

      this.Rows[rowIndx].Select();
      this.Rows[rowIndx][colIndx].StartEditing();
    }

    /// <summary>
    /// Starting at the focused cell, walks right with wrap-around to the first cell that wants the
    /// key. For example, with 4 cells, focus on cell 2 and only cell 0 wanting the key, the cells
    /// tried are 2, 3 and 0, and cell 0 is edited. If no cell wants the key, the walk ends back on
    /// the starting cell after count steps, and that cell still gets the key.
    /// </summary>
    public void StartEditing(int key, System.Windows.Forms.Keys modifier)
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();
      if (rowIndx <= -1 || colIndx <= -1)
      {
        return;
      }

      this.Rows[rowIndx].Select();
      int count = this.Rows[rowIndx].Count;
      int trial = 0;
      while (!this.Rows[rowIndx][colIndx].WantsKey(key, modifier) && trial < count)
      {
        trial++;
        colIndx++;
        if (colIndx == count)
        {
          colIndx = 0;
        }
      }

      this.Rows[rowIndx][colIndx].IsFocused = true;
      this.Rows[rowIndx][colIndx].StartEditing(key, modifier);
    }

    /// <summary>
    /// Acts only on a focused data cell.
    /// </summary>
    public void ToggleBits()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();

      if (rowIndx > -1 && colIndx > -1)
      {
        this.Rows[rowIndx][colIndx].ToggleBits();
      }
    }

    /// <summary>
    /// Works only when VisualizationFeatures.Full is set. A focused column takes precedence over
    /// the index argument. Sorting the same column again flips the order, and a new column starts
    /// ascending; for example, column 3 sorts ascending, then descending, and then column 1 sorts
    /// ascending.
    /// </summary>
    public void ToggleCurColSort(int index)
    {
      if (!VisualizationFeatures.Full)
      {
        return;
      }

      int ls = this.lastSortedColumnIndex;
      int i = this.GetIndexOfFocusedCol();
      this.lastSortedColumnIndex = i != -1
          ? i
          : index;

      if (ls == this.lastSortedColumnIndex)
      {
        this.currentSortOrderAscending = !this.currentSortOrderAscending;
      }
      else
      {
        this.currentSortOrderAscending = true;
      }

      if (this.currentSortOrderAscending)
      {
        this.Rows.SortByColumnAscending(this.lastSortedColumnIndex);
      }
      else
      {
        this.Rows.SortByColumnDescending(this.lastSortedColumnIndex);
      }
    }

    /// <summary>
    /// Moves a focused value cell to the next type by numeric value, wrapping after 9 to 0, and
    /// replaces SelectionBox with Display. Any other focused cell type is left alone.
    /// </summary>
    public void ToggleValueCellType()
    {
      int rowIndex = this.GetIndexOfFocusedRow();
      int colIndex = this.GetIndexOfFocusedCol();
      if (rowIndex <= -1 || colIndex <= -1)
      {
        return;
      }

      var cell = this.Rows[rowIndex][colIndex] as ValueColumnElement;
      if (cell == null)
      {
        return;
      }

      // For example, a type whose value is 9 becomes (9 + 1) % 10 = 0.
      var newType = (ValueCellTypes)(((int)cell.CellType + 1) % 10);

      // The toggling should not toggle to an illegal status.
      // This means at the moment we skip the SelectionBox.
      if (newType == ValueCellTypes.SelectionBox)
      {
        newType = ValueCellTypes.Display;
      }

      cell.ChangeCellType(newType, false);
      this.Rows[rowIndex][colIndex].IsFocused = true;
    }
    #endregion Methods

    #region Internal Methods
    /// <summary>
    /// Decides which bars are needed and sets their range, page size, position, value and size. It
    /// does nothing while updates are locked or when content extents are negative. A bar is needed
    /// when content exceeds the area beside the headers. When only one bar is needed, the space it
    /// takes can make the other one necessary: for example, a content height of 290 fits in 300,
    /// but a 17-pixel horizontal bar makes it 307, so the vertical bar is needed too.
    /// </summary>
    internal void AdjustScrollArea()
    {
      if (this.UpdateLocked)
      {
        return;
      }

      int width = this.ContentBoundsRight - this.ContentBoundsLeft;
      int height = this.ContentBoundsBottom - this.ContentBoundsTop;

      if (width < 0 || height < 0)
      {
        return;
      }

      // Subtracting 1 gives one pixel of tolerance, so content exactly one pixel wider than the
      // area does not yet need a horizontal bar.
      bool requireHorizScrollbar = width - 1 > base.Bounds.Width - this.Header.RowHeader.Width;
      bool requireVertScrollbar = height > base.Bounds.Height - this.Header.ColumnHeader.Height;

      if (requireHorizScrollbar && !requireVertScrollbar)
      {
        requireVertScrollbar = height + this.HorizontalScrollBar.Height > base.Bounds.Height - this.Header.ColumnHeader.Height;
      }

      if (!requireHorizScrollbar && requireVertScrollbar)
      {
        requireHorizScrollbar = width + this.VerticalScrollBar.Width > base.Bounds.Width - this.Header.RowHeader.Width;
      }

      // After a visibility change the method runs again, so the ranges are computed with the new
      // InnerWidth or InnerHeight. ChildWindowsChanged then tells the parent that child windows
      // changed.
      if (this.HorizontalScrollBar.Visible != requireHorizScrollbar)
      {
        this.HorizontalScrollBar.Visible = requireHorizScrollbar;
        if (this.HorizontalScrollBar.Visible == requireHorizScrollbar)
        {
          this.AdjustScrollArea();
        }

        this.ChildWindowsChanged?.Invoke(this, System.EventArgs.Empty);
      }

      if (requireHorizScrollbar)
      {
        // For example, with a content width of 1000, InnerWidth 500 and a row header of 100, the
        // value is limited to 0 to 600 and LargeChange becomes 400. LargeChange is never set below
        // 1.
        this.HorizontalScrollBar.Maximum = width;
        this.HorizontalScrollBar.Value = Math.Max(
          0,
          Math.Min(
            this.HorizontalScrollBar.Value,
            width - this.InnerWidth + this.Header.RowHeader.Width));
        this.HorizontalScrollBar.LargeChange = Math.Max(
          1,
          this.InnerWidth - this.Header.RowHeader.Width);
      }

      if (requireVertScrollbar != this.VerticalScrollBar.Visible)
      {
        this.VerticalScrollBar.Visible = requireVertScrollbar;
        if (this.VerticalScrollBar.Visible == requireVertScrollbar)
        {
          this.AdjustScrollArea();
        }

        this.ChildWindowsChanged?.Invoke(this, System.EventArgs.Empty);
      }

      if (requireVertScrollbar)
      {
        // Vertical counterpart: the value is limited to the content height minus the visible
        // height below the column header.
        this.VerticalScrollBar.Maximum = height;

        this.VerticalScrollBar.Value = Math.Max(
          0,
          Math.Min(
            this.VerticalScrollBar.Value,
            height - this.InnerHeight + this.Header.ColumnHeader.Height));
        this.VerticalScrollBar.LargeChange = Math.Max(1, this.InnerHeight - this.Header.ColumnHeader.Height);
      }

      // Both bars are placed along the bottom and right edges, using the system scroll bar
      // thickness.
      this.HorizontalScrollBar.Location = new System.Drawing.Point(0, base.Height - this.ScrollBarWidth);
      this.VerticalScrollBar.Location = new System.Drawing.Point(base.Width - this.ScrollBarWidth, 0);

      // When a bar is required but its Visible still reads false, its size is subtracted anyway,
      // so the other bar does not run under it.
      int swidth = this.InnerWidth;
      if (requireVertScrollbar && !this.VerticalScrollBar.Visible)
      {
        swidth -= this.VerticalScrollBar.Width;
      }

      this.HorizontalScrollBar.Size = new System.Drawing.Size(swidth, this.ScrollBarWidth);

      int sheight = this.InnerHeight;
      if (requireHorizScrollbar && !this.HorizontalScrollBar.Visible)
      {
        sheight -= this.HorizontalScrollBar.Height;
      }

      this.VerticalScrollBar.Size = new System.Drawing.Size(this.ScrollBarWidth, sheight);

      // The corner square between two bars. When its position changes, the old and the new area
      // are both invalidated, so OnPaint fills the correct place.
      var newScrollBarLeak = new Rectangle();
      if (requireHorizScrollbar && requireVertScrollbar)
      {
        newScrollBarLeak = new Rectangle(base.Width - this.ScrollBarWidth, base.Height - this.ScrollBarWidth, this.ScrollBarWidth, this.ScrollBarWidth);
      }

      // invalidate leak position
      if (this.scrollBarLeak.Location != newScrollBarLeak.Location)
      {
        base.Invalidate(this.scrollBarLeak);
        this.scrollBarLeak = newScrollBarLeak;
        base.Invalidate(this.scrollBarLeak);
      }
    }

    /// <summary>
    /// Works only in the Full feature set and only when ModifiedReceiver also implements
    /// IConfigurationProvider; otherwise nothing happens.
    /// </summary>
    internal void ConfigureObject(object objectToConfigure, string caption)
    {
      if (!VisualizationFeatures.Full)
      {
        return;
      }

      if (this.ModifiedReceiver is IConfigurationProvider service)
      {
        service.ConfigureSingleObject(
          objectToConfigure,
          null,
          caption);
      }
    }

    /// <summary>
    /// Works under the same conditions as ConfigureObject, but passes all objects at once.
    /// </summary>
    internal void ConfigureObjects(object[] objectsToConfigure, string caption)
    {
      if (!VisualizationFeatures.Full)
      {
        return;
      }

      if (this.ModifiedReceiver is IConfigurationProvider service)
      {
        service.ConfigureMultipleObjects(
          objectsToConfigure,
          null,
          caption);
      }
    }

    /// <summary>
    /// Drag data comes from the element under the point when it supports drag objects; otherwise
    /// cdo is left unchanged.
    /// </summary>
    internal virtual void FillDataObject(ref torneTec.Visualization.DragAndDrop.IClipboardDataContainer cdo, System.Drawing.Point point)
    {
      if (this.FindMouseInputReceiver(point) is ISupportsDragObjects drag)
      {
        drag.FillDataObject(ref cdo, point);
      }
    }

    internal void FireMultiDeleteEnded()
    {
      this.MultiDeleteEnded?.Invoke(this, System.EventArgs.Empty);
    }

    internal void FireMultiDeleteStarts()
    {
      this.MultiDeleteStarts?.Invoke(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Uses a visible window in content coordinates, from ContentBoundsLeft + scroll to InnerWidth
    /// + scroll. The first column is the first whose right edge reaches the window, and the last is
    /// the last column starting before its right edge. For example, 100-wide columns from x=50 with
    /// no scroll and InnerWidth 320 give columns 0 to 2. With no columns the result is 0 and -1, so
    /// loops over it do nothing.
    /// </summary>
    internal void GetIndicesOfFirstAndLastVisibleColumn(out int firstIndex, out int lastIndex)
    {
      int x1 = this.ContentBoundsLeft + this.HorizontalScrollValue;
      int x2 = this.InnerWidth + this.HorizontalScrollValue;

      int i = 0;

      for (; i < this.Columns.Count && this.Columns[i].Right < x1; i++)
      {
      }

      firstIndex = i;
      lastIndex = i;

      for (; i < this.Columns.Count && this.Columns[i].Left < x2; i++)
      {
        lastIndex = i;
      }

      firstIndex = Math.Max(0, firstIndex);
      lastIndex = Math.Min(this.Columns.Count - 1, lastIndex);
    }

    /// <summary>
    /// Row counterpart. y2 is InnerHeight + scroll, the bottom of the client area above any
    /// horizontal bar. For example, 20-high rows starting at y=30 with InnerHeight 183 and no
    /// scroll give rows 0 to 7.
    /// </summary>
    internal void GetIndicesOfFirstAndLastVisibleRow(out int firstIndex, out int lastIndex)
    {
      int y1 = this.ContentBoundsTop + this.VerticalScrollValue;
      int y2 = this.InnerHeight + this.VerticalScrollValue;

      int i = 0;

      for (; i < this.Rows.Count && this.Rows[i].Bottom < y1; i++)
      {
      }

      firstIndex = i;
      lastIndex = i;

      for (; i < this.Rows.Count && this.Rows[i].Top < y2; i++)
      {
        lastIndex = i;
      }

      firstIndex = Math.Max(0, firstIndex);
      lastIndex = Math.Min(this.Rows.Count - 1, lastIndex);
    }

    /// <summary>
    /// Unlike RequireVerticalScrollBar, this leaves no room for a horizontal bar and only compares
    /// the content height with the height below the column header.
    /// </summary>
    internal bool HeightRequiresVerticalScrollBar()
    {
      int h = base.Bounds.Height - this.Header.ColumnHeader.Height;
      int cheight = this.ContentBoundsBottom - this.ContentBoundsTop;
      return h < cheight;
    }

    /// <summary>
    /// Clears preselection on the focused row, selects every row between the anchor and id
    /// inclusive in either order, deselects all other rows, and then sends one selection
    /// notification. For example, anchor 5 with id 2 selects rows 2 to 5.
    /// </summary>
    internal void MultiSelectRows(int id)
    {
      this.KillPreSelection();

      int min, max;
      if (id < this.MulSelStartID)
      {
        min = id;
        max = this.MulSelStartID;
      }
      else
      {
        min = this.MulSelStartID;
        max = id;
      }

      for (int i = 0; i < this.Rows.Count; i++)
      {
        if (i >= min && i <= max)
        {
          this.Rows[i].SelectMulti(true);
        }
        else
        {
          this.Rows[i].Deselect(true);
        }
      }

      this.SelectedRowChangedInternal();
    }

    internal void OnContentChanged()
    {
      this.ContentChanged?.Invoke(this, System.EventArgs.Empty);
    }

    internal void OnFocusedCellTypeChanged()
    {
      this.FocusedCellTypeChanged?.Invoke(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Tells each non-null cell of each row that has a cell list that the control lost focus.
    /// </summary>
    internal void OnLostFocusInternal()
    {
      if (this.Rows == null)
      {
        return;
      }

      foreach (var cell in this.Rows
        .Where(row => row.Cells != null)
        .SelectMany(row => row.Cells.Where(cell => cell != null)))
      {
        cell.OnLostFocus();
      }
    }

    /// <summary>
    /// A plain single selection clears preselection on the focused row and forgets the range
    /// anchor, so the next range starts from the new focus.
    /// </summary>
    internal void OnNewSingleSelection()
    {
      this.KillPreSelection();
      this.KillMulSelStartID();
    }

    /// <summary>
    /// Required height is the content height, plus the column header height, plus the receiver's
    /// InternalTop, plus one bar thickness while the horizontal bar is visible. For example, 200 +
    /// 20 + 30 + 17 = 267.
    /// </summary>
    internal void OptimizeInstrumentHeight()
    {
      if (this.ExtentReceiver == null)
      {
        return;
      }

      int requiredHeight = this.ContentBoundsBottom - this.ContentBoundsTop;
      requiredHeight += this.Header.ColumnHeader.Height;
      requiredHeight += this.ExtentReceiver.InternalTop;
      if (this.HorizontalScrollBar.Visible)
      {
        requiredHeight += this.ScrollBarWidth;
      }

      this.ExtentReceiver.SetHeight(requiredHeight);
    }

    /// <summary>
    /// Required width is the content width plus the row header width, plus bar thickness + 1 when
    /// the height needs a vertical bar, minus 1 at the end. For example, 300 + 40 + 18 - 1 = 357,
    /// or 339 without the bar.
    /// </summary>
    internal void OptimizeInstrumentWidth()
    {
      if (this.ExtentReceiver == null)
      {
        return;
      }

      int requiredWidth = this.ContentBoundsRight - this.ContentBoundsLeft;
      requiredWidth += this.Header.RowHeader.Width;
      if (this.HeightRequiresVerticalScrollBar())
      {
        requiredWidth += this.ScrollBarWidth + 1;
      }

      this.ExtentReceiver.SetWidth(requiredWidth - 1);
    }

    /// <summary>
    /// Ends mouse capture. The captured receiver is cleared before CancelOperation runs, and only a
    /// receiver that implements ICancelModeReceiver is told to cancel.
    /// </summary>
    internal void ReleaseInternalCapture()
    {
      this.Capture = false;
      if (this.CapturedMouseReceiver == null)
      {
        return;
      }

      var cmr = this.CapturedMouseReceiver as ICancelModeReceiver;
      this.CapturedMouseReceiver = null;
      cmr?.CancelOperation();
    }

    /// <summary>
    /// Sets the first column's Left and the first row's Top, and then lets each collection lay out
    /// the rest from there.
    /// </summary>
    internal void RepositionContent(System.Drawing.Point newTopLeft)
    {
      if (this.Columns.Count > 0)
      {
        this.Columns[0].Left = newTopLeft.X;
        this.Columns.RepositionColumns(true);
      }

      if (this.Rows.Count > 0)
      {
        this.Rows[0].Top = newTopLeft.Y;
        this.Rows.RepositionRows(true);
      }
    }

    /// <summary>
    /// Works out how far the focused element reaches past the header edges or the scroll bars in
    /// client coordinates, and shifts the bar values by that amount. A column header moves only
    /// horizontally, a row header only vertically, and a cell in both directions. When an element
    /// crosses both edges, the far edge wins because it is checked last. For example, a cell whose
    /// Right is 620 with the vertical bar starting at 600 gives xMove 20.
    /// </summary>
    internal void ScrollToFocusedCell()
    {
      int colIndx = this.GetIndexOfFocusedCol();
      int rowIndx = this.GetIndexOfFocusedRow();

      int yMove = 0;
      int xMove = 0;

      if (rowIndx != -1 || colIndx != -1)
      {
        if (rowIndx == -1 && colIndx > -1)
        {
          int left = this.RemoveHorizontalScrollOffset(this.Columns[colIndx].Left);
          int right = this.RemoveHorizontalScrollOffset(this.Columns[colIndx].Right);
          if (left < this.Header.RootCell.Right)
          {
            xMove = left - this.Header.RootCell.Right;
          }

          if (right > this.VerticalScrollBar.Bounds.Left)
          {
            xMove = right - this.VerticalScrollBar.Bounds.Left;
          }
        }
        else
        {
          if (rowIndx > -1 && colIndx == -1)
          {
            int top = this.RemoveVerticalScrollOffset(this.Rows[rowIndx].Top);
            int bottom = this.RemoveVerticalScrollOffset(this.Rows[rowIndx].Bottom);
            if (top < this.Header.RootCell.Bottom)
            {
              yMove = top - this.Header.RootCell.Bottom;
            }

            if (bottom > this.HorizontalScrollBar.Bounds.Top)
            {
              yMove = bottom - this.HorizontalScrollBar.Bounds.Top;
            }
          }
          else
          {
            if (rowIndx > -1 && colIndx > -1)
            {
              Rectangle r = this.Rows[rowIndx][colIndx].Bounds;
              this.RemoveScrollOffset(ref r);
              if (r.Left < this.Header.RootCell.Right)
              {
                xMove = r.Left - this.Header.RootCell.Right;
              }

              if (r.Top < this.Header.RootCell.Bottom)
              {
                yMove = r.Top - this.Header.RootCell.Bottom;
              }

              if (r.Right > this.VerticalScrollBar.Bounds.Left)
              {
                xMove = r.Right - this.VerticalScrollBar.Bounds.Left;
              }

              if (r.Bottom > this.HorizontalScrollBar.Bounds.Top)
              {
                yMove = r.Bottom - this.HorizontalScrollBar.Bounds.Top;
              }
            }
          }
        }
      }

      int oldvalueVert = this.VerticalScrollBar.Value;
      int tmpvalueVert = this.VerticalScrollBar.Value + yMove;

      // The scroll value is limited to Maximum - LargeChange, the last position where a full page
      // is still inside the content. For example, Maximum 1000 and LargeChange 400 limit the value
      // to 0..600. Each bar is moved only while it is visible.
      if (this.VerticalScrollBar.Visible)
      {
        this.VerticalScrollBar.Value = Math.Max(
          0,
          Math.Min(Math.Max(0, tmpvalueVert), this.VerticalScrollBar.Maximum - this.VerticalScrollBar.LargeChange));
      }

      int oldvalue = this.HorizontalScrollBar.Value;
      int tmpvalue = this.HorizontalScrollBar.Value + xMove;

      if (this.HorizontalScrollBar.Visible)
      {
        this.HorizontalScrollBar.Value = Math.Max(
          0,
          Math.Min(Math.Max(0, tmpvalue), this.HorizontalScrollBar.Maximum - this.HorizontalScrollBar.LargeChange));
      }

      // Repaints only when a bar value actually changed.
      if (this.VerticalScrollBar.Value != oldvalueVert || this.HorizontalScrollBar.Value != oldvalue)
      {
        this.Invalidate();
      }
    }

    /// <summary>
    /// Does nothing while SelectionChangedUpdateLocked is set. Otherwise it raises
    /// RowSelectionChanged and notifies the instrument when it implements
    /// IInternalInstrumentServices.
    /// </summary>
    internal void SelectedRowChangedInternal()
    {
      if (this.selectionChangedUpdateLocked)
      {
        return;
      }

      this.RowSelectionChanged?.Invoke(this, System.EventArgs.Empty);
      (this.Instrument as IInternalInstrumentServices)?.OnVariableSelectionChanged();
    }

    /// <summary>
    /// Captures the mouse for this control and routes all later mouse events to value until
    /// ReleaseInternalCapture is called.
    /// </summary>
    internal void SetInternalCapture(torneTec.Visualization.Common.IInstrumentMouseInputReceiver value)
    {
      this.Capture = true;
      this.CapturedMouseReceiver = value;
    }

    /// <summary>
    /// Does nothing when no ModifiedReceiver is set.
    /// </summary>
    protected internal void SetModified()
    {
      this.ModifiedReceiver?.SetModified();
    }
    #endregion Internal Methods

    #region Protected Methods
    /// <summary>
    /// Handler for the editor reporting its own deletion. It unsubscribes, clears the field without
    /// calling DeleteControl again, tells the parent that child windows changed, releases the
    /// instrument's capture in its container, and takes keyboard focus back. It does nothing when
    /// no editor is active.
    /// </summary>
    protected void ActiveEditingControlDeleted(object sender, System.EventArgs e)
    {
      if (this.activeEditingControl == null)
      {
        return;
      }

      this.activeEditingControl.ControlDeleted -= this.ActiveEditingControlDeleted;
      this.activeEditingControl = null;
      this.ChildWindowsChanged?.Invoke(this, System.EventArgs.Empty);
      this.Instrument?.InstrumentContainer?.ReleaseCapturedInstrument(this.Instrument);

      this.Focus();
      this.Invalidate();
    }

    /// <summary>
    /// Virtual so that a derived class can supply its own row collection; InitMultiVarArray calls
    /// it only while Rows is null.
    /// </summary>
    protected virtual RowCollection CreateRowCollection()
    {
      return new RowCollection(this);
    }

    /// <summary>
    /// The base class is disposed first. Teardown then runs once under the lock and the disposed
    /// flag. It detaches the scroll bar and provider handlers, releases capture, clears the hover
    /// receiver, editor and focus (which sends leave, delete and KillFocus calls), and finally
    /// disposes the collections and providers.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        lock (lockObject)
        {
          if (this.disposed)
          {
            return;
          }

          this.HorizontalScrollBar.Scroll -= this.HorScrollBar_Scroll;
          this.HorizontalScrollBar.ValueChanged -= this.HorScrollBar_ValueChanged;
          this.HorizontalScrollBar.VisibleChanged -= this.HorScrollBar_VisibleChanged;
          this.HorizontalScrollBar.SmallChange = this.Rows.DefaultHeight;

          this.VerticalScrollBar.Scroll -= this.VerticalScrollBar_Scroll;
          this.VerticalScrollBar.ValueChanged -= this.VerticalScrollBar_ValueChanged;
          this.VerticalScrollBar.VisibleChanged -= this.VerticalScrollBar_VisibleChanged;

          this.Rows.Dispose();

          this.ColorProvider.ColorsChanged -= this.OnColorProviderChanged;
          this.FontProvider.FontChanged -= this.FontProviderFontChanged;

          this.ReleaseInternalCapture();
          this.CurrentMouseReceiver = null;
          this.ActiveEditingControl = null;
          this.FocusedElement = null;

          this.Rows?.Dispose();
          this.Columns?.Dispose();
          this.Header?.Dispose();
          this.FontProvider?.Dispose();
          this.BrushProvider?.Dispose();
          this.ColorProvider?.Dispose();
          this.PenProvider?.Dispose();
          this.disposed = true;
        }
      }
    }

    /// <summary>
    /// Arrow keys count as input keys, so they reach OnKeyDown instead of moving focus to another
    /// control.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData)
      {
        case Keys.Left:
        case Keys.Right:
        case Keys.Up:
        case Keys.Down:
          return true;
      }

      return base.IsInputKey(keyData);
    }

    /// <summary>
    /// PreventObjectChangedEvent stays set from key down until OnKeyUp clears it. The key then goes
    /// to the focused data cell; a focused header receives nothing.
    /// </summary>
    protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
    {
      if (this.Instrument != null)
      {
        this.Instrument.PreventObjectChangedEvent = true;
      }

      base.OnKeyDown(e);

      GridCell currentCell = this.SelectedCell;
      if (currentCell != null)
      {
        currentCell.OnKeyDown(e);
      }
    }

    /// <summary>
    /// Forwards the key press to the focused data cell, if there is one.
    /// </summary>
    protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
    {
      base.OnKeyPress(e);

      GridCell currentCell = this.SelectedCell;
      if (currentCell != null)
      {
        currentCell.OnKeyPress(e);
      }
    }

    /// <summary>
    /// Forwards the key release to the focused data cell, and then clears the flag that OnKeyDown
    /// set.
    /// </summary>
    protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
    {
      base.OnKeyUp(e);

      GridCell currentCell = this.SelectedCell;
      if (currentCell != null)
      {
        currentCell.OnKeyUp(e);
      }

      if (this.Instrument != null)
      {
        this.Instrument.PreventObjectChangedEvent = false;
      }
    }

    /// <summary>
    /// Any capture is cancelled before the cells hear that focus left.
    /// </summary>
    protected override void OnLostFocus(System.EventArgs e)
    {
      this.ReleaseInternalCapture();
      this.OnLostFocusInternal();
      base.OnLostFocus(e);
    }

    /// <summary>
    /// Forwards the double click with coordinates transformed into the receiver's own system.
    /// </summary>
    protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
    {
      torneTec.Visualization.Common.IInstrumentMouseInputReceiver rec = this.FindMouseInputReceiver(e.Location);
      if (rec != null)
      {
        var pt = rec.TransformMouseCoordinates(e.Location);
        var args = new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);

        rec.OnMouseDoubleClick(args);
      }

      base.OnMouseDoubleClick(e);
    }

    /// <summary>
    /// Sets the flag, takes keyboard focus and closes any open editor, then passes left and right
    /// button presses to the receiver in its coordinates. Other buttons are not forwarded.
    /// </summary>
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      if (this.Instrument != null)
      {
        this.Instrument.PreventObjectChangedEvent = true;
      }

      base.OnMouseDown(e);
      this.Focus();
      this.ActiveEditingControl = null;
      torneTec.Visualization.Common.IInstrumentMouseInputReceiver rec = this.FindMouseInputReceiver(e.Location);
      if (rec == null)
      {
        return;
      }

      var pt = rec.TransformMouseCoordinates(e.Location);
      var args = new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);

      switch (e.Button)
      {
        case System.Windows.Forms.MouseButtons.Left:
          rec.OnLButtonDown(args);
          break;
        case System.Windows.Forms.MouseButtons.Right:
          rec.OnRButtonDown(args);
          break;
      }
    }

    /// <summary>
    /// Clearing the hover receiver sends it OnMouseLeave.
    /// </summary>
    protected override void OnMouseLeave(System.EventArgs e)
    {
      base.OnMouseLeave(e);
      this.CurrentMouseReceiver = null;
    }

    /// <summary>
    /// Tracks hover on the field directly instead of through the CurrentMouseReceiver setter, so
    /// OnMouseEnter is sent only when the receiver changes. During capture the receiver is the
    /// captured one, so it keeps getting moves even outside its bounds.
    /// </summary>
    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseMove(e);
      torneTec.Visualization.Common.IInstrumentMouseInputReceiver rec = this.FindMouseInputReceiver(e.Location);

      if (this.currentMouseReceiver != null && this.currentMouseReceiver != rec)
      {
        this.currentMouseReceiver.OnMouseLeave(System.EventArgs.Empty);
        this.currentMouseReceiver = null;
      }

      if (rec == null)
      {
        return;
      }

      if (rec != this.currentMouseReceiver)
      {
        this.currentMouseReceiver = rec;
        rec.OnMouseEnter(System.EventArgs.Empty);
      }

      var pt = rec.TransformMouseCoordinates(e.Location);
      var args = new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);
      rec.OnMouseMove(args);
    }

    /// <summary>
    /// Forwards the release to the receiver under the point, or to the captured receiver, in its
    /// coordinates.
    /// </summary>
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      base.OnMouseUp(e);
      torneTec.Visualization.Common.IInstrumentMouseInputReceiver rec = this.FindMouseInputReceiver(e.Location);
      if (rec != null)
      {
        var pt = rec.TransformMouseCoordinates(e.Location);
        var args = new System.Windows.Forms.MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);
        rec.OnMouseUp(args);
      }

      // Cleared also when the button is released outside every element, as OnMouseDown set it.
      if (this.Instrument != null)
      {
        this.Instrument.PreventObjectChangedEvent = false;
      }
    }

    /// <summary>
    /// Scrolls by the raw wheel delta in pixels; one standard notch of 120 moves the view 120
    /// pixels up. The value is limited to 0 to Maximum - LargeChange. Without a visible vertical
    /// bar nothing scrolls and the base handler is not called.
    /// </summary>
    protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
    {
      if (!this.VerticalScrollBar.Visible)
      {
        return;
      }

      int oldVal = this.VerticalScrollBar.Value;
      base.OnMouseWheel(e);

      int newVal = this.VerticalScrollBar.Value - e.Delta;
      this.VerticalScrollBar.Value = Math.Max(
                0,
                Math.Min(Math.Max(0, newVal), this.VerticalScrollBar.Maximum - this.VerticalScrollBar.LargeChange));

      if (this.VerticalScrollBar.Value != oldVal)
      {
        base.Invalidate(new System.Drawing.Rectangle(this.Header.RowHeader.Left, this.Header.ColumnHeader.Bottom, this.InnerWidth, this.InnerHeight));
      }
    }

    /// <summary>
    /// Paints nothing while updates are locked. The header areas are clipped out so that
    /// background, rows and columns do not paint over them, and the headers are drawn after the
    /// clip has been restored. A disabled control uses the disabled background colour.
    /// </summary>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      if (this.UpdateLocked)
      {
        return;
      }

      var gs = e.Graphics.Save();

      if (e.ClipRectangle.IntersectsWith(this.Header.RowHeader.Bounds))
      {
        e.Graphics.ExcludeClip(this.Header.RowHeader.Bounds);
      }

      if (e.ClipRectangle.IntersectsWith(this.Header.ColumnHeader.Bounds))
      {
        e.Graphics.ExcludeClip(this.Header.ColumnHeader.Bounds);
      }

      if (e.ClipRectangle.IntersectsWith(this.Header.RootCell.Bounds))
      {
        e.Graphics.ExcludeClip(this.Header.RootCell.Bounds);
      }

      Color c = this.BackColor;
      if (!this.Enabled)
      {
        c = this.ColorProvider.DisabledBackgroundUnselected;
      }

      using (var br = new SolidBrush(c))
      {
        if (this.HorizontalScrollBar.Visible && this.VerticalScrollBar.Visible)
        {
          if (e.ClipRectangle.IntersectsWith(this.scrollBarLeak))
          {
            e.Graphics.FillRectangle(br, this.scrollBarLeak);
            e.Graphics.ExcludeClip(this.scrollBarLeak);
          }
        }

        // Background for whatever part of the invalidated area is still clipped in, painted before
        // rows and columns.
        e.Graphics.FillRectangle(br, e.ClipRectangle);
      }

      this.Rows.Draw(e);
      this.Columns.Draw(e);

      e.Graphics.Restore(gs);
      this.Header.Draw(e);

      // The corner square is filled again after the headers are drawn, so it ends up in the
      // background colour.
      if (this.VerticalScrollBar is {Visible: true} && this.HorizontalScrollBar is {Visible: true})
      {
        var r = new Rectangle(this.VerticalScrollBar.Bounds.X, this.VerticalScrollBar.Bounds.Y + this.VerticalScrollBar.Bounds.Height, this.VerticalScrollBar.Bounds.Width, this.HorizontalScrollBar.Bounds.Height);
        using var br = new SolidBrush(c);
        e.Graphics.FillRectangle(br, r);
      }
    }

    /// <summary>
    /// Resizing can change which bars are needed, so the scroll area is recomputed.
    /// </summary>
    protected override void OnResize(System.EventArgs e)
    {
      base.OnResize(e);
      this.AdjustScrollArea();
    }

    /// <summary>
    /// Recomputes the scroll area and repaints everything after a size change.
    /// </summary>
    protected override void OnSizeChanged(System.EventArgs e)
    {
      base.OnSizeChanged(e);
      this.AdjustScrollArea();
      base.Invalidate();
    }

    /// <summary>
    /// Only brushes are rebuilt here; pens are rebuilt only when the colour provider changes.
    /// </summary>
    protected override void OnSystemColorsChanged(System.EventArgs e)
    {
      this.BrushProvider.Init();
      base.OnSystemColorsChanged(e);
    }
    #endregion Protected Methods

    #region Private Methods
    /// <summary>
    /// Unlike setting ActiveEditingControl to null, this does not itself clear the field.
    /// </summary>
    private void DeleteEditingControl()
    {
      this.activeEditingControl?.DeleteControl();
    }

    /// <summary>
    /// Tries the following in order: the captured receiver; the root cell; visible column headers,
    /// with the horizontal offset added; visible row headers, with only the vertical offset added;
    /// visible data cells, with both offsets added and half-open ranges Top to Bottom and Left to
    /// Right. If none matches, it returns the fallback receiver for points inside the client
    /// rectangle and null outside.
    /// </summary>
    private torneTec.Visualization.Common.IInstrumentMouseInputReceiver FindMouseInputReceiver(System.Drawing.Point p)
    {
      torneTec.Visualization.Common.IInstrumentMouseInputReceiver input = null;

      if (this.CapturedMouseReceiver != null)
      {
        input = this.CapturedMouseReceiver;
      }
      else
      {
        if (this.Header.RootCell.Bounds.Contains(p))
        {
          input = this.Header.RootCell;
        }
        else if (this.Header.ColumnHeader.Bounds.Contains(p))
        {
          this.GetIndicesOfFirstAndLastVisibleColumn(out var firstVisibleIndx, out var lastVisibleIndx);

          // For example, a click at x 130 with a horizontal scroll of 200 is tested at content x
          // 330.
          Point p2 = new System.Drawing.Point(p.X + this.HorizontalScrollValue, p.Y);
          for (int i = firstVisibleIndx; i <= lastVisibleIndx && input == null; i++)
          {
            if (this.Columns[i].Header.Bounds.Contains(p2))
            {
              input = this.Columns[i].Header;
            }
          }
        }

        if (input == null)
        {
          this.GetIndicesOfFirstAndLastVisibleRow(out var firstVisibleIndx, out var lastVisibleIndx);

          // For the row header, we have to ignore the X coordinate (they are a little bit off),
          // otherwise every click at the row header is considered to be a *this* click.
          if (this.Header.RowHeader.Bounds.Contains(p))
          {
            Point newp2 = new System.Drawing.Point(p.X, p.Y + this.VerticalScrollValue);
            for (int i = firstVisibleIndx; i <= lastVisibleIndx && input == null; i++)
            {
              if (this.Rows[i].Header.Bounds.Contains(newp2))
              {
                input = this.Rows[i].Header;
              }
            }
          }
          if (input == null)
          {
            // For the visible cell array, we have to take care that we have additional scrolling data.
            Point p2 = new System.Drawing.Point(p.X + this.HorizontalScrollValue, p.Y + this.VerticalScrollValue);

            int firstColVis, lastColVis;
            this.GetIndicesOfFirstAndLastVisibleColumn(out firstColVis, out lastColVis);

            for (int oRow = firstVisibleIndx; oRow <= lastVisibleIndx && input == null; oRow++)
            {
              if (this.Rows[oRow].Top <= p2.Y && this.Rows[oRow].Bottom > p2.Y)
              {
                for (int oClm = firstColVis; oClm <= lastColVis && input == null; oClm++)
                {
                  if (p2.X >= this.Columns[oClm].Left
                    && p2.X < this.Columns[oClm].Right)
                  {
                    input = this.Rows[oRow][oClm];
                  }
                }
              }
            }
          }
        }
      }

      if (input == null && this.ClientRectangle.Contains(p))
      {
        // may happen, if client rectangle is smaller than all viewing controls
        input = this.dummyMouseInputReceiver;
      }

      return input;
    }

    /// <summary>
    /// Only repaints; layout is not recomputed here.
    /// </summary>
    private void FontProviderFontChanged(object sender, System.EventArgs e)
    {
      this.Invalidate();
    }

    /// <summary>
    /// Same choice as GetContextMenuAndPosition, but the position the cell returns is discarded.
    /// </summary>
    private ContextMenuStrip GetContextMenuKeyboard()
    {
      ContextMenuStrip result = null;

      System.Drawing.Point pointNew = new System.Drawing.Point();

      int currentRowIndex = this.GetIndexOfFocusedRow();
      int currentColIndex = this.GetIndexOfFocusedCol();

      if (currentRowIndex >= 0 && currentColIndex >= 0)
      {
        IMenuProvider mp = this.Rows[currentRowIndex][currentColIndex];
        if (mp != null)
        {
          result = mp.GetContextMenuAndPosition(out pointNew);
        }
      }

      if (result == null)
      {
        var cm = new DefaultContextMenuProvider(this);
        result = cm.GetContextMenu();
      }

      return result;
    }

    /// <summary>
    /// With at most one selected row, the element under the point supplies the menu and receives
    /// the point in content coordinates. With several selected rows, the multi-selection menu is
    /// used wherever the click was. If there is still no menu, the default menu is used.
    /// </summary>
    private ContextMenuStrip GetContextMenuMouse(System.Drawing.Point point)
    {
      ContextMenuStrip contextMenu = null;

      if (this.Rows.Count(row => row.IsSelected) <= 1)
      {
        if (this.FindMouseInputReceiver(point) is IMenuProvider mp)
        {
          // Transform to coordinate system of MultiVarArray where ContextMenu is provided by MultiVarArray.
          var clientToMVA = new System.Drawing.Point(point.X + this.HorizontalScrollValue, point.Y + this.VerticalScrollValue);
          contextMenu = mp.GetContextMenu(clientToMVA);
        }
      }
      else
      {
        var cm = new MultipleSelectionContextMenuProvider(this);
        contextMenu = cm.GetMenu();
      }

      if (contextMenu == null)
      {
        var cm = new DefaultContextMenuProvider(this);
        contextMenu = cm.GetContextMenu();
      }

      return contextMenu;
    }

    /// <summary>
    /// A user scroll closes any open editor and invalidates the content area right of the row
    /// header when the value actually moved.
    /// </summary>
    private void HorScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
      this.DeleteEditingControl();
      if (e.OldValue != e.NewValue)
      {
        base.Invalidate(new System.Drawing.Rectangle(this.Header.RowHeader.Right, this.Header.ColumnHeader.Top, this.InnerWidth, this.InnerHeight));
      }
    }

    /// <summary>
    /// Copies the value and repaints at once with Update, so every change of the value moves the
    /// content, including changes made in code.
    /// </summary>
    private void HorScrollBar_ValueChanged(object sender, System.EventArgs e)
    {
      this.HorizontalScrollValue = this.HorizontalScrollBar.Value;
      this.Invalidate();
      this.Update();
    }

    /// <summary>
    /// A hidden bar adds no offset, so the content is drawn from its origin while the bar is
    /// hidden.
    /// </summary>
    private void HorScrollBar_VisibleChanged(object sender, System.EventArgs e)
    {
      this.HorizontalScrollValue = this.HorizontalScrollBar.Visible ? this.HorizontalScrollBar.Value : 0;
    }

    private void KillMulSelStartID()
    {
      this.MulSelStartID = -1;
    }

    /// <summary>
    /// Clears preselection only on the focused row, and does nothing without one.
    /// </summary>
    private void KillPreSelection()
    {
      int rowIndx = this.GetIndexOfFocusedRow();
      if (rowIndx > -1)
      {
        this.Rows[rowIndx].IsPreSelected = false;
      }
    }

    /// <summary>
    /// Moves the focus by offset rows, clamped to the first and last row. For example, from row 2
    /// with offset -5 the focus goes to row 0, and with 10 rows and offset +20 it goes to row 9.
    /// The column focus, or the row header, is kept. Without rows nothing moves.
    /// </summary>
    private void MoveSelection(int offset)
    {
      if (offset == 0 || this.Rows.Count == 0)
      {
        return;
      }

      // With nothing focused rowIndx is -1, so offset +1 lands on row 0. With column header 2
      // focused, SelectOneDown focuses row 0, column 2.
      int rowIndx = this.GetIndexOfFocusedRow();
      int colIndx = this.GetIndexOfFocusedCol();

      int newRowIndx = rowIndx + offset;
      newRowIndx = Math.Min(newRowIndx, this.Rows.Count - 1);
      newRowIndx = Math.Max(0, newRowIndx);

      this.Rows[newRowIndx].Select();

      if (colIndx == -1)
      {
        this.Rows[newRowIndx].Header.IsFocused = true;
      }
      else
      {
        // Without columns no cell can take focus, so only the row selection changes.
        if (this.Columns.Count > 0)
        {
          int newColIndx = Math.Max(0, colIndx);
          this.Rows[newRowIndx][newColIndx].IsFocused = true;
        }
      }
    }

    /// <summary>
    /// A user scroll closes any open editor and invalidates the area below the column header when
    /// the value actually moved.
    /// </summary>
    private void VerticalScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
      this.DeleteEditingControl();
      if (e.OldValue != e.NewValue)
      {
        base.Invalidate(new System.Drawing.Rectangle(this.Header.RowHeader.Left, this.Header.ColumnHeader.Bottom, this.InnerWidth, this.InnerHeight));
      }
    }

    /// <summary>
    /// Unlike the horizontal handler, this also deletes the editor on every value change, including
    /// changes made in code, before copying the value and repainting at once.
    /// </summary>
    private void VerticalScrollBar_ValueChanged(object sender, System.EventArgs e)
    {
      this.DeleteEditingControl();
      this.VerticalScrollValue = this.VerticalScrollBar.Value;
      this.Invalidate();
      this.Update();
    }

    /// <summary>
    /// A hidden vertical bar adds no offset, so rows are drawn from the top of the content while it
    /// is hidden.
    /// </summary>
    private void VerticalScrollBar_VisibleChanged(object sender, System.EventArgs e)
    {
      this.VerticalScrollValue = this.VerticalScrollBar.Visible ? this.VerticalScrollBar.Value : 0;
    }
    #endregion Private Methods
  }
}
