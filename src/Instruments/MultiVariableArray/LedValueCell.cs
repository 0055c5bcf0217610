namespace torneTec.Visualization.Instruments.MultiVariableArray
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Design;
  using System.Runtime.InteropServices;
  using System.Runtime.Serialization;
  using System.Windows.Forms;

  using Automation;
  using Automation.Internal;
  using torneTec.Common.Automation;
  using torneTec.Common.Automation.Enums;
  using torneTec.Common.VariableAccessLib;
  using PropertyGrid;
  using PropertyGrid.Dialogs;

  using Properties;

  /// <summary>
  /// A value cell that acts as a multi-state led.
  /// <para>CM.INSTRUMENTS: VariableArrayLedCell</para>
  /// <para>AM.INSTRUMENTS: VariableArrayMultistateLedCell</para>
  /// </summary>
  [Serializable]
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IViMultistateLedCell))]
  [ClassInterface(ClassInterfaceType.None)]
  public class LedValueCell : ValueColumnElement, IViMultistateLedCell, IMultiStateLedCellInternal
  {
    private STAInvoker m_STAInvoker = new STAInvoker();

    /// <summary>
    /// Initializes a new instance of the <see cref="LedValueCell"/> class.
    /// </summary>
    /// <param name="owner">The owning variable array.</param>
    /// <param name="owningRow">The owning row.</param>
    /// <param name="owningCol">The owning column.</param>
    public LedValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol) : base(owner, owningRow, owningCol)
    {
      // The default state is created before the list and is shown first, until a refresh finds a
      // matching state.
      this.defaultState = new LedStateDefault(this);
      this.ledStates = new LedStateList(this);
      this.visibleState = this.defaultState;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LedValueCell"/> class.
    /// </summary>
    /// <param name="info">Serialization info to create the instance from.</param>
    /// <param name="context">Serialization context to create the instance from.</param>
    protected LedValueCell(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // Version 1 stored the default as a plain LedState, so its color, text and ShowText are
      // copied into a new LedStateDefault in OnDeserialization (their setters repaint through the
      // grid, which is not restored yet here). Version 2 and above store the LedStateDefault directly.
      int serVersion = info.GetInt32("LedValueCellVersion");
      this.ledStates = info.GetValue<LedStateList>("LedStates");

      // For a version below 1 no default state is read, so defaultState stays null and a later
      // refresh fails on newVisibleState.Equals.
      if(serVersion == 1)
      {
        this.version1DefaultState = info.GetValue<LedState>("DefaultState");
        this.defaultState = new LedStateDefault(this);
      }
      else if(serVersion >= 2)
      {
        this.defaultState = info.GetValue<LedStateDefault>("DefaultState");
      }


      // The visible state is not restored from the saved data; it stays the default until the next
      // RefreshDisplay evaluates the value.
      this.visibleState = this.defaultState;
    }


    #region IViMultistateLedCell

    /// <summary>
    /// Gets the type of the cell.
    /// </summary>
    VariableArrayCellTypeConstants IViMultistateLedCell.CellType
    {
      get
      {
        if(m_STAInvoker.InvokeRequired)
        {
          return this.m_STAInvoker.Call(new STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>(() => { return ((IViMultistateLedCell)this).CellType; }));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if(this.IsValid)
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
    /// Gets the default led state.
    /// </summary>
    IViDefaultLedState IViMultistateLedCell.DefaultState
    {
      get
      {
        if(m_STAInvoker.InvokeRequired)
        {
          return this.m_STAInvoker.Call(new STAInvoker.STACallWrapper<IViDefaultLedState>(() => { return ((IViMultistateLedCell)this).DefaultState; }));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if(this.IsValid)
            {
              return ((IMultiStateLedCellInternal)this).DefaultState;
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
    /// Gets the led states.
    /// </summary>
    IViLedStates IViMultistateLedCell.LedStates
    {
      get
      {
        if(m_STAInvoker.InvokeRequired)
        {
          return this.m_STAInvoker.Call(new STAInvoker.STACallWrapper<IViLedStates>(() => { return ((IViMultistateLedCell)this).LedStates; }));
        }
        else
        {
          using(new AutomationFlag(true))
          {
            if(this.IsValid)
            {
              return ((IMultiStateLedCellInternal)this).LedStates;
            }
            else
            {
              throw new COMException("Object is invalid.");
            }
          }
        }
      }
    }

    #endregion IViMultistateLedCell


    /// <summary>
    /// Gets the type of the cell.
    /// </summary>
    /// <value>
    /// The type of the cell.
    /// </value>
    public override ValueCellTypes CellType
    {
      get { return ValueCellTypes.LED; }
    }


    /// <summary>
    /// Gets the default state.
    /// </summary>
    /// <remarks>
    /// CM.INSTRUMENTS: VariableArrayLedCell.DefaultState; 
    /// AM.INSTRUMENTS: VariableArrayMultistateLedCell.DefaultState
    /// </remarks>
    [Browsable(false)]
    public LedStateDefault DefaultState
    {
      get
      {
        return this.defaultState;
      }
    }


    /// <summary>
    /// Gets the led states.
    /// </summary>
    /// <remarks>
    /// CM.INSTRUMENTS: VariableArrayLedCell.LedStates; 
    /// AM.INSTRUMENTS: VariableArrayMultistateLedCell.LedStates
    /// </remarks>
    [SortOrder(-2)]
    [TypeConverter(typeof(TypeConverter))]
    [VariableArrayDisplayName("DISPLAYNAME_LEDStates")]
    [VariableArrayDescription("DESCRIPTION_LEDStates")]
    [Editor(typeof(CollectionEditor), typeof(UITypeEditor))]
    [HelpID(503460968)]
    public LedStateList LedStates
    {
      get
      {
        return this.ledStates;
      }
    }


    /// <summary>
    /// Gets the preferred height, if cells are sized automatically.
    /// </summary>
    public override int PreferredHeight
    {
      get
      {
        return 20;
      }
    }


    /// <summary>
    /// Gets the preferred width, if cells are sized automatically.
    /// </summary>
    public override int PreferredWidth
    {
      get
      {
        // The preferred width equals the row height, which gives a square led.
        return this.Row.Height;
      }
    }


    /// <summary>
    /// Gets the default ledstate.
    /// </summary>
    IViDefaultLedState IMultiStateLedCellInternal.DefaultState
    {
      get { return this.DefaultState; }
    }


    /// <summary>
    /// Gets the led states that may be visible.
    /// </summary>
    IViLedStates IMultiStateLedCellInternal.LedStates
    {
      get { return this.LedStates; }
    }


    /// <summary>
    /// Gets the value to visualize.
    /// </summary>
    internal double Value
    {
      get
      {
        double value = 0;
        // For the bit and bit-pattern conversions the raw source value is compared rather than the
        // converted value. An unsupported access yields 0, and that 0 can still match a state
        // whose range includes 0.
        if(this.VariableManager.ConversionType == VaVariableConversionTypeConstants.VA_PHYS_VALUE_AS_BIT ||
          this.VariableManager.ConversionType == VaVariableConversionTypeConstants.VA_PHYS_VALUE_TO_BITPATTERN)
        {
          if(((IValueAccessAsDouble)this.VariableManager).IsSourceSupported)
          {
            value = ((IValueAccessAsDouble)this.VariableManager).SourceValue;
          }
        }
        else
        {
          if(((IValueAccessAsDouble)this.VariableManager).IsSupported)
          {
            value = ((IValueAccessAsDouble)this.VariableManager).Value;
          }
        }
        return value;
      }
    }


    /// <summary>
    /// Gets the led relevant conversion mode.
    /// </summary>
    protected internal ValueConversionMode LEDRelevantConversionMode
    {
      get
      {
        ValueConversionMode conversionMode = this.VariableManager.ValueConversionMode;
        // This must stay consistent with Value: for the bit conversions in converted mode, the ranges
        // are checked against the source value, so the mode reports Source.
        if(conversionMode == ValueConversionMode.Converted)
        {
          if(this.VariableManager.ConversionType == VaVariableConversionTypeConstants.VA_PHYS_VALUE_AS_BIT ||
            this.VariableManager.ConversionType == VaVariableConversionTypeConstants.VA_PHYS_VALUE_TO_BITPATTERN)
          {
            conversionMode = ValueConversionMode.Source;
          }
        }

        return conversionMode;
      }
    }

    /// <summary>
    /// Draws this element into the target graphics.
    /// </summary>
    public override void DrawEnabled(PaintEventArgs e)
    {
      base.DrawEnabled(e);

      Rectangle rectangle = this.Bounds;
      this.RemoveScrollOffset(ref rectangle);

      // Check, if we have a valid paint area.
      if(!e.ClipRectangle.IntersectsWith(rectangle) || rectangle.Width <= 0 || rectangle.Height <= 0)
      {
        return;
      }

      // A disabled cell draws only the base background and no led.
      if(this.VisualizationState != VisualizationState.Disabled && this.visibleState != null)
      {
        this.visibleState.Draw(e, rectangle);
      }
    }


    /// <summary>
    /// Gets the display name of the class type.
    /// </summary>
    ///
    /// <returns>Display name string.</returns>
    public override string GetDisplayName()
    {
      return Resources.DISPLAYNAME_LEDStates;
    }


    #region ISerializable

    /// <summary>
    /// Populates a SerializationInfo with the data needed to serialize the target object.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);

      info.AddValue("LedValueCellVersion", 2);
      info.AddValue("LedStates", this.ledStates);
      info.AddValue("DefaultState", this.defaultState);
    }

    /// <summary>
    /// Takes over the default state of a version 1 stream once the whole graph is restored.
    /// </summary>
    public override void OnDeserialization(object sender)
    {
      if (this.version1DefaultState is not null)
      {
        this.defaultState.Color = this.version1DefaultState.Color;
        this.defaultState.ShowText = this.version1DefaultState.ShowText;
        this.defaultState.Text = this.version1DefaultState.Text;
        this.version1DefaultState = null;
      }

      base.OnDeserialization(sender);
    }

    #endregion ISerializable


    /// <summary>
    /// Returns a string that represents this instance.
    /// </summary>
    ///
    /// <returns>
    /// A <see cref="T:System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return Resources.VARIABLEARRAY_CLASSNAME_LEDCELL;
    }

    /// <summary>
    /// Handles state events.
    /// </summary>
    /// <param name="ledState">The led state that has changed.</param>
    internal void StatePropertyChanged(object ledState)
    {
      this.RefreshDisplay(this, EventArgs.Empty);
    }

    /// <summary>
    /// Property changed callback.
    /// </summary>
    protected override void RefreshDisplay(object sender, EventArgs e)
    {
      base.RefreshDisplay(sender, e);

      LedState matchingState = null;

      // Without an available value, or with no matching range, the default state is shown.
      IDrawingItem newVisibleState = this.defaultState;

      if(this.VariableManager.ValueAvailable)
      {
        // The loop stops at the first match, so list order decides which state wins when ranges
        // overlap. Value is re-read for each state.
        for(int i = 0; matchingState == null && i < this.ledStates.Count; i++)
        {
          if(this.ledStates[i].IsValueInRange(this.Value, this.LEDRelevantConversionMode))
          {
            matchingState = this.ledStates[i];
          }
        }


        if(matchingState != null)
        {
          newVisibleState = matchingState;
        }
      }

      // When the visible state is unchanged, the cell skips the repaint and raises no value-change
      // event.
      if(newVisibleState.Equals(this.visibleState))
      {
        return;
      }

      this.visibleState = newVisibleState;
      this.Invalidate();

      // The value-change event is raised only for changes that did not come from automation calls,
      // which set the automation flag.
      if(!torneTec.Common.Automation.AutomationFlag.IsAutomated)
      {
        this.OnValueChangeInternal(this, EventArgs.Empty);
      }
    }

    #region Private

    private readonly LedStateDefault defaultState;
    [NonSerialized]
    private LedState version1DefaultState;
    private readonly LedStateList ledStates;
    private IDrawingItem visibleState;

    #endregion Private

  }
}
