/*
 * Acts as the property-grid front end of a VariableArrayInstrument. It exposes the focused cell
 * through a CellHolder as CellProperties and passes HeaderVisible through to the instrument. The
 * hidden IsCellConfigurable and IsHeaderEnabled properties are named in DependencyInvokeBinding
 * attributes on those two properties. The constructor subscribes to the instrument's events and
 * Dispose unsubscribes: cell-type changes refresh the holder, focused-element changes announce
 * CellProperties so the grid reads it again, and header changes announce HeaderVisible.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {
  using System;
  using PropertyGrid;
  using System.ComponentModel;

  public
  class QuickAccessVariableArray: QuickAccessBase {
    public
    QuickAccessVariableArray(InstrumentRoot owner):
    base(owner) {
      // The constructor casts Instrument directly, so an owner whose instrument is not a
      // VariableArrayInstrument fails here. The holder is created before the events are attached,
      // so no handler can run against a null holder.
      m_CellHolder =
        new CellHolder(((VariableArrayInstrument)Instrument).VariableRowArray);
      RegisterEvents();
    }

    [LocalizableDescription("VARIABLEARRAY_DESCRIPTION_CELLPROPERTIES",
     "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources",
       "VariableArray")]
    [DependencyInvokeBinding("IsCellConfigurable", true)]
    [LocalizableDisplayName("VARIABLEARRAY_DISPLAYNAME_CELLPROPERTIES",
     "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources",
       "VariableArray")]
    [ExtendedPropertyGrid]
    [SortOrder(68)]
    [HelpID(503332926)]
    public
    object
    CellProperties {
      get {
        // Each read refreshes the holder from the current focus, and the holder raises
        // ObjectChanged on every read because its setter always does.
        UpdateCellHolder();
        return m_CellHolder;
      }
    }

    [LocalizableDisplayName("VARIABLEARRAY_DISPLAYNAME_HEADERVISIBLE",
     "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources",
       "VariableArray")]
    [SortOrder(69)]
    [LocalizableDescription("VARIABLEARRAY_DESCRIPTION_HEADERVISIBLE",
     "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources",
       "VariableArray")]
    [DependencyInvokeBinding("IsHeaderEnabled", true)]
    [HelpID(503332927)]
    [PropertySynchronization("81DD84D0-1D58-46ff-8CDB-E39FD446758E")]
    public
    bool
    HeaderVisible {
      get {
        return ((VariableArrayInstrument)Instrument).HeaderVisible;
      }
      set {
        ((VariableArrayInstrument)Instrument).HeaderVisible = value;
      }
    }

    /// <summary>
    /// Indicates whether the property <see cref="CellProperties"/> is configurable resp. returns
    /// valid values.
    /// </summary>
    [Browsable(false)]
    public
    bool
    IsCellConfigurable {
      get {
        // Reads the holder without refreshing it, so the answer reflects the cell as of the last
        // refresh.
        return m_CellHolder.IsConfigurable();
      }
    }

    [Browsable(false)]
    public
    bool
    IsHeaderEnabled {
      get {
        return ((VariableArrayInstrument)Instrument).UseCustomHeaderVisibility;
      }
    }

    public override
    void
    Dispose() {
      base.Dispose();
      UnregisterEvents();
    }

    void
    OnFocusedCellTypeChanged(object sender, EventArgs e) {
      // The holder's setter already raises ObjectChanged, so this handler makes the holder raise
      // it twice.
      UpdateCellHolder();
      m_CellHolder.OnObjectChanged();
    }

    void
    OnFocusedElementChanged(object sender, EventArgs e) {
      // The string must match the property name exactly for the notification to refer to
      // CellProperties.
      OnNotifyPropertyChanged("CellProperties");
    }

    void
    OnHeaderVisibleChanged(bool newValue) {
      OnNotifyPropertyChanged("HeaderVisible");
    }

    void
    RegisterEvents() {
      VariableArrayInstrument vA = Instrument as VariableArrayInstrument;
      if (vA != null) {
        vA.VariableRowArray.FocusedCellTypeChanged +=
          OnFocusedCellTypeChanged;
        vA.HeaderVisibleChanged += OnHeaderVisibleChanged;
        vA.VariableRowArray.FocusedElementChanged += OnFocusedElementChanged;
      }
    }

    void
    UnregisterEvents() {
      VariableArrayInstrument vA = Instrument as VariableArrayInstrument;
      if (vA != null) {
        vA.VariableRowArray.FocusedCellTypeChanged -=
          OnFocusedCellTypeChanged;
        vA.HeaderVisibleChanged -= OnHeaderVisibleChanged;
        vA.VariableRowArray.FocusedElementChanged -= OnFocusedElementChanged;
      }
    }

    void
    UpdateCellHolder() {
      CellBase cell = null;
      VariableArrayInstrument vA = Instrument as VariableArrayInstrument;
      if (vA != null) {
        // A focused element that is not a CellBase, or a missing instrument, stores null, and the
        // holder then reports no display name and not configurable.
        cell = vA.VariableRowArray.FocusedElement as CellBase;
      }
      m_CellHolder.FocusedCellInternal = cell;
    }

    private readonly CellHolder m_CellHolder;
  }
}
