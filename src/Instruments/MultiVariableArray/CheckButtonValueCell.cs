namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  using System;
  using System.Drawing;
  using System.Globalization;
  using System.Runtime.InteropServices;
  using System.Runtime.Serialization;
  using System.Windows.Forms;
  using System.Windows.Forms.VisualStyles;
  using torneTec.Common.Automation;
  using torneTec.Common.Automation.Enums;
  using torneTec.Visualization.Automation;
  using torneTec.Visualization.Automation.Internal;
  using torneTec.Visualization.PropertyGrid;

  /// <summary>
  /// Two state button value cell
  /// </summary>
  [Serializable]
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IViCheckButton))]
  [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
  public class CheckButtonValueCell : ButtonValueCell, IViCheckButton, ITwoStateButtonInternal, ICheckButtonInternal
  {
    /// <summary>
    /// The STAInvoker of this two state button.
    /// </summary>
    private readonly STAInvoker m_STAInvoker = new STAInvoker();
    private const double DefaultOffValue = 0.0;
    private const double DefaultOnValue = 1.0;

    /// <summary>
    /// The current state.
    /// </summary>
    private CheckBoxState buttonState;
    private bool keyPressed;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckButtonValueCell"/> class.
    /// </summary>
    /// <param name="owner">
    /// The owner.
    /// </param>
    /// <param name="owningRow">
    /// The owning row.
    /// </param>
    /// <param name="owningCol">
    /// The owning column.
    /// </param>
    public CheckButtonValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
      : base(owner, owningRow, owningCol)
    {
      // The cell starts in the mixed state until UpdateButtonState has compared the variable with
      // the on and off values.
      this.buttonState = CheckBoxState.MixedNormal;
      this.OnValue = new SourceConvertedValuePair2 ( DefaultOnValue, DefaultOnValue, true);
      this.OffValue = new SourceConvertedValuePair2(DefaultOffValue, DefaultOffValue, true);
      this.ButtonText = "Check";
      this.InitializeCheckButtonValueCell();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckButtonValueCell"/> class.
    /// </summary>
    /// <param name="info">
    /// The serialization info.
    /// </param>
    /// <param name="context">
    /// The serialization context.
    /// </param>
    protected CheckButtonValueCell(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // The version number chooses the stored layout. Version 3 stores the value pairs whole.
      // Version 2 stores separate source and converted doubles. Version 1 stored one double for
      // each value and uses it for both the source and the converted part. An unknown version
      // leaves OnValue and OffValue unset.
      switch (info.GetInt32("CheckButtonValueCellVersion"))
      {
        case 3:
          this.OnValue = info.GetValue<SourceConvertedValuePair2>("OnValue"); 
          this.OffValue = info.GetValue<SourceConvertedValuePair2>("OffValue");
          break;
        case 2:
          this.OnValue = new SourceConvertedValuePair2(info.GetDouble("OnValueSource"), info.GetDouble("OnValueConverted"), true);
          this.OffValue = new SourceConvertedValuePair2(info.GetDouble("OffValueSource"), info.GetDouble("OffValueConverted"), true);
          break;
        case 1:
          this.OnValue = new SourceConvertedValuePair2(info.GetDouble("OnValue"), info.GetDouble("OnValue"), true, true);
          this.OffValue = new SourceConvertedValuePair2(info.GetDouble("OffValue"), info.GetDouble("OffValue"), true, true);
          break;
      }
    }

    /// <summary>
    /// Gets the cell type
    /// </summary>
    public override ValueCellTypes CellType
    {
      get { return ValueCellTypes.CheckButton; }
    }

    /// <summary>
    /// Gets the off value of this cell.
    /// </summary>
    [SortOrder(-2)]
    [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_CHECKBUTTON_OFFVALUE")]
    [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_CHECKBUTTON_OFFVALUE")]
    [HelpID(503332871)]
    [EditControlCell(typeof(NumericCellButtonControl))]
    [OwnerDrawCell(typeof(NumericButtonCell))]
    public SourceConvertedValuePair2 OffValue { get; }

    /// <summary>
    /// Gets the on value of this cell.
    /// </summary>
    [SortOrder(-1)]
    [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_CHECKBUTTON_ONVALUE")]
    [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_CHECKBUTTON_ONVALUE")]
    [HelpID(503332870)]
    [EditControlCell(typeof(NumericCellButtonControl))]
    [OwnerDrawCell(typeof(NumericButtonCell))]
    public SourceConvertedValuePair2 OnValue { get; }

    /// <summary>
    /// Gets the preferred height for this cell.
    /// </summary>
    public override int PreferredHeight
    {
      get
      {
        if (VariableArray.FontProvider.ControlCaptionFont == null)
        {
          return 10;
        }

        // The height is 1.5 times the caption font height. For example, a 16 px font gives 24 px.
        // With no font the height is fixed at 10.
        return (int)(VariableArray.FontProvider.ControlCaptionFont.Height * 1.5);
      }
    }

    /// <summary>
    /// Gets the width of the cell (in pixel).
    /// </summary>
    public override int PreferredWidth
    {
      get
      {
        using (Graphics g = this.VariableArray.CreateGraphics())
        {
          // The measuring area is unbounded, so the text is measured on one line at its full
          // width.
          var proposedSize = new Size(int.MaxValue, int.MaxValue);
          Size measuredText = TextRenderer.MeasureText(g, this.DisplayText, this.VariableArray.FontProvider.ControlCaptionFont, proposedSize, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
          Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, this.CheckState);
          // The width is the glyph, plus the text, plus 6 px of padding. For example, a 13 px
          // glyph and 60 px of text give 79.
          return glyphSize.Width + measuredText.Width + 6;
        }
      }
    }

    /// <summary>
    /// The explicit members below read and write the stored pairs directly, whatever the conversion
    /// mode.
    /// </summary>
    double ITwoStateButtonInternal.OffValueConverted
    {
      get { return this.OffValue.ConvertedValue; }
      set { this.OffValue.ConvertedValue = value; }
    }

    double ITwoStateButtonInternal.OffValueSource
    {
      get { return this.OffValue.SourceValue; }
      set { this.OffValue.SourceValue = value; }
    }

    double ITwoStateButtonInternal.OnValueConverted
    {
      get { return this.OnValue.ConvertedValue; }
      set { this.OnValue.ConvertedValue = value; }
    }

    double ITwoStateButtonInternal.OnValueSource
    {
      get { return this.OnValue.SourceValue; }
      set { this.OnValue.SourceValue = value; }
    }

    /// <summary>
    /// This returns or sets the off value in the variable manager's current conversion mode: the
    /// source value in Source mode, otherwise the converted value. A variable manager must be
    /// present.
    /// </summary>
    protected double CurrentOffValue 
    {
      get
      {
        if (this.VariableManager.ValueConversionMode != ValueConversionMode.Source)
          return this.OffValue.ConvertedValue;
        return this.OffValue.SourceValue;
      }
      set
      {
        if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
          this.OffValue.SourceValue = value;
        else this.OffValue.ConvertedValue = value;
      }
    }

    /// <summary>
    /// This works the same as CurrentOffValue, but for the on value.
    /// </summary>
    protected double CurrentOnValue
    {
      get
      {
        if (this.VariableManager.ValueConversionMode != ValueConversionMode.Source)
          return this.OnValue.ConvertedValue;
        return this.OnValue.SourceValue;
      }
      set
      {
        if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
          this.OnValue.SourceValue = value;
        else this.OnValue.ConvertedValue = value;
      }
    }
    
    /// <summary>
    /// Gets or sets the state of the check box.
    /// </summary>
    private CheckBoxState CheckState
    {
      get
      {
        return this.buttonState;
      }

      set
      {
        // Setting the same state again does not cause a repaint.
        if (this.buttonState == value)
        {
          return;
        }

        this.buttonState = value;
        this.Invalidate();
      }
    }

    private bool CompareValues(double value, double compareValue)
    {
      // Without a variable manager nothing can match. This makes UpdateButtonState fall through to
      // the mixed branch.
      if (this.VariableManager == null)
        return false;

      double delta;
      if (this.VariableManager.DataType == torneTec.Common.DataTypes.BaseType.Double)
      {
        // For double variables the tolerance is relative to the larger of the two values.
        // For example, comparing 2.0 with 2.0000000000000004 gives a delta of 1e-15, which is at
        // least the 4e-16 difference, so they count as equal.
        delta = 5e-16 * this.GetMaxValue(compareValue, value);
      }
      else
      {
        // For all other data types the factor is 1.5e-7. For example, comparing 100 with 100.00001
        // gives a delta of 1.5e-5, which covers the 1e-5 difference.
        delta = 1.5e-7f * this.GetMaxValue(compareValue, value);
      }

      // Math.Abs is needed because GetMaxValue can return a negative number. For -5 and -3 it
      // returns -3, so the delta would be negative without it. When both values are 0 the delta is
      // 0, so only an exact match passes.
      return Math.Abs(delta) >= Math.Abs(compareValue - value);
    }

    /// <summary>
    /// Draws the forground of the cell.
    /// </summary>
    /// <param name="e">
    /// The PaintEvenArgs.
    /// </param>
    public override void DrawEnabled(PaintEventArgs e)
    {
      this.DrawGridCell(e);

      var glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, this.CheckState);
      // The glyph is centred vertically, 2 px in from the left edge of the cell, in unscrolled
      // coordinates until the next step.
      var position = new Point(this.Bounds.Left + 2, this.Bounds.Top + (this.Bounds.Height / 2) - (glyphSize.Height / 2));

      this.VariableArray.RemoveScrollOffset(ref position);

      var cellRect = this.VariableArray.RemoveScrollOffset(this.Bounds);

      // Painting is skipped when the cell is outside the area being repainted or has collapsed to
      // zero size.
      if (!e.ClipRectangle.IntersectsWith(cellRect) || cellRect.Width <= 0 || cellRect.Height <= 0)
      {
        return;
      }

      var gs = e.Graphics.Save();
      // A square as tall as the cell, just right of it, is excluded so the drawing cannot spill
      // into it. The graphics state is saved first so Restore can undo this.
      var clipRect = new Rectangle(cellRect.Right, cellRect.Top, cellRect.Height, cellRect.Height);
      e.Graphics.ExcludeClip(clipRect);

      // The text starts after the glyph and a 4 px gap, and the width is reduced by the same
      // amount so the ellipsis still falls inside the cell.
      cellRect.X += glyphSize.Width + 4;
      cellRect.Width -= glyphSize.Width + 4;

      CheckBoxRenderer.DrawCheckBox(e.Graphics, position, this.CheckState);
      // PreserveGraphicsClipping keeps the excluded square in effect while the text is drawn.
      TextRenderer.DrawText(e.Graphics, this.DisplayText, this.VariableArray.FontProvider.ControlCaptionFont, cellRect, this.Row.ForegroundColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.VerticalCenter);

      e.Graphics.Restore(gs);
    }

    /// <summary>
    /// Excludes the clip region of the owning variable array from the graphics context.
    /// </summary>
    /// <param name="g">The graphics context.</param>
    public override void ExcludeClipRegion(Graphics g)
    {
      this.ExcludeCellBaseClipRegion(g);
    }

    /// <summary>
    /// Gets the display name for this cell.
    /// </summary>
    /// <returns>The display name for this cell</returns>
    public override string GetDisplayName()
    {
      return Properties.Resources.CheckButton;
    }

    /// <summary>
    /// Gets the maximum value.
    /// </summary>
    /// <param name="value1">
    /// The first value.
    /// </param>
    /// <param name="value2">
    /// The second value.
    /// </param>
    /// <returns>
    /// The maximum value.
    /// </returns>
    private double GetMaxValue(double value1, double value2)
    {
      // When the values are equal, or either is NaN, value1 is returned.
      double maxValue = value1;

      if (value1.CompareTo(value2) < 0)
      {
        maxValue = value2;
      }

      return maxValue;
    }

    /// <summary>
    /// ISerializable implementation
    /// </summary>
    /// <param name="info">
    /// The serialization info.
    /// </param>
    /// <param name="context">
    /// The serialization context.
    /// </param>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      // This number must match the newest case in the deserialization constructor. Raise it there
      // as well if the stored fields change.
      info.AddValue("CheckButtonValueCellVersion", 3);
      info.AddValue(nameof(OnValue), this.OnValue);
      info.AddValue(nameof(OffValue), this.OffValue);
    }

    /// <summary>
    /// Implements the ISerializable interface and is called back by the deserialization event when deserialization is complete.
    /// </summary>
    /// <param name="sender">The source of the deserialization event.</param>
    public override void OnDeserialization(object sender)
    {
      // The event handlers and variable manager on the value pairs are not restored by
      // deserialization. They are attached here once the base object is complete.
      base.OnDeserialization(sender);
      this.InitializeCheckButtonValueCell();
    }

    /// <summary>
    /// Is called when the cell lost the focus.
    /// </summary>
    public override void OnLostFocus()
    {
      base.OnLostFocus();

      // There is no mouse button and the position is off-cell, so the state falls back to its
      // normal or disabled form without hot or pressed.
      MouseEventArgs e = new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0);
      this.UpdateButtonState(e);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      return Properties.Resources.VARIABLEARRAY_CLASSNAME_CHECKBUTTONCELL;
    }

    /// <summary>
    /// Pushes the button up.
    /// </summary>
    internal override void PressButton()
    {
      // While a key is held, auto-repeat would call this again and again. The flag makes a held
      // key toggle only once, until OnKeyUp clears it.
      if (!this.keyPressed)
      {
        this.WriteUpValue();
        this.keyPressed = true;
      }
    }

    protected internal override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      // Clearing the flag here allows the next key press to toggle again.
      this.keyPressed = false;
    }

    /// <summary>
    /// Refresh the display of this cell.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The EventArgs.
    /// </param>
    protected override void RefreshDisplay(object sender, EventArgs e)
    {
      base.RefreshDisplay(sender, e);

      // This shows the values as "on | off" in invariant culture. For example, with the defaults
      // the text is "1 | 0".
      this.ValueText = this.CurrentOnValue.ToStringOverride(CultureInfo.InvariantCulture) + " | " + this.CurrentOffValue.ToStringOverride(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Updates the state of the button.
    /// </summary>
    /// <param name="e">
    /// The MouseEventArgs.
    /// </param>
    protected override void UpdateButtonState(MouseEventArgs e)
    {
      CheckBoxState buttonState;

      // The hot state is chosen only when the mouse position is inside the button rectangle.
      // OnLostFocus passes (-1, -1) so the hot look is cleared.
      bool isButtonRect = this.ButtonRect.Contains(e.Location);

      // Test the variable managers value to decide which image has to be drawn.
      bool is_ready = this.VisualizationState == VisualizationState.Normal;

      if (((IValueAccessAsDouble)(this.VariableManager)).IsSupported)
      {
        // The on value is tested before the off value. If both are configured to the same number,
        // the cell always shows checked.
        if (this.CompareValues(CurrentOnValue, ((IValueAccessAsDouble)(this.VariableManager)).Value))
        {
          if ( is_ready )
          {
            if (e.Button == MouseButtons.Left)
            {
              buttonState = CheckBoxState.CheckedPressed;
            }
            else
            {
              buttonState = isButtonRect ? CheckBoxState.CheckedHot : CheckBoxState.CheckedNormal;
            }
          }
          else
          {
            buttonState = CheckBoxState.CheckedDisabled;
          }
        }
        else if (this.CompareValues(CurrentOffValue, ((IValueAccessAsDouble)(this.VariableManager)).Value))
        {
          if (is_ready)
          {
            if (e.Button == MouseButtons.Left)
            {
              buttonState = CheckBoxState.UncheckedPressed;
            }
            else
            {
              buttonState = isButtonRect ? CheckBoxState.UncheckedHot : CheckBoxState.UncheckedNormal;
            }
          }
          else
          {
            buttonState = CheckBoxState.UncheckedDisabled;
          }
        }
        else // Mixed state
        {
          if (is_ready)
          {
            if (e.Button == MouseButtons.Left)
            {
              buttonState = CheckBoxState.MixedPressed;
            }
            else
            {
              buttonState = isButtonRect ? CheckBoxState.MixedHot : CheckBoxState.MixedNormal;
            }
          }
          else
          {
            buttonState = CheckBoxState.MixedDisabled;
          }
        }
      }
      else
      {
        // If the variable cannot be read as a double, the cell always shows mixed-pressed,
        // whatever the mouse does.
        buttonState = CheckBoxState.MixedPressed;
      }

      this.CheckState = buttonState;
    }

    /// <summary>
    /// Writes the up value.
    /// </summary>
    protected override void WriteUpValue()
    {
      // Nothing is written while the cell is not writable (state other than Normal) or while the
      // variable has no value. This guard also covers a missing variable manager.
      if (this.VisualizationState != VisualizationState.Normal || this.VariableManager?.Value == null )
        return;
      // The write is decided from the displayed state, not by reading the variable again. Pressing
      // a checked box writes the off value. Every other state, including mixed and the unchecked
      // states, writes the on value.
      switch (this.CheckState)
      {
        case CheckBoxState.CheckedNormal:
        case CheckBoxState.CheckedHot:
        case CheckBoxState.CheckedPressed:
        case CheckBoxState.CheckedDisabled:
          // The write and the change notification are skipped when the variable already holds the
          // target value. This stops repeated presses from raising the event again.
          if (!this.VariableManager.Value.Equals(CurrentOffValue))
          {
            this.VariableManager.Value = CurrentOffValue;
            OnValueChangeInternal(this, EventArgs.Empty);
          }

          break;
        // For all other states write up on value
        default:
          if (!this.VariableManager.Value.Equals(CurrentOnValue))
          {
            this.VariableManager.Value = CurrentOnValue;
            OnValueChangeInternal(this, EventArgs.Empty);
          }

          break;
      }
    }

    /// <summary>
    /// This wires both value pairs to this cell so that any change to a source or converted value
    /// refreshes the text and marks the array as modified. It also gives each pair this cell's
    /// variable manager. It must run after OnValue and OffValue are assigned.
    /// </summary>
    private void InitializeCheckButtonValueCell()
    {
      this.OnValue.PropertyChanged += (_, _) => { this.OnPropertyChanged(nameof(OnValue)); };
      this.OnValue.ConvertedValueChanged += this.ValueChanged;
      this.OnValue.SourceValueChanged += this.ValueChanged;
      this.OnValue.VariableManager = this.VariableManager;
      this.OffValue.PropertyChanged += (_, _) => { this.OnPropertyChanged(nameof(OffValue)); };
      this.OffValue.ConvertedValueChanged += this.ValueChanged;
      this.OffValue.SourceValueChanged += this.ValueChanged;
      this.OffValue.VariableManager = this.VariableManager;
      this.RefreshDisplay(this, EventArgs.Empty);
    }

    private void ValueChanged(double value)
    {
      // Changes made while the value is hidden neither refresh the text nor mark the array as
      // modified.
      if (this.DisplayValue)
      {
        this.RefreshDisplay(this, EventArgs.Empty);
        this.VariableArray.SetModified();
      }
    }

    #region IViCheckButton Members

    /// <summary>
    /// Gets the variable array cell type constants.
    /// </summary>
    [ComVisible(false)]
    VariableArrayCellTypeConstants IViCheckButton.CellType
    {
      get
      {
        // Automation calls made from another thread are sent through the STA invoker. The delegate
        // is bound by the name of the explicit interface accessor, so renaming the interface or
        // namespace breaks the call.
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>), this, "torneTec.Visualization.Automation.IViCheckButton.get_CellType"));
        }
        else
        {
          // The automation flag stays in effect for the whole access. An invalid object is
          // reported to COM as an exception instead of a value.
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((ICellInternal)this).CellType;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the text and state value should be displayed on the cell.
    /// </summary>
    [ComVisible(false)]
    bool IViCheckButton.DisplayValue
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViCheckButton.get_DisplayValue"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((IButtonCellBaseInternal)this).DisplayValue;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // A setter from another thread is sent through the same invoker and then runs the local
          // branch below.
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViCheckButton.set_DisplayValue"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((IButtonCellBaseInternal)this).DisplayValue = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the off value of this button converted to the data type of the variable managed by the cell.
    /// </summary>
    [ComVisible(false)]
    double IViCheckButton.OffValueConverted
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViCheckButton.get_OffValueConverted"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((ITwoStateButtonInternal)this).OffValueConverted;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViCheckButton.set_OffValueConverted"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((ITwoStateButtonInternal)this).OffValueConverted = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the offValue of this button in standardized format provided by the variables manager.
    /// </summary>
    [ComVisible(false)]
    double IViCheckButton.OffValueSource
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViCheckButton.get_OffValueSource"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((ITwoStateButtonInternal)this).OffValueSource;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViCheckButton.set_OffValueSource"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((ITwoStateButtonInternal)this).OffValueSource = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the on value of this button converted to the data type of the variable managed by the cell.
    /// </summary>
    [ComVisible(false)]
    double IViCheckButton.OnValueConverted
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViCheckButton.get_OnValueConverted"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((ITwoStateButtonInternal)this).OnValueConverted;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViCheckButton.set_OnValueConverted"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((ITwoStateButtonInternal)this).OnValueConverted = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the onValue of this button in standardized format provided by the variables manager.
    /// </summary>
    [ComVisible(false)]
    double IViCheckButton.OnValueSource
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViCheckButton.get_OnValueSource"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((ITwoStateButtonInternal)this).OnValueSource;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.Visualization.Automation.IViCheckButton.set_OnValueSource"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((ITwoStateButtonInternal)this).OnValueSource = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the text of the button faceplate.
    /// </summary>
    [ComVisible(false)]
    string IViCheckButton.Text
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          return m_STAInvoker.Call((STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViCheckButton.get_Text"));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              return ((IButtonCellBaseInternal)this).Text;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }

      set
      {
        if (m_STAInvoker.InvokeRequired)
        {
          m_STAInvoker.Call((STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViCheckButton.set_Text"), value);
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if (this.IsValid)
            {
              ((IButtonCellBaseInternal)this).Text = value;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }
    #endregion
  }
}
