using System;

using torneTec.Common.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// The numeric values may be stored in saved settings, so changing them would change how stored
    /// cell types load.
    /// </summary>
    public enum ValueCellTypes
    {
        Alphanumeric = 0,
        Bitfield = 1,
        LED = 2,
        Bar = 3,
        Slider = 4,
        CheckButton = 5,
        PushButton = 6,
        OnOffButton = 7,
        SelectionBox = 8,
        Display = 9
    }

    /// <summary>
    /// Numbering starts at 1, so a zero value is none of the column types.
    /// </summary>
    public enum ColumnTypes
    {
        Value = 1,
        Indicator = 2,
        Label = 3,
        MinMax = 4,
        RangeCheck = 5,
    }

    public enum RefPageIndicatorState
    {
        Off = 0,
        Enabled = 1,
        Forced = 2
    }

    /// <summary>
    /// Numeric values are fixed; Off must stay 0 so an uninitialised field, including after
    /// deserialization before InitIndicatorCell runs, means no proposed-value icon.
    /// </summary>
    public enum ProposedCalibrationState
    {
        Off = 0,
        ActiveUnchanged = 1,
        ActiveChanged = 2,
    }

    /// <summary>
    /// Hit results combine bit values; a point on a splitter corner can set two splitter bits
    /// together.
    /// </summary>
    [Flags]
    public enum CellHitTypes
    {
        None = 0,
        SplitterTop = 1,
        SplitterBottom = 2,
        SplitterLeft = 4,
        SplitterRight = 8,
        Content = 16,
        SplitterLeftHeader = 32,
        SplitterTopHeader = 64
    }

    /// <summary>
    /// Only one splitter moves at a time, so these are sequential values, not flags like
    /// CellHitTypes.
    /// </summary>
    public enum CellStates
    {
        None = 0,
        MovingSplitterTop = 1,
        MovingSplitterBottom = 2,
        MovingSplitterLeft = 3,
        MovingSplitterRight = 4,
        MovingSplitterTopHeader = 5,
        MovingSplitterLeftHeader = 6,
    }

    /// <summary>
    /// Defines the mode of the variable name header settings in the multi variable array instrument.
    /// </summary>
    public enum HeaderSettings
    {
        /// <summary>
        /// Use the global settings of the multi variable array instrument for the variable header settings.
        /// </summary>
        [LocalizableEnumDescription(nameof(Properties.Resources.HeaderSettingsUseGlobalSettings), "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", nameof(StringResources.VariableArray))]
        UseGlobalSettings = 0,
        /// <summary>
        /// Set the HeaderVisible property of the associated VariableNameControl to True for all contained VariableRows. This option overwrites the HeaderVisible
        /// setting of the corresponding VariableRow.
        /// </summary>
        [LocalizableEnumDescription(nameof(Properties.Resources.HeaderSettingsVisibleWithVariableSettings), "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", nameof(StringResources.VariableArray))]
        VisibleWithVariableSettings = 1,
        /// <summary>
        /// Set the HeaderVisible property of the associated VariableNameControl to True for all contained VariableRows and ignore the corresponding value in the VariableRow.
        /// </summary>
        [LocalizableEnumDescription(nameof(Properties.Resources.HeaderSettingsVisibleWithoutVariableSettings), "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", nameof(StringResources.VariableArray))]
        VisibleWithoutVariableSettings = 2,
        /// <summary>
        /// Set the HeaderVisible property of the associated VariableNameControl to False for all contained VariableRows and ignore the corresponding value in the VariableRow.
        /// </summary>
        [LocalizableEnumDescription(nameof(Properties.Resources.HeaderSettingsUnvisible), "torneTec.Visualization.Instruments.MultiVariableArray.Properties.Resources", nameof(StringResources.VariableArray))]
        Unvisible = 3
    }
}
