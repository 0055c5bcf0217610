using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Common;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.ScalePainterClasses;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.VariableVisualization;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  /// <summary>
  /// Base class for cells that contain a scale (i.e. cells that can display changing values)
  /// For internal usage only!
  /// </summary>
  [Serializable]
  public abstract class LinearScaleValueCell : ValueColumnElement, ISizeReceivingParentWindow, ILinearScaleCellInternal
  {
    /// <summary>
    /// Describes what area of the scale is currently overflowed
    /// </summary>
    protected enum OverflowState
    {
      /// <summary>
      /// The value is overflowed at the top of the scale
      /// </summary>
      Over = 0,
      /// <summary>
      /// The value is overflowed at the bottom of the scale
      /// </summary>
      Under = 1,
      /// <summary>
      /// There is no overflow at all
      /// </summary>
      InRange = 2
    }

    /// <summary>
    /// Custom limits chosen by the user; returned by Min/Max only while UseWeakLimits is false.
    /// </summary>
    private readonly SourceConvertedValueRange customRange;
    /// <summary>
    /// Limits taken from the variable; returned by Min/Max while UseWeakLimits is true.
    /// </summary>
    private readonly SourceConvertedValuePair2 variableRangeMaximum;
    private readonly SourceConvertedValuePair2 variableRangeMinimum;
    /// <summary>
    /// Last cell rectangle without scroll offset; the painter extent is recomputed only when this
    /// changes.
    /// </summary>
    private Rectangle currentCellRect;
    private OverflowState overflow = OverflowState.InRange;
    /// <summary>
    /// Starts at int.MaxValue so the first computed bar position always differs and raises
    /// ThumbPositionChanged.
    /// </summary>
    private int previousValuePixelPos = int.MaxValue;
    private VisualizationState linearScaleVisualizationState;
    private bool useWeakLimits = true;
    private Rectangle remainingRect;

    /// <summary>
    /// The current bounding box of the complete slidebar
    /// </summary>
    protected Rectangle CompleteSlideBar { get; private set; }
    /// <summary>
    /// Returns the current maximum limit of the scale
    /// </summary>
    protected double CurrentMax
    {
      get
      {
        // Min and Max are ordered here, so a user who enters a minimum above the maximum still
        // gets a valid range, e.g. Min 10, Max 2 gives CurrentMax 10.
        if (VariableManager.ValueConversionMode == ValueConversionMode.Source)
        {
          return Math.Max(Min.SourceValue, Max.SourceValue);
        }
        else
        {
          return Math.Max(Min.ConvertedValue, Max.ConvertedValue);
        }
      }
    }
    /// <summary>
    /// Returns the current minimum limit of the scale
    /// </summary>
    protected double CurrentMin
    {
      get
      {
        // Same ordering as CurrentMax, in the unit chosen by the value conversion mode; e.g. Min
        // 10, Max 2 gives CurrentMin 2.
        if (VariableManager.ValueConversionMode == ValueConversionMode.Source)
        {
          return Math.Min(Min.SourceValue, Max.SourceValue);
        }
        else
        {
          return Math.Min(Min.ConvertedValue, Max.ConvertedValue);
        }
      }
    }
    /// <summary>
    /// The bounding box of the valued area of the slidebar
    /// </summary>
    protected Rectangle LeftSlideBarPart { get; private set; }
    /// <summary>
    /// Gets or sets the current overflow state
    /// </summary>
    protected OverflowState Overflow
    {
      get { return overflow; }
      set
      {
        // Unchanged state returns early so no indicator area is invalidated without need.
        if (overflow == value)
        {
          return;
        }
        // The old indicator area is invalidated before the change so its triangle is erased, and
        // the new one after so it gets drawn.
        InvalidateUnderOverflowRect(overflow);
        overflow = value;
        InvalidateUnderOverflowRect(overflow);
      }
    }
    /// <summary>
    /// The bounding box of the overflow indicator
    /// </summary>
    protected virtual Rectangle OverflowRect
    {
      // Square at the right end of the slidebar, with sides as long as the bar is high.
      get { return new Rectangle(CompleteSlideBar.Right - CompleteSlideBar.Height, CompleteSlideBar.Top, CompleteSlideBar.Height, CompleteSlideBar.Height); }
    }
    /// <summary>
    /// Reference to the painter of the scale
    /// </summary>
    protected torneTec.Visualization.ScalePainterClasses.LinearScalePainter Painter { get; private set; }
    /// <summary>
    /// The bounding box of the underflow indicator 
    /// </summary>
    protected virtual Rectangle UnderflowRect
    {
      // Square at the left end of the slidebar, with sides as long as the bar is high.
      get { return new Rectangle(CompleteSlideBar.Left, CompleteSlideBar.Top, CompleteSlideBar.Height, CompleteSlideBar.Height); }
    }
    /// <summary>
    /// The value property of this cell has a value
    /// </summary>
    protected bool ValueAvailable { get; private set; }

    /// <exclude />
    protected LinearScaleValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
      : base(owner, owningRow, owningCol)
    {
      // Starts at plus or minus 1e300, both source and converted, until the user sets limits.
      customRange = new SourceConvertedValueRange(-1e+300, -1e+300, 1e+300, 1e+300, false);
      variableRangeMinimum = new SourceConvertedValuePair2(-1e+300, SyncProperty.Min, false);
      variableRangeMaximum = new SourceConvertedValuePair2(1e+300, SyncProperty.Max, false);
      // Event subscriptions and the painter are set up here; the deserialization constructor
      // leaves this to OnDeserialization.
      InitLinearScaleValueCell();
    }

    /// <exclude />
    protected LinearScaleValueCell(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      useWeakLimits = info.GetBoolean("UseWeakLimits");
      // Version 1 stored one value used for both source and converted limits; version 2 stored
      // them apart; version 3 stores the whole range object. Any other version leaves customRange
      // null.
      switch (info.GetInt32("LinearScaleValueCellVersion"))
      {
        case 1: //single min/max setting (minSource == minConverted)
        {
          customRange = new SourceConvertedValueRange(info.GetDouble("Min"), info.GetDouble("Min"), info.GetDouble("Max"), info.GetDouble("Max"), false);
          break;
        }
        case 2: //single min/max setting (minSource != minConverted)
        {
          customRange = new SourceConvertedValueRange(info.GetDouble("MinSource"), info.GetDouble("MinConverted"), info.GetDouble("MaxSource"), info.GetDouble("MaxConverted"), false);
          break;
        }
        case 3:
        {
          customRange = info.GetValue<SourceConvertedValueRange>("CustomRange");
          break;
        }
      }
      // Variable limits are not serialized and are rebuilt with the same defaults as in the normal
      // constructor.
      variableRangeMinimum = new SourceConvertedValuePair2(-1e+300, SyncProperty.Min, false);
      variableRangeMaximum = new SourceConvertedValuePair2(1e+300, SyncProperty.Max, false);
    }

    #region Properties

    /// <summary>
    /// Maximum property of the scale
    /// <para>Will be read only if <see cref="UseWeakLimits"/> is set to <c>true</c></para>
    /// </summary>
    [SortOrder(-3)]
    [DependencyInvokeBinding(nameof(UseWeakLimits), false)]
    [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SCALE_MAX")]
    [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SCALE_MAX")]
    [HelpID(503332867)]
    [PropertyIdentifier("D309ADBB-AAEF-4b2a-B067-5ED5027331D9")]
    [EditControlCell(typeof(NumericCellButtonControl))]
    [OwnerDrawCell(typeof(NumericButtonCell))]
    public SourceConvertedValuePair2 Max => UseWeakLimits ? variableRangeMaximum : customRange.Maximum;
    /// <summary>
    /// Minimum property of the scale
    /// <para>Will be read only if <see cref="UseWeakLimits"/> is set to <c>true</c></para>
    /// </summary>
    [SortOrder(-2)]
    [DependencyInvokeBinding(nameof(UseWeakLimits), false)]
    [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SCALE_MIN")]
    [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SCALE_MIN")]
    [HelpID(503332866)]
    [PropertyIdentifier("CCEB9EB1-0A17-4435-9B6E-6FDC22F0A387")]
    [EditControlCell(typeof(NumericCellButtonControl))]
    [OwnerDrawCell(typeof(NumericButtonCell))]
    public SourceConvertedValuePair2 Min => UseWeakLimits ? variableRangeMinimum : customRange.Minimum;

    /// <summary>
    /// Return the preferred height for this Scale.
    /// </summary>
    public override int PreferredHeight
    {
      get
      {
        var value = 0;
        if (Painter != null)
        {
          // Room for the painter plus one line of scale font text, measured with "0".
          value = Painter.PreferredHeight + TextRenderer.MeasureText("0", VariableArray.FontProvider.ScaleFont).Height;
        }
        return value;
      }
    }

    /// <summary>
    /// Return the preferred width for this Scale.
    /// </summary>
    public override int PreferredWidth => 100;
    /// <summary>
    /// If the variable range should be used for the minimum and maximum of the scale
    /// </summary>
    [SortOrder(-1)]
    [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SCALE_USEWEAKLIMITS")]
    [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SCALE_USEWEAKLIMITS")]
    [HelpID(503332865)]

    public bool UseWeakLimits
    {
      get { return useWeakLimits; }
      set
      {
        // Setting the same value does nothing: no painter update, no modified flag, no change
        // event.
        if (useWeakLimits != value)
        {
          useWeakLimits = value;
          // Switching the limit source changes Min and Max, so the painter limits are brought up
          // to date first.
          UpdatePainterLimits();
          VariableArray.SetModified();
          OnPropertyChanged(nameof(UseWeakLimits));
        }
      }
    }
    #endregion Properties

    #region ILinearScaleCellInternal Members
    double ILinearScaleCellInternal.MaxConverted
    {
      get => Max.ConvertedValue;
      // Setters always write to the custom range, even while the variable range is in use; the
      // getters return whichever range is active.
      set => customRange.Maximum.ConvertedValue = value;
    }
    double ILinearScaleCellInternal.MaxSource
    {
      get => Max.SourceValue;
      set => customRange.Maximum.SourceValue = value;
    }
    double ILinearScaleCellInternal.MinConverted
    {
      get => Min.ConvertedValue;
      set => customRange.Minimum.ConvertedValue = value;
    }
    double ILinearScaleCellInternal.MinSource
    {
      get => Min.SourceValue;
      set => customRange.Minimum.SourceValue = value;
    }
    bool ILinearScaleCellInternal.UseVariableRange
    {
      get { return UseWeakLimits; }
      set { UseWeakLimits = value; }
    }
    #endregion

    #region IParentWindow Members
    bool IParentWindow.Capture
    {
      get { return VariableArray.Capture; }
      set { VariableArray.Capture = value; }
    }
    Cursor IParentWindow.Cursor
    {
      get { return VariableArray.Cursor; }
      set { VariableArray.Cursor = value; }
    }
    Control IParentWindow.Parent => VariableArray;
    /// <summary>
    /// Left empty; invalidation goes through the cell's own Invalidate calls.
    /// </summary>
    void IParentWindow.Invalidate(Rectangle rect) { }
    #endregion IParentWindow Members

    /// <summary>
    /// Gets the current VisualizationState
    /// </summary>
    protected internal override VisualizationState VisualizationState => linearScaleVisualizationState;

    #region ISizeReceivingParentWindow Members

    void ISizeReceivingParentWindow.RefreshExtent()
    {
      Row.OptimizeRowHeight();
    }

    #endregion ISizeReceivingParentWindow Members

    /// <exclude />
    protected override void Dispose(bool disposing)
    {
      // Unsubscribes the handlers added in InitLinearScaleValueCell so the cell is not kept alive
      // by the font provider or variable manager.
      VariableArray.FontProvider.FontChanged -= FontProvider_FontChanged;
      VariableManager.ValueConversionModeChanged -= ValueConversionModeChanged;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Draws the slidebar and scale in enabled mode
    /// </summary>
    public override void DrawEnabled(PaintEventArgs e)
    {
      base.DrawEnabled(e);

      var currentRect = Bounds;
      // Bounds hold scrolled coordinates; painting works in client coordinates.
      VariableArray.RemoveScrollOffset(ref currentRect);

      // Nothing is drawn when the cell lies outside the clip area or has no size.
      if (!e.ClipRectangle.IntersectsWith(currentRect) || currentRect.Width <= 0 || currentRect.Height <= 0)
        return;

      //compute the extent of the painter and thereby the rectangle where the slidebar has to be drawn
      UpdatePainterExtent();

      //prepare all brushes beforhand
      Painter.Labels.Color = Row.ForegroundColor;
      Painter.Tics.Color = Row.ForegroundColor;
      Brush slideBarForeBrush = Row.IsSelected && VariableArray.IsSelectedAsMainItem ? VariableArray.BrushProvider.BitLowSelected : VariableArray.BrushProvider.BitLowUnselected; //overflow indicator does not need a visibility brush since it is always visible

      Color valueColor = Row.ForegroundColor;
      Painter.Draw(e);

      //The scale is only drawn if it has a value available
      if (ValueAvailable)
      {
        Color slideInnerColor = VariableArray.ColorProvider.BitHighUnselected;
        if (!Row.IsSelected || !VariableArray.IsSelectedAsMainItem)
        {
          // Unselected cells use a color 0.2 darker than the base fill color.
          slideInnerColor = RGBHSL.SetBrightness(slideInnerColor, slideInnerColor.GetBrightness() - 0.2); //the visibility color needs to have a slightly smaller brighness compared to the normal visibility brush color
        }
        using (Brush slideInnerBrush = new SolidBrush(slideInnerColor))
        {
          //draw left slide bar part
          e.Graphics.FillRectangle(slideInnerBrush, LeftSlideBarPart);
        }

        // The exponent text is drawn twice with clips that complement each other: outside the
        // filled part in the label color, then over the filled part in the value color.
        var graphicsState = e.Graphics.Save();
        e.Graphics.ExcludeClip(LeftSlideBarPart);
        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, Painter.Labels.Color, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, Painter.Labels.Color, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        e.Graphics.Restore(graphicsState);

        graphicsState = e.Graphics.Save();
        e.Graphics.ExcludeClip(new Rectangle(LeftSlideBarPart.Right, LeftSlideBarPart.Top, CompleteSlideBar.Width - LeftSlideBarPart.Width, LeftSlideBarPart.Height));
        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, valueColor, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, valueColor, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
        e.Graphics.Restore(graphicsState);
      }
      else
      {
        // No value available: the whole bar is hatched and its border drawn again on top.
        var hatchBorderPen = new Pen(Painter.Tics.Color);
        Brush hatchBrush = new HatchBrush(HatchStyle.BackwardDiagonal, Painter.Tics.Color, Color.Transparent);

        //fill base rect with hatches
        e.Graphics.FillRectangle(hatchBrush, CompleteSlideBar);

        //redraw border over hatched rect
        e.Graphics.DrawRectangle(hatchBorderPen, CompleteSlideBar);

        //cleanup
        hatchBrush.Dispose();
        hatchBorderPen.Dispose();

        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, Painter.Labels.Color, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        TextRenderer.DrawText(e.Graphics, Painter.Labels.ExponentString, VariableArray.FontProvider.ScaleFont, CompleteSlideBar, Painter.Labels.Color, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
      }

      //draw overflow indicator
      switch (Overflow)
      {
        case OverflowState.Over:
        {
          var overflowRect = OverflowRect;
          // Triangle pointing right at the right end of the bar.
          var overflowTriangle = new[]
          {
            new Point(overflowRect.Left, overflowRect.Top),
            new Point(overflowRect.Left, overflowRect.Bottom),
            new Point(overflowRect.Right, overflowRect.Top + (overflowRect.Height / 2))
          };
          e.Graphics.FillPolygon(slideBarForeBrush, overflowTriangle);

          break;
        }
        case OverflowState.Under:
        {
          var overflowRect = UnderflowRect;
          // Triangle pointing left at the left end of the bar.
          var overflowTriangle = new[]
          {
            new Point(overflowRect.Right, overflowRect.Top),
            new Point(overflowRect.Right, overflowRect.Bottom),
            new Point(overflowRect.Left, overflowRect.Top + (overflowRect.Height / 2))
          };
          e.Graphics.FillPolygon(slideBarForeBrush, overflowTriangle);

          break;
        }
      }
    }
    /// <summary>
    /// Gets a display name for this cell. For internal usage only!
    /// </summary>
    public override string GetDisplayName()
    {
      return torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources.ScaleRange;
    }

    /// <exclude/>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      // Version 3 writes the whole custom range; the deserialization constructor reads versions 1
      // to 3.
      info.AddValue("LinearScaleValueCellVersion", 3);
      info.AddValue("UseWeakLimits", useWeakLimits);
      info.AddValue("CustomRange", customRange);
    }

    /// <exclude/>
    public override void OnDeserialization(object sender)
    {
      base.OnDeserialization(sender);
      // The deserialization constructor does no setup, so subscriptions and the painter are
      // created here.
      InitLinearScaleValueCell();
    }

    /// <summary>
    /// Called when the slider position was changed
    /// </summary>
    /// <param name="oldPixelPos">the old slder position</param>
    /// <param name="newPixelPos">the new slider position</param>
    protected virtual void ThumbPositionChanged(int oldPixelPos, int newPixelPos)
    {
      // Spans both bar positions plus one pixel so the old and new bar ends are both redrawn.
      var toInvalidateRect = new Rectangle(Math.Min(newPixelPos, oldPixelPos),
        remainingRect.Top + 1,
        Math.Abs(newPixelPos - oldPixelPos) + 1,
        remainingRect.Height - 1);
      // Turns the client rectangle back into scrolled coordinates for Invalidate.
      var newValueRect = new Rectangle(toInvalidateRect.X + VariableArray.HorizontalScrollValue,
        toInvalidateRect.Y + VariableArray.VerticalScrollValue,
        toInvalidateRect.Width,
        toInvalidateRect.Height);
      Invalidate(newValueRect);
    }

    /// <summary>
    /// Calculates the bounding rectangles of the slidebar parts and the current over/underflow state
    /// </summary>
    protected virtual void RecalculateSlideBarRects()
    {
      // The bar and overflow state are only computed for variables that can be read as double.
      if (((IValueAccessAsDouble)VariableManager).IsSupported)
      {
        var curVal = ((IValueAccessAsDouble)VariableManager).Value;
        // Without a current value no overflow mark is shown.
        if (VariableManager.Value != null)
        {
          if (curVal < Painter.Min)
          {
            Overflow = OverflowState.Under;
          }
          else if (curVal > Painter.Max)
          {
            Overflow = OverflowState.Over;
          }
          else
          {
            Overflow = OverflowState.InRange;
          }
        }
        else
        {
          Overflow = OverflowState.InRange;
        }

        var valuePixelPos = Painter.HorizontalPositionByValue(curVal);
        // Position is kept between 0 and the right edge of the remaining area, so out-of-range
        // values give a full or empty bar.
        valuePixelPos = Math.Max(valuePixelPos, 0); //prevent negative positions
        valuePixelPos = Math.Min(valuePixelPos, remainingRect.Right); //prevent out-of-painter area positions

        if (Painter.ScaleRect.Width > 0)
        {
          // Width includes the value pixel; e.g. scale left 10 and value position 40 gives width
          // 31.
          LeftSlideBarPart = new Rectangle(Painter.ScaleRect.Left, remainingRect.Top + 1, valuePixelPos - Painter.ScaleRect.Left + 1, remainingRect.Height - 1);
          CompleteSlideBar = new Rectangle(Painter.ScaleRect.Left, remainingRect.Top + 1, Painter.ScaleRect.Width, remainingRect.Height - 1);
        }
        else
        {
          LeftSlideBarPart = default;
          CompleteSlideBar = default;
        }

        // Only a real pixel change causes an invalidation, which keeps repainting small for
        // frequent value updates.
        if (valuePixelPos != previousValuePixelPos)
        {
          // Notify pixel change
          ThumbPositionChanged(previousValuePixelPos, valuePixelPos);
          previousValuePixelPos = valuePixelPos;
        }
      }
      else
      {
        // Unreadable variables get no filled part and no overflow mark.
        LeftSlideBarPart = default;
        Overflow = OverflowState.InRange;
      }

      // The complete bar is set again here so it is also valid when the variable cannot be read as
      // double.
      CompleteSlideBar = Painter.ScaleRect.Width <= 0
        ? default
        : new Rectangle(Painter.ScaleRect.Left, remainingRect.Top + 1, Painter.ScaleRect.Width, remainingRect.Height - 1);
    }

    /// <exclude />
    protected override void RefreshDisplay(object sender, EventArgs e)
    {
      base.RefreshDisplay(sender, e);

      // A disconnected variable still counts as having a value, so the hatched bar appears only
      // for a connected variable without a value.
      var curValueDataAvailable = VariableManager.Value != null || !VariableManager.IsConnected;
      if (ValueAvailable != curValueDataAvailable)
      {
        ValueAvailable = curValueDataAvailable;
        Invalidate();
      }
      UpdatePainterLimits();
      RecalculateSlideBarRects();
      // The state is rebuilt on each refresh because it depends on the conversion mode and
      // variable characteristics.
      InitLinearScaleVisualizationState();
    }

    private void FontProvider_FontChanged(object sender, EventArgs e)
    {
      Painter.Labels.Font = VariableArray.FontProvider.ScaleFont;
    }

    private void InitLinearScaleValueCell()
    {
      InitValuePairConfigProviders();
      // The painter must exist before UpdatePainterLimits, which does nothing while it is null.
      Painter = new LinearScalePainter(this);
      VariableArray.FontProvider.FontChanged += FontProvider_FontChanged;
      VariableManager.ValueConversionModeChanged += ValueConversionModeChanged;

      Painter.Labels.Font = VariableArray.FontProvider.ScaleFont;
      // Same rule as in RefreshDisplay: a disconnected variable counts as having a value.
      ValueAvailable = VariableManager.Value != null || !VariableManager.IsConnected;
      UpdatePainterLimits();
      InitLinearScaleVisualizationState();
    }

    private void InitLinearScaleVisualizationState()
    {
      linearScaleVisualizationState = base.VisualizationState;

      if (VariableManager != null)
      {
        // Mask variables, and converted mode with unknown or multi-variable calibration
        // conversion, mark the scale invalid.
        if (VariableManager.VariableCharacteristics == VaVariableCharacteristicsConstants.vcMask)
        {
          linearScaleVisualizationState = VisualizationState.Invalid;
        }
        else
          if ((VariableManager.ConversionType == VaVariableConversionTypeConstants.Unknown ||
               VariableManager.ConversionType == VaVariableConversionTypeConstants.MultiVarCalibration) &&
                VariableManager.ValueConversionMode == ValueConversionMode.Converted)
        {
          linearScaleVisualizationState = VisualizationState.Invalid;
        }
      }
    }

    private void InitValuePairConfigProviders()
    {
      // Changes to either range are raised as "Min" and "Max", whichever range is active.
      variableRangeMinimum.PropertyChanged += (_, _) => OnPropertyChanged("Min");
      variableRangeMinimum.SourceValueChanged += val =>
      {
        // Update the border limit of the Painter 
        UpdatePainterLimits();
      };
      variableRangeMinimum.VariableManager = VariableManager;

      variableRangeMaximum.PropertyChanged += (_, _) => OnPropertyChanged("Max");
      variableRangeMaximum.SourceValueChanged += val =>
      {
        // Update the border limit of the Painter 
        UpdatePainterLimits();
      };
      variableRangeMaximum.VariableManager = VariableManager;

      customRange.Minimum.PropertyChanged += (_, _) => OnPropertyChanged("Min");
      customRange.Maximum.PropertyChanged += (_, _) => OnPropertyChanged("Max");
      customRange.MaximumSourceValueChanged += val => UpdatePainterLimits();
      customRange.MaximumConvertedValueChanged += val => UpdatePainterLimits();
      customRange.MinimumSourceValueChanged += val => UpdatePainterLimits();
      customRange.MinimumConvertedValueChanged += val => UpdatePainterLimits();
      customRange.VariableManager = VariableManager;
    }

    private void InvalidateUnderOverflowRect(OverflowState invalidState)
    {
      switch (invalidState)
      {
        case OverflowState.Over:
          var oFRect = OverflowRect;
          // The overflow area, like the underflow area, is invalidated with the scroll offset
          // added.
          Invalidate(new Rectangle(oFRect.Left + VariableArray.HorizontalScrollValue, oFRect.Top + VariableArray.VerticalScrollValue, oFRect.Width, oFRect.Height));
          break;
        case OverflowState.Under:
          var uFRect = UnderflowRect;
          Invalidate(new Rectangle(uFRect.Left + VariableArray.HorizontalScrollValue, uFRect.Top + VariableArray.VerticalScrollValue, uFRect.Width, uFRect.Height));
          break;
      }
    }

    /// <summary>
    /// Calculates the current extent of the scale
    /// </summary>
    private void UpdatePainterExtent()
    {
      var valueRect = Bounds;
      VariableArray.RemoveScrollOffset(ref valueRect);
      // Extent and bar rectangles are recomputed only when the cell rectangle has moved or
      // resized.
      if (currentCellRect != valueRect)
      {
        currentCellRect = valueRect;
        remainingRect = Painter.SetExtent(currentCellRect);
        RecalculateSlideBarRects();
      }
    }

    private void UpdatePainterLimits()
    {
      // Returns when limits are unchanged, so repeated refreshes cause no redraw.
      if (Painter == null || (Math.Abs(CurrentMin - Painter.Min) <= double.Epsilon && Math.Abs(CurrentMax - Painter.Max) <= double.Epsilon)) return;
      //prevent any calculations to be done after each change
      Painter.CalculationLocked = true;
      Painter.Min = CurrentMin;
      Painter.Max = CurrentMax;
      //Enable the calculation again
      Painter.CalculationLocked = false;
      // New limits move the bar position, so rectangles and overflow state are recomputed before
      // repainting.
      RecalculateSlideBarRects();
      Invalidate();
    }
  }
}
