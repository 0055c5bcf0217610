namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Windows.Automation.Provider;
    using System.Windows.Forms;
    using torneTec.Common;
    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Enums;
    using torneTec.Common.Interop.Win32Native;
    using torneTec.Common.Keyboard;
    using torneTec.Common.UndoService;
    using torneTec.Common.VariableAccessLib;
    using torneTec.Visualization.Automation;
    using torneTec.Visualization.Automation.Internal;
    using torneTec.Visualization.Common;
    using torneTec.Visualization.DragAndDrop;
    using torneTec.Visualization.Instruments;
    using torneTec.Visualization.Instruments.Header;
    using torneTec.Visualization.Instruments.MultiVariableArray.Instrument;
    using torneTec.Visualization.Instruments.MultiVariableArray.Navigator;
    using torneTec.Visualization.Instruments.VariableVisualization;
    using torneTec.Visualization.Layouter;
    using torneTec.Visualization.Navigator;
    using torneTec.Visualization.PropertyGrid;
    using torneTec.Visualization.PropertyGrid.Dialogs;
    using torneTec.Visualization.Searching;
    using torneTec.Visualization.UIAutomation;
    using COMEvents = torneTec.Visualization.Automation.COMEvents;

    /// <summary>
    /// VariableArray Instrument Class
    /// </summary>
    [Serializable]
    [ComSourceInterfaces(typeof(COMEvents.IViVariableArrayInstrumentsEvents), typeof(COMEvents.IViConnectableInstrumentEvents), typeof(COMEvents.IViInstrumentCoreUserInputEvents), typeof(COMEvents.IViInstrumentCoreEvents))]
    [CLRAutomationEventInterface(typeof(IViVariableArrayInstrumentsEvents))]
    [InstrumentAttributes(typeof(VariableArrayInstrument), NeedsOwnLayout = false, DefaultPositionX = 0, DefaultPositionY = 0, RequiredArrayInstrument = null, SupportsBitVariables = true, SupportsIncrements = true, CanRead = true, CanWrite = true, MaxConnections = -1, Hidden = false, DefaultWidth = 400, DefaultHeight = 190, Icon = typeof(VariableArrayIcon), Name = "VariableArrayInstrument", DisplayNameResourceKey = "INSTRUMENT_DISPLAYNAME_VariableArrayInstrument", DescriptionResourceKey = "INSTRUMENT_DESCRIPTION_VariableArrayInstrument", UniqName = "Variable Array")]
    [SupportedDataType(DSTEnumSupportedDataType.PropertyTexts, DSTEnumSupportedDataType.HeaderTexts)]
    [VariableCharacteristic(VaVariableCharacteristicsConstants.vcNumericalVariable, VaVariableCharacteristicsConstants.vcBitVariable, VaVariableCharacteristicsConstants.vcElement, VaVariableCharacteristicsConstants.vcString, VaVariableCharacteristicsConstants.vcEnumeration, VaVariableCharacteristicsConstants.vcEnumerator, VaVariableCharacteristicsConstants.vcList, VaVariableCharacteristicsConstants.vcInvalid)]
    [SupportedSearchCriteria(typeof(SearchCriterionFullText), typeof(SearchCriterionInstrumentName), typeof(SearchCriterionVariableName), typeof(SearchCriterionUnconnected), typeof(SearchCriterionInvalidConnection), typeof(SearchCriterionUnresolvedMapping))]
    [SupportedDisplayFormats(true, true, true)]
    [HelpID(503332917)]
    [TypeConverter(typeof(VariableArrayTypeConverter))]
    [AssignPropertiesDescriptor(typeof(VariableArrayInstrumentAssignPropertiesDescriptor))]
    [InstrumentSupportsConverted(SupportsConverted = true, SupportsConvertedForVerbalConversion = true, SupportsConvertedForMultiConversion = true)]
    [ConversionTableSupport(SupportsSortedRepresentation = true)]
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IViVariableArrayInstrument))]
    public class VariableArrayInstrument : ConnectableInstrument, IViVariableArrayInstrumentsEvents, IViVariableArrayInstrument, IVariableArrayInstrumentInternal, IGlobalFontAccess, IRequiredExtentReceiver, IConfigurationProvider, ISupportsHeaderInternal, IValidationCheckProvider
    {
        #region Constants
        /// <summary>
        /// The milliseconds for auto-scrolling delay.
        /// </summary>
        private const int AutoScrollDelay = 100;

        /// <summary>
        /// The outer window message to cancel a mode, e.g. mouse dragging.
        /// </summary>
        private const int WindowMessageCancelmode = 31;

        /// <summary>
        /// The outer window message to inform a window that it loses the input focus.
        /// </summary>
        private const int WindowMessageKillFocus = 0x0008;

        /// <summary>
        /// The outer window message for the event of turning the mouse wheel.
        /// </summary>
        private const int WindowMessageMouseWheel = 0x020A;

        /// <summary>
        /// The window message for a pressed key.
        /// </summary>
        private const int WindowMessageKeyDown = 0x0100;

        /// <summary>
        /// The window message for a translated character.
        /// </summary>
        private const int WindowMessageChar = 0x0102;

        /// <summary>
        /// The window message for a pressed system key.
        /// </summary>
        private const int WindowMessageSysKeyDown = 0x0104;
        #endregion

        #region Fields
        /// <summary>
        /// The active variable adapter events.
        /// </summary>
        private IVariableAdapterEvents activeVariableAdapterEvents;

        /// <summary>
        /// The active variable manager events
        /// </summary>
        private IVariableManagerEvents activeVariableManagerEvents;

        /// <summary>
        /// The array connection object.
        /// </summary>
        private VariableArrayConnectionObject arrayConnectionObject;

        /// <summary>
        /// This variable indicates whether the default columns are created or not.
        /// </summary>
        private bool defaultColumnsCreated;

        /// <summary>
        /// This field is set when the property grid sets prevent of object changed event and the prevent is unset.
        /// In this case, the <see cref="VariableArrayInstrument.OnObjectChanged"/> is called just after the prevent is unset.
        /// </summary>
        private bool fireObjectChangedAfterPreventing;

        /// <summary>
        /// The header automation wrapper.
        /// </summary>
        private HeaderAutomationWrapper headerAutomationWrapper;

        /// <summary>
        /// The cell displays the conversion mode.
        /// </summary>
        private ITextCell headerCellConversionMode;

        /// <summary>
        /// The cell displays the variable description.
        /// </summary>
        private ITextCell headerCellDescription;

        /// <summary>
        /// The cell displays the increments.
        /// </summary>
        private ITextCell headerCellIncrements;

        /// <summary>
        /// The cell displays the variable name.
        /// </summary>
        private ITextCell headerCellInstrumentName;

        /// <summary>
        /// The cell displays the range.
        /// </summary>
        private ITextCell headerCellRange;

        /// <summary>
        /// The cell displays the unit.
        /// </summary>
        private ITextCell headerCellUnit;

        /// <summary>
        /// The cell displays the variable name.
        /// </summary>
        private ITextCell headerCellVariableName;

        /// <summary>
        /// This variable indicates that the header is new or converted from old version.
        /// </summary>
        private bool newHeader;

        /// <summary>
        /// The font of cell NumericOutput.
        /// </summary>
        private NumericOutputFontWrapper numericOutputFontWrapper;

        /// <summary>
        /// This variable indicates that the <see cref="ColumnHeaderHeight"/>, <see cref="RowHeaderWidth"/> are changed
        /// or dragged and the changing is unfinished. It's set to <c>true</c> when the Script call sets the height or width
        /// or when the instrument is being resized. Prevent the <see cref="ObjectChanged"/> raised for Script call or resizing false.
        /// It can be set together with <see cref="PreventObjectChangedEvent"/>.
        /// </summary>
        private bool preventObjectChangedEvent;

        /// <summary>
        /// The font of text cells and the header.
        /// </summary>
        private TextFontWrapper textFontWrapper;

        /// <summary>
        /// The timer for auto-scrolling.
        /// </summary>
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// The custom header text.
        /// </summary>
        private string customHeaderText;

        /// <summary>
        /// The drag drop manager.
        /// </summary>
        private DragDropManager dragDropManager;

        /// <summary>
        /// The invoker which marshals automation calls into the STA thread.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The mouse position at the start of auto-scrolling.
        /// </summary>
        private Point autoScrollStartPosition = Point.Empty;

        /// <summary>
        /// Indicates whether the variable information is displayed in the header.
        /// </summary>
        private bool displayVarInfo = true;

        /// <summary>
        /// Indicates whether the header is visible.
        /// </summary>
        private bool headerVisible = true;

        /// <summary>
        /// The color of the lines between columns.
        /// </summary>
        private Color seperatorColor = SystemColors.ControlDark;
        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableArrayInstrument"/> class.
        /// </summary>
        public VariableArrayInstrument()
        {
            this.AlternatingRowColors = new AlternatingRowColors(this);
            this.AutoScrollEnabled = true;

            // InitVariableArrayNew builds the grid and header that InitVariableArrayInstrument
            // hooks into, so it must run first.
            this.InitVariableArrayNew();
            this.InitVariableArrayInstrument();
        }

        /// <summary>
        /// Initializes a new instance of the VariableArrayInstrument instance.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected VariableArrayInstrument(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            // The version decides which fields exist. Alternating colors and separator color were
            // added in version 2, and the custom header text in version 3. GetObjectData always
            // writes 3.
            int version = info.GetInt32("VariableArrayInstrumentVersion");

            this.AutoScrollEnabled = true;

            this.VariableRowArray = info.GetValue<VariableRowArray>("MultiVariableArray");
            this.Header = info.GetValue<InstrumentHeader>("InstrumentHeader");
            this.headerCellInstrumentName = info.GetValue<ITextCell>("HeaderCellInstrumentName");
            this.headerCellRange = info.GetValue<ITextCell>("HeaderCellRange");
            this.headerCellConversionMode = info.GetValue<ITextCell>("HeaderCellConversionMode");
            this.headerCellIncrements = info.GetValue<ITextCell>("HeaderCellIncrements");
            this.headerCellDescription = info.GetValue<ITextCell>("HeaderCellDescription");
            this.headerCellVariableName = info.GetValue<ITextCell>("HeaderCellVariableName");
            this.headerCellUnit = info.GetValue<ITextCell>("HeaderCellUnit");
            // A loaded instrument already has its columns, so the default columns must not be
            // added again.
            this.defaultColumnsCreated = true;
            this.displayVarInfo = info.GetBoolean("DisplayVarInfo");
            this.headerVisible = info.GetBoolean("HeaderVisible");

            this.textFontWrapper = new TextFontWrapper(this, info.GetValue<Font>("TextFont"));
            this.numericOutputFontWrapper = new NumericOutputFontWrapper(this, info.GetValue<Font>("NumericOutputFont"));

            // The grid must point back to this instrument before any setter below raises change
            // notifications.
            this.VariableRowArray.Instrument = this;

            if (version > 1)
            {
                this.AlternatingRowColors = info.GetValue<AlternatingRowColors>("AlternatingRowColors");
                this.SeperatorColor = info.GetValue<Color>("SeperatorColor");

                if (version > 2)
                {
                    this.CustomHeaderText = info.GetString("CustomHeaderText");
                }
            }
            else
            {
                // Streams older than version 2 have no stored colors, so defaults are used.
                this.AlternatingRowColors = new AlternatingRowColors(this);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The event raised before a value of a row is changed.
        /// </summary>
        public event IVariableArrayInstrumentsEvents_BeginValueChange_EventHandler BeginValueChange;

        /// <summary>
        /// The event raised after a connection was added.
        /// </summary>
        public event IConnectableInstrumentEvents_ConnectionAdded_EventHandler ConnectionAdded
        {
            add
            {
                ((IViConnectableInstrumentEvents)this).ConnectionAdded += value;
            }

            remove
            {
                ((IViConnectableInstrumentEvents)this).ConnectionAdded -= value;
            }
        }

        /// <summary>
        /// The event raised before a connection is added.
        /// </summary>
        public event IConnectableInstrumentEvents_ConnectionAdding_EventHandler ConnectionAdding
        {
            add
            {
                ((IViConnectableInstrumentEvents)this).ConnectionAdding += value;
            }

            remove
            {
                ((IViConnectableInstrumentEvents)this).ConnectionAdding -= value;
            }
        }

        /// <summary>
        /// The event raised after a connection was deleted.
        /// </summary>
        public event IConnectableInstrumentEvents_ConnectionDeleted_EventHandler ConnectionDeleted
        {
            add
            {
                ((IViConnectableInstrumentEvents)this).ConnectionDeleted += value;
            }

            remove
            {
                ((IViConnectableInstrumentEvents)this).ConnectionDeleted -= value;
            }
        }

        /// <summary>
        /// The event raised before a connection is deleted.
        /// </summary>
        public event IConnectableInstrumentEvents_ConnectionDeleting_EventHandler ConnectionDeleting
        {
            add
            {
                ((IViConnectableInstrumentEvents)this).ConnectionDeleting += value;
            }

            remove
            {
                ((IViConnectableInstrumentEvents)this).ConnectionDeleting -= value;
            }
        }

        /// <summary>
        /// The event raised when a custom property changed.
        /// </summary>
        public event IInstrumentCoreEvents_CustomPropertyChanged_EventHandler CustomPropertyChanged
        {
            add
            {
                ((IViInstrumentCoreEvents)this).CustomPropertyChanged += value;
            }

            remove
            {
                ((IViInstrumentCoreEvents)this).CustomPropertyChanged -= value;
            }
        }

        /// <summary>
        /// The event raised before the instrument is deleted.
        /// </summary>
        public event IInstrumentCoreEvents_Deleting_EventHandler Deleting
        {
            add
            {
                ((IViInstrumentCoreEvents)this).Deleting += value;
            }

            remove
            {
                ((IViInstrumentCoreEvents)this).Deleting -= value;
            }
        }

        /// <summary>
        /// The event raised after a value change of a row is finished.
        /// </summary>
        public event IVariableArrayInstrumentsEvents_EndValueChange_EventHandler EndValueChange;

        /// <summary>
        /// The event raised when a key is pressed down.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_KeyDown_EventHandler KeyDown
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyDown += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyDown -= value;
            }
        }

        /// <summary>
        /// The event raised when a key is pressed.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_KeyPress_EventHandler KeyPress
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyPress += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyPress -= value;
            }
        }

        /// <summary>
        /// The event raised when a key is released.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_KeyUp_EventHandler KeyUp
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyUp += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).KeyUp -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse is clicked.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseClick_EventHandler MouseClick
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseClick += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseClick -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse is double clicked.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseDoubleClick_EventHandler MouseDoubleClick
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseDoubleClick += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseDoubleClick -= value;
            }
        }

        /// <summary>
        /// The event raised when a mouse button is pressed.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseDown_EventHandler MouseDown
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseDown += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseDown -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse enters the instrument.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseEnter_EventHandler MouseEnter
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseEnter += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseEnter -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse hovers over the instrument.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseHover_EventHandler MouseHover
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseHover += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseHover -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse leaves the instrument.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseLeave_EventHandler MouseLeave
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseLeave += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseLeave -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse moves.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseMove_EventHandler MouseMove
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseMove += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseMove -= value;
            }
        }

        /// <summary>
        /// The event raised when a mouse button is released.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseUp_EventHandler MouseUp
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseUp += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseUp -= value;
            }
        }

        /// <summary>
        /// The event raised when the mouse wheel is turned.
        /// </summary>
        public event IInstrumentCoreUserInputEvents_MouseWheel_EventHandler MouseWheel
        {
            add
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseWheel += value;
            }

            remove
            {
                ((IViInstrumentCoreUserInputEvents)this).MouseWheel -= value;
            }
        }

        /// <summary>
        /// The event raised when the value of a row exceeds its range.
        /// </summary>
        public event IVariableArrayInstrumentsEvents_RangeExceeded_EventHandler RangeExceeded;

        /// <summary>
        /// The event raised when the selection state of a row changed.
        /// </summary>
        public event IVariableArrayInstrumentsEvents_RowSelectionStateChanged_EventHandler RowSelectionStateChanged;

        /// <summary>
        /// The event raised when the selection state of the instrument changed.
        /// </summary>
        public event IInstrumentCoreEvents_SelectionStateChanged_EventHandler SelectionStateChanged
        {
            add
            {
                ((IViInstrumentCoreEvents)this).SelectionStateChanged += value;
            }

            remove
            {
                ((IViInstrumentCoreEvents)this).SelectionStateChanged -= value;
            }
        }

        /// <summary>
        /// The event raised when the valid state of the instrument changed.
        /// </summary>
        public event IConnectableInstrumentEvents_ValidStateChanged_EventHandler ValidStateChanged
        {
            add
            {
                ((IViConnectableInstrumentEvents)this).ValidStateChanged += value;
            }

            remove
            {
                ((IViConnectableInstrumentEvents)this).ValidStateChanged -= value;
            }
        }

        /// <summary>
        /// The event raised when the value of a row changed.
        /// </summary>
        public event IVariableArrayInstrumentsEvents_ValueChanged_EventHandler ValueChanged;

        /// <summary>
        /// The event raised when the property value has changed.
        /// </summary>
        public event System.EventHandler GlobalFontChanged;

        /// <summary>
        /// The event is raised when the header visible property changed.
        /// </summary>
        public event BooleanPropertyChangedEventHandler HeaderVisibleChanged;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets IsInstrumentScriptAttached ( Read-only from the customer and not saved on disk).
        /// </summary>
        [Browsable(false)]
        public override bool IsInstrumentScriptAttached => base.IsInstrumentScriptAttached || this.RangeExceeded is not null;

        /// <summary>
        /// Gets a value indicating whether automatic update of the value display shall be allowed, even if the instrument is invisible (Read-only)
        /// </summary>
        [Browsable(false)]
        public override bool AllowValueUpdateIfInvisible
        {
            get
            {
                // Min and max columns need value updates even while the instrument is hidden.
                foreach (ColumnBase column in this.VariableRowArray.Columns)
                {
                    if (column is MinMaxColumn)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the alternating rows colors.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_AlternatingRowColors")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_AlternatingRowColors")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-20)]
        [HelpID(503460195)]
        public AlternatingRowColors AlternatingRowColors { get; }

        /// <summary>
        /// Gets or sets the height in pixels of the columns' header.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_COLUMNHEADERHEIGHT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_COLUMNHEADERHEIGHT")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-1)]
        [HelpID(503332903)]
        public int ColumnHeaderHeight
        {
            get
            {
                return this.VariableRowArray.Header.ColumnHeader.Height;
            }

            set
            {
                // Values are capped at 10000 here. The internal setter also clamps to at least 0.
                int safeValue = Math.Min(10000, value);

                if (safeValue != this.VariableRowArray.Header.ColumnHeader.Height)
                {
                    this.VariableRowArray.Header.ColumnHeader.Height = safeValue;
                    this.OnPropertyChanged("ColumnHeaderHeight");
                }
            }
        }

        /// <summary>
        /// Gets or sets without prefix names, conversion modes etc.
        /// </summary>
        [Browsable(false)]
        public bool DisplayVarInfo
        {
            get
            {
                return this.displayVarInfo;
            }

            set
            {
                if (this.displayVarInfo != value)
                {
                    this.displayVarInfo = value;
                    this.UpdateHeaderDisplay();
                    this.SetModified();
                    this.OnPropertyChanged("HeaderSettings");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether Enabled (Read-only from the customer and not saved on disk)
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool enabled = false;

                // With no rows the instrument counts as enabled. Otherwise at least one row's
                // manager must be enabled.
                if (this.Rows.Count != 0)
                {
                    if (this.Rows.Any(row => ((VariableRow)row).VariableManager.Enabled))
                    {
                        enabled = true;
                    }
                }
                else
                {
                    enabled = true;
                }

                return enabled;
            }
        }

        /// <summary>
        /// Gets or sets the path name to set CustomHeader Text.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_CustomHeaderText")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_CustomHeaderText")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-6)]
        [HelpID("torneTec.Visualization.Instruments.MultiVariableArray.VariableArrayInstrument.CustomHeaderText")]
        public string CustomHeaderText
        {
            get
            {
                return this.customHeaderText;
            }

            set
            {
                // The text is stored at most 250 characters long. The header cell and the change
                // notice are updated even when the value is unchanged.
                if (value is null || !value.Equals(this.customHeaderText))
                {
                    this.customHeaderText = value is not null ? value.Limit(250) : null;
                }

                if (this.headerCellInstrumentName is not null)
                {
                    // Blank custom text falls back to the instrument name. A colon is always
                    // added.
                    if (String.IsNullOrWhiteSpace(this.customHeaderText))
                    {
                        this.headerCellInstrumentName.Text = this.Name + ":";
                    }
                    else
                    {
                        this.headerCellInstrumentName.Text = this.customHeaderText + ":";
                    }
                }

                this.SetModified();
                this.OnPropertyChanged("CustomHeaderText");
            }
        }

        /// <summary>
        /// Gets or sets the settings for the visibility of the object's header.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_HeaderSettings")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_HeaderSettings")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-5)]
        [HelpID(503459884)]
        public HeaderSettings HeaderSettings
        {
            get
            {
                HeaderSettings settings = HeaderSettings.UseGlobalSettings;

                // UseGlobalSettings is returned whenever custom visibility is off, whatever the
                // other flags say.
                if (this.UseCustomHeaderVisibility && this.HeaderVisible && this.DisplayVarInfo)
                {
                    settings = HeaderSettings.VisibleWithVariableSettings;
                }
                else if (this.UseCustomHeaderVisibility && this.HeaderVisible && !this.DisplayVarInfo)
                {
                    settings = HeaderSettings.VisibleWithoutVariableSettings;
                }
                else if (this.UseCustomHeaderVisibility && !this.HeaderVisible)
                {
                    settings = HeaderSettings.Unvisible;
                }

                return settings;
            }

            set
            {
                switch (value)
                {
                    case HeaderSettings.UseGlobalSettings:
                        this.UseCustomHeaderVisibility = false;
                        break;
                    case HeaderSettings.VisibleWithVariableSettings:
                        this.UseCustomHeaderVisibility = true;
                        this.DisplayVarInfo = true;
                        this.HeaderVisible = true;
                        break;
                    case HeaderSettings.VisibleWithoutVariableSettings:
                        this.UseCustomHeaderVisibility = true;
                        this.DisplayVarInfo = false;
                        this.HeaderVisible = true;
                        break;
                    // Unvisible keeps the current DisplayVarInfo, so the previous variable-info
                    // choice returns when the header is shown again.
                    case HeaderSettings.Unvisible:
                        this.UseCustomHeaderVisibility = true;
                        this.HeaderVisible = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the header can be displayed or not.
        /// </summary>
        [Browsable(false)]
        public bool HeaderVisible
        {
            get
            {
                return this.headerVisible;
            }

            set
            {
                if (this.headerVisible != value)
                {
                    this.headerVisible = value;
                    this.UpdateHeaderDisplay();
                    this.SetModified();
                    this.OnPropertyChanged("HeaderSettings");
                    this.HeaderVisibleChanged?.Invoke(value);
                }
            }
        }

        ///<inheritdoc />
        public override bool IsConnectionAssignmentSupported => true;

        /// <summary>
        /// Gets a value indicating whether both Multivariablearray instrument are part of the same layout or not.
        /// </summary>
        /// <param name="instrument">The current instrument.</param>
        /// <returns>Returns <c>true</c> if both instrument are part of same layout.</returns>
        public bool IsInstrumentOnSameLayout(VariableArrayInstrument instrument)
        {
            if (instrument is null)
            {
                return false;
            }

            // Compares layout names, so instruments in layouts with equal names count as the same
            // layout.
            return this.InstrumentContainer.LayoutContext.Name.Equals(instrument.InstrumentContainer.LayoutContext.Name);
        }

        /// <summary>
        /// Gets the keyboard context
        /// </summary>
        public override IKeyboardContext KeyboardContext
        {
            get
            {
                IKeyboardContext keyboardContext = base.KeyboardContext;

                // The selection keyboard context is stacked on top only when rows exist.
                if (this.VariableRowArray.Rows.Count != 0)
                {
                    KeyboardContextImpl addedContext = new KeyboardContextImpl("VariableArray_Misc", keyboardContext);
                    return new KeyboardContextImpl("VariableArray_Selection", addedContext);
                }
                else
                {
                    return new KeyboardContextImpl("VariableArray_Misc", keyboardContext);
                }
            }
        }

        /// <summary>
        /// Gets or sets number representation font.
        /// </summary>
        /// <value>
        /// font
        /// </value>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_NUMERICOUTPUTFONT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_NUMERICOUTPUTFONT")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-9)]
        [UseGlobalSettings(nameof(UseGlobalFont))]
        [HelpID(503332909)]
        public Font NumericOutputFont
        {
            get
            {
                return this.numericOutputFontWrapper.Font;
            }

            set
            {
                this.numericOutputFontWrapper.Font = value;
                this.GlobalFontChanged?.Invoke(this, EventArgs.Empty);
                this.SetModified();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sorting of table columns is possible by clicking the column headers or not
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_QUICKSORTENABLED")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_QUICKSORTENABLED")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-7)]
        [HelpID(503332910)]
        public bool QuickSortingEnabled
        {
            get
            {
                return this.VariableRowArray.QuickSortingEnabled;
            }

            set
            {
                if (this.VariableRowArray.QuickSortingEnabled != value)
                {
                    this.VariableRowArray.QuickSortingEnabled = value;
                    this.OnPropertyChanged("QuickSortingEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the width in pixels of the rows' header.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_ROW_HEADERWIDTH")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_ROW_HEADERWIDTH")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-2)]
        [HelpID(503332904)]
        public int RowHeaderWidth
        {
            get
            {
                return this.VariableRowArray.Header.RowHeader.Width;
            }

            set
            {
                // Values are capped at 10000 here. The internal setter also clamps to at least 0.
                int safeValue = Math.Min(10000, value);

                if (safeValue != this.VariableRowArray.Header.RowHeader.Width)
                {
                    this.VariableRowArray.Header.RowHeader.Width = safeValue;
                    this.OnPropertyChanged("RowHeaderWidth");
                }
            }
        }

        /// <summary>
        /// Gets the variable rows.
        /// </summary>
        /// <value>
        /// The variable rows.
        /// </value>
        [VariableArrayCategory("CATEGORY_VARARRAY", 500)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_ROWCOLLECTION")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_ROWCOLLECTION")]
        [SortOrder(int.MaxValue)]
        [Editor(typeof(RowUITypeEditor), typeof(UITypeEditor))]
        [HelpID(503460136)]
        public VariableRowCollection Rows
        {
            get
            {
                return this.VariableRowArray?.Rows as VariableRowCollection;
            }
        }

        /// <summary>
        /// Gets the focused cell.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SELECTED_CELLS")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SELECTED_CELLS")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_SELECTED_CELLS", 120)]
        [MergeableEnumeration]
        [HelpID(503460137)]
        public IEnumerable<CellBase> SelectedCells
        {
            get
            {
                // Selected cells are the cells in the focused cell's column across the selected
                // rows. Returns null when no cell is focused or the index is out of range.
                int cellIndex = -1;

                if (this.VariableRowArray.FocusedElement is GridCell cell)
                {
                    cellIndex = cell.Row.IndexOf(cell);
                }

                if (cellIndex >= 0 && cellIndex < this.VariableRowArray.Columns.Count)
                {
                    return this.SelectedRows.Select(row => row.Cells[cellIndex]);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the focused column.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SELECTED_COLUMN")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SELECTED_COLUMN")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_SELECTED_COLUMN", 100)]
        [HelpID(503316558)]
        public ColHeaderCell SelectedColumn
        {
            get
            {
                return (this.VariableRowArray.FocusedElement as GridCell)?.Column?.Header;
            }
        }

        /// <summary>
        /// Gets the selected rows.
        /// </summary>
        /// <value>
        /// The selected rows.
        /// </value>
        [MergeableEnumeration]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SELECTED_ROW")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SELECTED_ROW")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_SELECTED_ROW", 110)]
        [HelpID(503460138)]
        public IEnumerable<Row> SelectedRows
        {
            get
            {
                return this.Rows?.Where(row => row.IsSelected);
            }
        }

        /// <summary>
        /// Gets the variable managers of the selected rows.
        /// </summary>
        /// <value>
        /// The variable managers of the selected rows.
        /// </value>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_VARIABLES")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_VARIABLES")]
        [VariableArrayCategory("VARIABLEARRAY_CATEGORY_VARIABLES", 130)]
        [MergeableEnumeration]
        [HelpID(503460139)]
        public IEnumerable<VariableManagerPropertyAccess> SelectedVariableManager
        {
            get
            {
                return this.SelectedRows.Select(row => ((VariableRow)row).VariableManager.VariableManagerPropertyAccess);
            }
        }

        /// <summary>
        /// Gets or sets the color of the lines between columns.
        /// </summary>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_SeperatorColor")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_SeperatorColor")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-15)]
        [AlphaChannelSupported]
        [HelpID(503460196)]
        public Color SeperatorColor
        {
            get
            {
                return this.seperatorColor;
            }

            set
            {
                if (this.seperatorColor != value)
                {
                    this.seperatorColor = value;
                    this.VariableRowArray.Invalidate();
                    this.SetModified();
                    this.OnPropertyChanged("SeperatorColor");
                }
            }
        }

        /// <summary>
        /// Gets or sets text representation font.
        /// </summary>
        /// <value>
        /// font
        /// </value>
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_TEXTFONT")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_TEXTFONT")]
        [VariableArrayCategory("CATEGORY_VARARRAY", 1000)]
        [SortOrder(-8)]
        [UseGlobalSettings(nameof(UseGlobalFont))]
        [HelpID(503332908)]
        public Font TextFont
        {
            get
            {
                return this.textFontWrapper.Font;
            }

            set
            {
                this.textFontWrapper.Font = value;
                this.GlobalFontChanged?.Invoke(this, EventArgs.Empty);
                this.SetModified();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should use global header visibility settings or instrument'
        /// </summary>
        [Browsable(false)]
        public bool UseCustomHeaderVisibility
        {
            get
            {
                return base.GlobalProperties.UseCustomHeaderVisibility;
            }

            set
            {
                base.GlobalProperties.UseCustomHeaderVisibility = value;
                this.UpdateHeaderDisplay();
                this.OnPropertyChanged("HeaderSettings");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should use global color settings or instrument'
        /// </summary>
        [Browsable(false)]
        public bool UseGlobalColor
        {
            get
            {
                return !this.UseCustomColors;
            }

            set
            {
                this.UseCustomColors = !value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should use global font settings or instrument's
        /// </summary>
        [Browsable(false)]
        public bool UseGlobalFont
        {
            get
            {
                return !this.UseCustomFonts;
            }

            set
            {
                this.UseCustomFonts = !value;
            }
        }

        /// <summary>
        /// Gets the font of numeric values depending on the value of
        /// <see cref="InstrumentRoot.UseCustomFonts"/>.
        /// If the property is <c>True</c> the property returns the font of <see cref="VariableArrayInstrument.numericOutputFontWrapper"/> field.
        /// Otherwise the method returns the font of property <see cref="GlobalProperties.NumericOutputFont"/>.
        /// </summary>
        [Browsable(false)]
        Font IGlobalFontAccess.NumericOutputFont
        {
            get
            {
                // Global fonts are used unless custom fonts are on.
                if (!this.UseCustomFonts)
                {
                    return this.GlobalProperties.NumericOutputFont;
                }

                return this.numericOutputFontWrapper.Font;
            }
        }

        /// <summary>
        /// Gets font of texts (including value display texts) depending on the value of
        /// <see cref="InstrumentRoot.UseCustomFonts"/>.
        /// If the property is <c>True</c> the property returns the font of <see cref="VariableArrayInstrument.textFontWrapper"/> field.
        /// Otherwise the method returns the font of property <see cref="GlobalProperties.TextFont"/>.
        /// </summary>
        [Browsable(false)]
        Font IGlobalFontAccess.TextFont
        {
            get
            {
                if (!this.UseCustomFonts)
                {
                    return this.GlobalProperties.TextFont;
                }

                return this.textFontWrapper.Font;
            }
        }

        /// <summary>
        /// Gets the top of this instrument. When clipping area is given the top of the clipping can be negative if grid is slide up and cut off.
        /// </summary>
        /// <value>
        /// The top of this instrument.
        /// </value>
        int IRequiredExtentReceiver.InternalTop
        {
            get
            {
                InstrumentHeader header = this.Header;
                if (header is null)
                {
                    return 0;
                }
                else
                {
                    return header.Bounds.Height;
                }
            }
        }

        /// <summary>
        /// Gets the Size of this instrument.
        /// </summary>
        Size IRequiredExtentReceiver.Size => this.ClientPosition.Size;
        #endregion

        #region Automation Properties
        /// <summary>
        /// ISupportsHeaderInternal.Header
        /// </summary>
        object ISupportsHeaderInternal.Header
        {
            get
            {
                return this.headerAutomationWrapper;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instrument is valid.
        /// </summary>
        bool IValidationCheckProvider.IsValid => this.IsValid;

        IAlternatingColorsInternal IVariableArrayInstrumentInternal.AlternatingColors => this.AlternatingRowColors;

        int IVariableArrayInstrumentInternal.ColumnHeaderHeight
        {
            get
            {
                return this.ColumnHeaderHeight;
            }

            set
            {
                // Clamps to the range 0..10000 before the public setter.
                this.ColumnHeaderHeight = Math.Max(0, Math.Min(value, 10000));
            }
        }

        IViColumns IVariableArrayInstrumentInternal.Columns => this.VariableRowArray.Columns;

        IFontWrapper IVariableArrayInstrumentInternal.NumericOutputFont
        {
            get
            {
                return this.numericOutputFontWrapper;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sorting of table columns is possible by clicking the column headers or not
        /// </summary>
        bool IVariableArrayInstrumentInternal.QuickSortEnabled
        {
            get
            {
                return this.QuickSortingEnabled;
            }

            set
            {
                this.QuickSortingEnabled = value;
            }
        }

        int IVariableArrayInstrumentInternal.RowHeaderWidth
        {
            get
            {
                return this.RowHeaderWidth;
            }

            set
            {
                // Clamps to the range 0..10000 before the public setter.
                this.RowHeaderWidth = Math.Max(0, Math.Min(value, 10000));
            }
        }

        IViRows IVariableArrayInstrumentInternal.Rows => this.Rows;

        int IVariableArrayInstrumentInternal.SeperatorColor
        {
            get
            {
                return ColorTranslator.ToOle(this.SeperatorColor);
            }

            set
            {
                this.SeperatorColor = ColorTranslator.FromOle(value);
            }
        }

        IFontWrapper IVariableArrayInstrumentInternal.TextFont
        {
            get
            {
                return this.textFontWrapper;
            }
        }
        #endregion

        #region IViVariableArrayInstrument
        /// <inheritdoc />
        bool IViVariableArrayInstrument.Active
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Automation calls from other threads are run again on the STA thread through
                    // the interface member of the same name. The delegate names must match the
                    // explicit member names exactly.
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Active");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    // Some members only need the object not to be deleted, others need IsValid.
                    // Both throw COMException otherwise.
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).Active;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_Active");
                    this.m_STAInvoker.Call<bool>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        ((IInstrumentCoreInternal)this).Active = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViAlternatingColors IViVariableArrayInstrument.AlternatingColors
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViAlternatingColors>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViAlternatingColors>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_AlternatingColors");
                    return this.m_STAInvoker.Call<IViAlternatingColors>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return (IViAlternatingColors)((IVariableArrayInstrumentInternal)this).AlternatingColors;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViBorder IViVariableArrayInstrument.Border
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViBorder>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViBorder>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Border");
                    return this.m_STAInvoker.Call<IViBorder>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ISupportsBorderInternal)this).Border;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        int IViVariableArrayInstrument.ColumnHeaderHeight
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_ColumnHeaderHeight");
                    return this.m_STAInvoker.Call<int>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).ColumnHeaderHeight;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_ColumnHeaderHeight");
                    this.m_STAInvoker.Call<int>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IVariableArrayInstrumentInternal)this).ColumnHeaderHeight = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViColumns IViVariableArrayInstrument.Columns
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViColumns>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViColumns>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Columns");
                    return this.m_STAInvoker.Call<IViColumns>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).Columns;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.CustomData
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_CustomData");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IInstrumentCoreInternal)this).CustomData;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_CustomData");
                    this.m_STAInvoker.Call<string>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IInstrumentCoreInternal)this).CustomData = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViCustomProperties IViVariableArrayInstrument.CustomProperties
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViCustomProperties>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViCustomProperties>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_CustomProperties");
                    return this.m_STAInvoker.Call<IViCustomProperties>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return (IViCustomProperties)((IInstrumentCoreInternal)this).CustomProperties;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.Description
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Description");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IInstrumentCoreInternal)this).Description;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_Description");
                    this.m_STAInvoker.Call<string>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IInstrumentCoreInternal)this).Description = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        object IViVariableArrayInstrument.Header
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Header");
                    return this.m_STAInvoker.Call<object>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ISupportsHeaderInternal)this).Header;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        bool IViVariableArrayInstrument.IsMainItem
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_IsMainItem");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).IsMainItem;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_IsMainItem");
                    this.m_STAInvoker.Call<bool>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        ((IInstrumentCoreInternal)this).IsMainItem = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.LayoutName
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_LayoutName");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).LayoutName;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.Name
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Name");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).Name;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_Name");
                    this.m_STAInvoker.Call<string>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        ((IInstrumentCoreInternal)this).Name = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IFontWrapper IViVariableArrayInstrument.NumericOutputFont
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IFontWrapper>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IFontWrapper>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_NumericOutputFont");
                    return this.m_STAInvoker.Call<IFontWrapper>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).NumericOutputFont;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        object IViVariableArrayInstrument.Parent
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Parent");
                    return this.m_STAInvoker.Call<object>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).Parent;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IRectangle IViVariableArrayInstrument.Position
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IRectangle>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IRectangle>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Position");
                    return this.m_STAInvoker.Call<IRectangle>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).Position;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        object IViVariableArrayInstrument.ProcessControl
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<object>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_ProcessControl");
                    return this.m_STAInvoker.Call<object>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IInstrumentCoreInternal)this).ProcessControl;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        bool IViVariableArrayInstrument.QuickSortEnabled
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_QuickSortEnabled");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).QuickSortEnabled;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_QuickSortEnabled");
                    this.m_STAInvoker.Call<bool>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IVariableArrayInstrumentInternal)this).QuickSortEnabled = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        int IViVariableArrayInstrument.RowHeaderWidth
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_RowHeaderWidth");
                    return this.m_STAInvoker.Call<int>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).RowHeaderWidth;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_RowHeaderWidth");
                    this.m_STAInvoker.Call<int>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IVariableArrayInstrumentInternal)this).RowHeaderWidth = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViRows IViVariableArrayInstrument.Rows
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViRows>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViRows>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Rows");
                    return this.m_STAInvoker.Call<IViRows>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).Rows;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IViInstrumentScript IViVariableArrayInstrument.Script
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IViInstrumentScript>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IViInstrumentScript>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Script");
                    return this.m_STAInvoker.Call<IViInstrumentScript>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return (IViInstrumentScript)((IInstrumentCoreInternal)this).Script;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        bool IViVariableArrayInstrument.Selected
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_Selected");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).Selected;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        SelectionBorderStyle IViVariableArrayInstrument.SelectionBorderStyle
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<SelectionBorderStyle>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<SelectionBorderStyle>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_SelectionBorderStyle");
                    return this.m_STAInvoker.Call<SelectionBorderStyle>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IInstrumentCoreInternal)this).SelectionBorderStyle;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<SelectionBorderStyle>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<SelectionBorderStyle>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_SelectionBorderStyle");
                    this.m_STAInvoker.Call<SelectionBorderStyle>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IInstrumentCoreInternal)this).SelectionBorderStyle = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        int IViVariableArrayInstrument.SeperatorColor
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_SeperatorColor");
                    return this.m_STAInvoker.Call<int>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).SeperatorColor;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_SeperatorColor");
                    this.m_STAInvoker.Call<int>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IVariableArrayInstrumentInternal)this).SeperatorColor = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        IFontWrapper IViVariableArrayInstrument.TextFont
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<IFontWrapper>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IFontWrapper>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_TextFont");
                    return this.m_STAInvoker.Call<IFontWrapper>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IVariableArrayInstrumentInternal)this).TextFont;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.ToolTip
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_ToolTip");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IInstrumentCoreInternal)this).ToolTip;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_ToolTip");
                    this.m_STAInvoker.Call<string>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IInstrumentCoreInternal)this).ToolTip = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        string IViVariableArrayInstrument.TypeName
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_TypeName");
                    return this.m_STAInvoker.Call<string>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).TypeName;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        int IViVariableArrayInstrument.UniqueID
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_UniqueID");
                    return this.m_STAInvoker.Call<int>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (!base.IsDeleted)
                    {
                        return ((IInstrumentCoreInternal)this).UniqueID;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        bool IViVariableArrayInstrument.UseCustomColors
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_UseCustomColors");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ISupportsCustomColorInternal)this).UseCustomColors;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_UseCustomColors");
                    this.m_STAInvoker.Call<bool>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((ISupportsCustomColorInternal)this).UseCustomColors = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        bool IViVariableArrayInstrument.UseCustomFonts
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.get_UseCustomFonts");
                    return this.m_STAInvoker.Call<bool>(call);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ISupportsCustomFontInternal)this).UseCustomFonts;
                    }

                    throw new COMException("Object is invalid.");
                }
            }

            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    var call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.set_UseCustomFonts");
                    this.m_STAInvoker.Call<bool>(call, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((ISupportsCustomFontInternal)this).UseCustomFonts = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.Connect(string Path)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.Connect");
                this.m_STAInvoker.Call<string>(call, Path);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IVariableArrayInstrumentInternal)this).Connect(Path);
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.Delete()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.Delete");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!base.IsDeleted)
                {
                    ((IInstrumentCoreInternal)this).Delete();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.Deselect()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.Deselect");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!base.IsDeleted)
                {
                    ((IInstrumentCoreInternal)this).Deselect();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.MoveDown()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.MoveDown");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IZOrderInternal)this).MoveDown();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.MoveToBottom()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.MoveToBottom");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IZOrderInternal)this).MoveToBottom();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.MoveToTop()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.MoveToTop");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IZOrderInternal)this).MoveToTop();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.MoveUp()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.MoveUp");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IZOrderInternal)this).MoveUp();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.OptimizeInstrumentHeight()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.OptimizeInstrumentHeight");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IVariableArrayInstrumentInternal)this).OptimizeInstrumentHeight();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.OptimizeInstrumentWidth()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.OptimizeInstrumentWidth");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IVariableArrayInstrumentInternal)this).OptimizeInstrumentWidth();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.Redraw()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.Redraw");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IInstrumentCoreInternal)this).Redraw();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.Select()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.Select");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!base.IsDeleted)
                {
                    ((IInstrumentCoreInternal)this).Select();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }

        /// <inheritdoc />
        void IViVariableArrayInstrument.SelectMulti()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                var call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViVariableArrayInstrument.SelectMulti");
                this.m_STAInvoker.Call(call);
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!base.IsDeleted)
                {
                    ((IInstrumentCoreInternal)this).SelectMulti();
                    return;
                }

                throw new COMException("Object is invalid.");
            }
        }
        #endregion

        #region internal properties

        /// <summary>
        /// Gets or sets control auto scrolling
        /// </summary>
        internal bool AutoScrollEnabled { get; set; }

        /// <summary>
        /// Gets the drag drop manager.
        /// </summary>
        internal DragDropManager DragDropManager
        {
            get
            {
                return this.dragDropManager;
            }
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        internal InstrumentHeader Header { get; private set; }

        /// <summary>
        /// Gets or sets a flag that controls on setting the value of the property, the configured instrument raises
        /// the ObjectChanged event to let its container save the document.
        /// </summary>
        internal bool PreventObjectChangedEvent
        {
            get
            {
                return this.preventObjectChangedEvent;
            }

            // Lowering the flag fires one deferred OnObjectChanged if a change was held back while
            // it was set. Setting the same value again does nothing, so the flag does not nest. A
            // caller that sets it must clear it, or changes stay unreported.
            set
            {
                if (this.preventObjectChangedEvent != value)
                {
                    this.preventObjectChangedEvent = value;

                    if (!this.preventObjectChangedEvent && this.fireObjectChangedAfterPreventing)
                    {
                        this.fireObjectChangedAfterPreventing = false;
                        this.OnObjectChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the variable row array.
        /// </summary>
        [Browsable(false)]
        public VariableRowArray VariableRowArray { get; private set; }

        /// <summary>
        /// Gets a value indicating whether copying the value is supported.
        /// </summary>
        protected override bool IsCopyValueSupported { get; } = false;
        #endregion

        /// <summary>
        /// Gets the drag data provider.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <returns>DataProvider Array</returns>
        public override IDragDataProvider[] GetContextRelatedDragDataProvider(Point p)
        {
            return new IDragDataProvider[] { this.dragDropManager };
        }

        /// <summary>
        /// This method is called for own result.
        /// It is standard that in InstrumentCore only the Instrument's main connection invokes HandleSearchResult.
        /// </summary>
        /// <param name="variableManagerGuid">The selected object Guid, which is a VariableManager or VariableAdapter.</param>
        public override void HandleSearchResultCallback(Guid variableManagerGuid)
        {
            base.HandleSearchResultCallback(variableManagerGuid);

            // Only array managers take part. A match on the manager or on one of its extra write
            // adapters selects and focuses that row and scrolls to it.
            foreach (VariableManagerBase variableManager in this.ConnectionObjectInternal.GetAllVariableManagersInternal())
            {
                if (variableManager is not VariableManagerVarArray managerVA)
                {
                    continue;
                }

                if (variableManager.Guid == variableManagerGuid)
                {
                    managerVA.VariableRow.Select();
                    managerVA.VariableRow.Header.IsFocused = true;
                    this.VariableRowArray.ScrollToFocusedCell();
                    return;
                }

                // Find if the VariableAdapter guid is in additional write connections
                foreach (VariableAdapter item in managerVA.AdditionalWriteConnections)
                {
                    if (item.Guid == variableManagerGuid)
                    {
                        managerVA.VariableRow.Select();
                        managerVA.VariableRow.Header.IsFocused = true;
                        this.VariableRowArray.ScrollToFocusedCell();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This method transfers the changes in the Configuration form to this instrument after OK button of the form clicked.
        /// This is done by ConfigurationDialogHelper.FillObject(...).
        /// </summary>
        /// <param name="objects">An array holding the current instrument.</param>
        /// <param name="undoStack">The undo stack for changes in the dialog.</param>
        /// <param name="captionString">Caption of the undo entry.</param>
        public void ConfigureMultipleObjects(object[] objects, IUndoStack undoStack, string captionString)
        {
            VariableArrayInstrument.ConfigureObjects(objects, captionString, this.ClientComponentAccessProvider);
        }

        /// <summary>
        /// This method transfers the changes in the Configuration form to this instrument after OK button of the form clicked.
        /// This is done by ConfigurationDialogHelper.FillObject(...).
        /// If the Set method of the property doesn't implement undo, use this method to implement undo in the setter of the property.
        /// </summary>
        /// <param name="obj">The current instrument.</param>
        /// <param name="undoStack">The undo stack for changes in the dialog.</param>
        /// <param name="captionString">Caption of the undo entry.</param>
        public void ConfigureSingleObject(object obj, IUndoStack undoStack, string captionString)
        {
            ConfigureMultipleObjects(new object[] { obj }, undoStack, captionString);
        }

        /// <summary>
        /// This method is called after instrument placed on layout.
        /// It focuses the variable row array.
        /// </summary>
        public override void EnableUserInput()
        {
            base.EnableUserInput();

            this.VariableRowArray?.Focus();
        }

        /// <summary>
        /// Fires FireValueChanged.
        /// </summary>
        /// <param name="valueChanged"><c>True</c> if value changed.</param>
        public override void FireValueChanged(bool valueChanged)
        {
            // Begin, changed and end are raised for each selected array manager. Changed is raised
            // only when valueChanged is set.
            foreach (VariableManagerBase baseVarManager in this.ConnectionObjectInternal.GetSelectedVariableManagersInternal())
            {
                if (baseVarManager is VariableManagerVarArray variableManager)
                {
                    VariableRow variableRow = variableManager.VariableRow;

                    this.OnBeginValueChange(variableRow);

                    if (valueChanged)
                    {
                        this.OnValueChanged(variableRow);
                    }

                    this.OnEndValueChange(variableRow);
                }
            }
        }

        /// <summary>
        /// This method is called from the <see cref="UICore"/> when a context menu command is selected at the
        /// current instrument. Here you can add specific command at the current menu.
        /// </summary>
        /// <param name="point">The mouse position of the context menu events.</param>
        /// <returns>The context menu.</returns>
        public override ContextMenuStrip GetContextMenu(Point point)
        {
            ContextMenuStrip menu = base.GetContextMenu(point) ?? new ContextMenuStrip();
            ToolStripMenuItem rowConfigItem = new ToolStripMenuItem()
            {
                Text = Properties.Resources.ContextMenu_Rows,
                Enabled = VisualizationFeatures.Full
            };

            rowConfigItem.Click += this.RowsContextMenu_Click;
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(rowConfigItem);

            menu.Items.Add(new ToolStripSeparator());

            // The point is turned into screen coordinates for the grid menu. Base items and the
            // rows item come first in the merged menu.
            Point mousePositionGrid = ((Control)this.InstrumentContainer.ContainerWindow).PointToScreen(point);

            ContextMenuStrip vaMenu = this.VariableRowArray.GetContextMenu(mousePositionGrid);

            return ContextMenuStripMerger.Merge(menu, vaMenu, false);
        }

        /// <summary>
        /// This method is called from the <see cref="UICore"/> when a ContextMenu shall be displayed for the instrument core.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>
        /// The context menu
        /// </returns>
        public override ContextMenuStrip GetContextMenuAndPosition(out Point point)
        {
            int rowIndex = this.VariableRowArray.GetIndexOfFocusedRow();
            int colIndex = this.VariableRowArray.GetIndexOfFocusedCol();

            Point point00 = new Point(0, 0);

            // The menu is placed at the focused cell's top left as drawn. Without a focused cell it falls
            // back to the grid origin.
            if (rowIndex >= 0 && colIndex >= 0)
            {
                GridCell cell = this.VariableRowArray.Rows[rowIndex][colIndex];
                point00 = this.VariableRowArray.RemoveScrollOffset(new Point(cell.Left, cell.Top));
            }

            Point screenPoint00 = this.VariableRowArray.PointToScreen(point00);
            Point clientPoint00 = ((Control)this.InstrumentContainer.ContainerWindow).PointToClient(screenPoint00);

            ContextMenuStrip theMenu = base.GetContextMenuAndPosition(out point);

            if (theMenu is null)
            {
                theMenu = new ContextMenuStrip();
            }

            point = clientPoint00;

            return theMenu;
        }

        /// <summary>
        /// This method is called by the UICore when a context menu shall be displayed for a DragDrop operation.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="dragEventArgs">The dragEventArgs.</param>
        /// <returns>A own context menu for drag and drop operation or null<br/>
        /// The returned context menu of the instrument itself will have priority.</returns>
        public override ContextMenuStrip GetContextMenuDragDrop(Point point, DragEventArgs dragEventArgs)
        {
            ContextMenuStrip menu = base.GetContextMenuDragDrop(point, dragEventArgs);

            ((VariableArrayConnectionObject)this.ConnectionObject).FillContextMenuDragDrop(ref menu, point, dragEventArgs);

            return menu;
        }

        /// <summary>
        /// This method is called from the MWP when a mouse move event occurred to get the cursor for the actual mouse position.
        /// Here you can specific different cursors in dependency of the mouse position and region type where it is.
        /// You must overwrite this method and return a valid cursor or null, if the instrument supports custom cursors.
        /// </summary>
        /// <param name="position">Client cursor position.</param>
        /// <param name="region">The mouse position hit test result.</param>
        /// <returns>A valid cursor or null to indicate the default cursor is used in this situation.</returns>
        public override System.Windows.Forms.Cursor GetCursor(Point position, InstrRegionType region)
        {
            if (region == InstrRegionType.InstrRegionHeader || region == InstrRegionType.InstrRegionCaption)
            {
                return null;
            }

            return base.GetCursor(position, region);
        }

        /// <summary>
        /// Get the data to serialize.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The version written here must match the checks in the deserializing constructor.
            // Raise both together when a field is added.
            info.AddValue("VariableArrayInstrumentVersion", 3, typeof(int));

            info.AddValue("MultiVariableArray", this.VariableRowArray);
            info.AddValue("InstrumentHeader", this.Header);
            info.AddValue("HeaderCellInstrumentName", this.headerCellInstrumentName);
            info.AddValue("HeaderCellRange", this.headerCellRange);
            info.AddValue("HeaderCellConversionMode", this.headerCellConversionMode);
            info.AddValue("HeaderCellIncrements", this.headerCellIncrements);
            info.AddValue("HeaderCellDescription", this.headerCellDescription);
            info.AddValue("HeaderCellVariableName", this.headerCellVariableName);
            info.AddValue("HeaderCellUnit", this.headerCellUnit);
            info.AddValue("DisplayVarInfo", this.displayVarInfo);
            info.AddValue("HeaderVisible", this.headerVisible);

            // The fonts are read through the serialization-only interface, so the instrument's own
            // fonts are stored rather than the global ones.
            info.AddValue("NumericOutputFont", ((ICustomFontAccessOnlyForSerialization)this.numericOutputFontWrapper).Font);
            info.AddValue("TextFont", ((ICustomFontAccessOnlyForSerialization)this.textFontWrapper).Font);
            info.AddValue("AlternatingRowColors", this.AlternatingRowColors);
            info.AddValue("SeperatorColor", this.SeperatorColor);

            info.AddValue("CustomHeaderText", this.CustomHeaderText);
        }

        /// <summary>
        /// This method overwrites the method of Instrument class.
        /// Returns the provider the grid window also answers UI Automation requests with.
        /// </summary>
        /// <param name="parent">The instrument container provider.</param>
        /// <returns>
        /// The instrument's UI Automation root provider.
        /// </returns>
        public override InstrumentCoreProvider GetUIAutomationProvider(IRawElementProviderFragmentRoot parent)
        {
            return this.VariableRowArray?.UIAutomationProvider;
        }

        /// <summary>
        /// This method is called from the MWP when the zoom function is not available and the user turn the mouse wheel in the client area.
        /// If the dll returns false and the mouse is hover over the client area the
        /// mouse wheel event is dropped.
        /// </summary>
        /// <param name="p">The mouse position.</param>
        /// <returns>Returns <c>true</c> whether One Auto Scroll Event triggered.</returns>
        public override bool HandleMouseWheel(Point p)
        {
            if (this.ClientPosition.Contains(p))
            {
                // The wheel is taken by script or automation handlers. Otherwise it is taken only
                // while the vertical scroll bar is visible.
                if (this.AutomationEvents?["MouseWheel"] is not null || this.InstrumentScript?.IsAttached == true)
                {
                    return true;
                }

                return this.VariableRowArray?.VerticalScrollBar?.Visible == true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether the given window is a child of this instrument or of its variable array control.
        /// </summary>
        /// <param name="hwnd">The selected hwnd to check</param>
        /// <returns>Returns whether the window is child</returns>
        public override bool IsChild(IntPtr hwnd)
        {
            bool isChild = base.IsChild(hwnd);

            if (!isChild && this.VariableRowArray is not null)
            {
                // Windows of the grid also count as children of the instrument.
                if (this.VariableRowArray.Handle == hwnd || User32.IsChild(this.VariableRowArray.Handle, hwnd))
                {
                    isChild = true;
                }
            }

            return isChild;
        }

        /// <summary>
        /// Checks if a command is supported by instrument.
        /// </summary>
        /// <param name="commandId">The command id.</param>
        /// <returns>One above CommandIDSupportedType enumeration.</returns>
        public override CommandIDSupportedType IsCommandIDSupported(string commandId)
        {
            CommandIDSupportedType supported = base.IsCommandIDSupported(commandId);

            // The array commands are enabled only where the base prohibits them. All other answers
            // from the base are kept.
            if (supported == CommandIDSupportedType.CommandIDSupportProhibition)
            {
                switch (commandId)
                {
                    case "Visualization.VariableArray.SelectionOneUp":
                    case "Visualization.VariableArray.IndicatorReset":
                    case "Visualization.VariableArray.SortByCurColUp":
                    case "Visualization.VariableArray.SelectionOneDown":
                    case "Visualization.VariableArray.SortByCurColDown":
                    case "Visualization.VariableArray.SelectionOneLeft":
                    case "Visualization.VariableArray.SelectionAllRows":
                    case "Visualization.VariableArray.ComboboxDropdown":
                    case "Visualization.VariableArray.ConfigureColumns":
                    case "Visualization.VariableArray.SelectionOneRight":
                    case "Visualization.VariableArray.SelectionAddOneUp":
                    case "Visualization.VariableArray.SelectionPreOneUp":
                    case "Visualization.VariableArray.SelectionCellLast":
                    case "Visualization.VariableArray.SelectionPageDown":
                    case "Visualization.VariableArray.SelectionAddOneDown":
                    case "Visualization.VariableArray.SelectionPreOneDown":
                    case "Visualization.VariableArray.ToggleValueCellType":
                    case "Visualization.VariableArray.SelectionPreSelect":
                    case "Visualization.VariableArray.SelectionCellFirst":
                    case "Visualization.VariableArray.SelectionMoveRowUp":
                    case "Visualization.VariableArray.SelectionHome":
                    case "Visualization.VariableArray.ConfigureCell":
                    case "Visualization.VariableArray.SelectionEnd":
                    case "Visualization.VariableArray.EditingStart":
                    case "Visualization.VariableArray.SelectionPageUp":
                    case "Visualization.VariableArray.SelectionMoveRowDown":
                    case "Visualization.VariableArray.BitsToggle":
                    case "Visualization.VariableArray.PasteValue":
                    case "Visualization.VariableArray.RowDelete":
                    case "Visualization.VariableArray.ButtonPress": supported = CommandIDSupportedType.CommandIDIsSupported; break;
                    default: break;
                }
            }

            return supported;
        }

        /// <summary>
        /// Handles the deserialization event.
        /// Since all objects are deserialized the component is activated and customer owned objects can be found.
        /// </summary>
        /// <param name="sender">The sender.</param>
        override public void OnDeserialization(object sender)
        {
            // After deserialization the grid gets this instrument back as its receiver. Handlers
            // are attached again, since events are not serialized, and the label macros are
            // refreshed.
            base.OnDeserialization(sender);
            this.VariableRowArray.ModifiedReceiver = this;
            this.VariableRowArray.ExtentReceiver = this;
            this.InitVariableArrayInstrument();
            this.ReplaceTextMacros();
        }

        /// <summary>
        /// This method is called after changing any property of the Instrument object.
        /// </summary>
        public override void OnObjectChanged()
        {
            // While suppression is active the change is only noted. It is raised once when
            // PreventObjectChangedEvent goes back to false.
            if (!this.PreventObjectChangedEvent)
            {
                base.OnObjectChanged();
            }
            else
            {
                this.fireObjectChangedAfterPreventing = true;
            }
        }

        /// <summary>
        /// This method is auto-scroll, called while start mouse drag.
        /// </summary>
        /// <param name="mousePosition"> current position</param>
        /// <param name="value">the auto-scroll value.</param>
        public void SetAutoScrollValue(Point mousePosition, int value)
        {
            // Only one timer may run at a time. A new request while a timer is pending is ignored,
            // and nothing starts while the vertical bar is hidden or disabled.
            if (this.VariableRowArray.VerticalScrollBar.Visible && this.VariableRowArray.VerticalScrollBar.Enabled && this.timer is null)
            {
                this.autoScrollStartPosition = mousePosition;
                this.timer = new System.Windows.Forms.Timer() { Interval = VariableArrayInstrument.AutoScrollDelay };
                this.timer.Tick += this.TimerTick;
                this.timer.Start();
            }
        }

        /// <summary>
        /// Returns the string—the instrument name.
        /// </summary>
        /// <returns> The class name in the current culture.</returns>
        public override string ToString()
        {
            return Properties.Resources.INSTRUMENT_DISPLAYNAME_VariableArrayInstrument;
        }

        /// <summary>
        /// Sets the height from inside the DLL.
        /// </summary>
        /// <param name="value">The new height</param>
        void IRequiredExtentReceiver.SetHeight(int value)
        {
            Rectangle extent = this.ClientPosition;

            int borderThickness = 0;

            // Each enabled border adds its width on both sides, and each bevel that is not none
            // adds twice the bevel width. Example: width 2 with both bevels of 3 gives 4 + 6 + 6 =
            // 16.
            if (this.InstrumentBorder.Enabled)
            {
                borderThickness = this.InstrumentBorder.Width * 2;

                if (this.InstrumentBorder.BevelInnerStyle != BevelStyleConstants.bevelNone)
                {
                    borderThickness += this.InstrumentBorder.BevelWidth * 2;
                }

                if (this.InstrumentBorder.BevelOuterStyle != BevelStyleConstants.bevelNone)
                {
                    borderThickness += this.InstrumentBorder.BevelWidth * 2;
                }
            }

            extent.Height = value + borderThickness;
            this.ClientPosition = extent;
        }

        /// <summary>
        /// Sets the width from inside the DLL.
        /// </summary>
        /// <param name="value">The new width.</param>
        void IRequiredExtentReceiver.SetWidth(int value)
        {
            Rectangle extent = this.ClientPosition;
            int borderThickness = 0;

            // Same border sum as in SetHeight, added to the width here.
            if (this.InstrumentBorder.Enabled)
            {
                borderThickness = this.InstrumentBorder.Width * 2;

                if (this.InstrumentBorder.BevelInnerStyle != BevelStyleConstants.bevelNone)
                {
                    borderThickness += this.InstrumentBorder.BevelWidth * 2;
                }

                if (this.InstrumentBorder.BevelOuterStyle != BevelStyleConstants.bevelNone)
                {
                    borderThickness += this.InstrumentBorder.BevelWidth * 2;
                }
            }

            extent.Width = value + borderThickness;
            this.ClientPosition = extent;
        }

        /// <summary>
        /// Connects the instrument with the variable given by the path.
        /// </summary>
        /// <param name="path">The path parameter.</param>
        /// <exception cref="System.ArgumentException">Incorrect connection string.</exception>
        /// <exception cref="System.InvalidOperationException">Instrument does not support this kind of variable.</exception>
        void IVariableArrayInstrumentInternal.Connect(string path)
        {
            // Check whether we have a path
            if (!string.IsNullOrEmpty(path))
            {
                // Get the variable info of the path
                IVaVariableAccessManager varAccess = this.ConnectionObjectInternal?.VarAccessManager;
                // A path must resolve to a variable with characteristics. Otherwise
                // ArgumentException is thrown. A null or empty path does nothing.
                IVaVariableInfo variableInfo = varAccess?.GetVariableInfo(path);

                // Check if we have a variable info, which is a leaf
                if (variableInfo is not null && variableInfo.VariableCharacteristics != 0)
                {
                    // Check if we can use it for ourselves
                    if (this.ConnectionObjectInternal.VariableIsSupported(variableInfo))
                    {
                        IVaVariableInfos infos = (IVaVariableInfos)varAccess.CreateInstance(typeof(IVaVariableInfos).GUID);
                        infos.Add(variableInfo);

                        // Now, connect all selected variables
                        this.ConnectionObjectInternal.ConnectWithVariables(infos);
                    }
                    else
                    {
                        throw new InvalidOperationException("Instrument does not support this kind of variable.");
                    }
                }
                else
                {
                    throw new ArgumentException("Incorrect connection string.");
                }
            }
        }

        /// <summary>
        /// Optimizes the instrument height.
        /// </summary>
        void IVariableArrayInstrumentInternal.OptimizeInstrumentHeight()
        {
            this.VariableRowArray?.OptimizeInstrumentHeight();
        }

        /// <summary>
        /// Optimizes the instrument width.
        /// </summary>
        void IVariableArrayInstrumentInternal.OptimizeInstrumentWidth()
        {
            this.VariableRowArray?.OptimizeInstrumentWidth();
        }

        /// <summary>
        /// This method is auto-scroll, called while mouse drag.
        /// </summary>
        /// <param name="y">Client Area y value.</param>
        /// <param name="value">the auto-scroll value.</param>
        /// <returns>the auto-scroll area.</returns>
        internal VariableArrayInstrument.ScrollArea GetAutoScrollValue(int y, ref int value)
        {
            // Returns which edge, if any, the drag position y is close to, and writes into value
            // how far past that edge it is. Bottom is the client height minus a 10 pixel margin,
            // then minus the scroll bar and border sizes. Top is a 10 pixel margin plus the border
            // and the header height. Example: with height 300, no border and a 15 pixel bar,
            // bottom is 275, so y = 280 gives Bottom with value 5.
            ScrollArea area = ScrollArea.None;

            if (this.VariableRowArray.RequireVerticalScrollBar)
            {
                int clientAreaBottom = this.ClientPosition.Height - 10;

                if (this.VariableRowArray.VerticalScrollBar.Visible)
                {
                    clientAreaBottom -= this.VariableRowArray.HorizontalScrollBar.Height;
                }

                if (this.InstrumentBorder.Enabled)
                {
                    clientAreaBottom -= this.InstrumentBorder.Width + this.InstrumentBorder.BevelWidth;
                }

                // Bottom scrolling is offered only while the scroll bar can still move down by
                // more than one large step.
                if (clientAreaBottom < y && this.VariableRowArray.VerticalScrollBar.Maximum > this.VariableRowArray.VerticalScrollBar.Value + this.VariableRowArray.VerticalScrollBar.LargeChange)
                {
                    area = ScrollArea.Bottom;
                    value = y - clientAreaBottom;
                }

                // Top Scroll
                int clientAreaTop = 10;
                if (this.InstrumentBorder.Enabled)
                {
                    clientAreaTop += this.InstrumentBorder.Width + this.InstrumentBorder.BevelWidth;
                }

                if (this.VariableRowArray.VerticalScrollBar.Visible)
                {
                    clientAreaTop += this.Header.Bounds.Height;
                }

                // Expand touchable area if the instrument's height is too small to accomodate top auto-scroll and bottom auto-scroll.
                if (clientAreaTop + this.Header.Bounds.Height > y)
                {
                    if (this.Header.Bounds.Height < y && this.VariableRowArray.VerticalScrollBar.Value != 0)
                    {
                        value = clientAreaTop + this.Header.Bounds.Height - y;
                        area = ScrollArea.Top;
                    }
                }
            }

            return area;
        }

        /// <summary>
        /// Updates the connection state border.
        /// </summary>
        internal void UpdateConnectionStateBorder()
        {
            this.ConnectionStateBorder?.UpdateVisibility();
        }

        /// <summary>
        /// Raises the <see cref="BeginValueChange"/> event for the given row.
        /// </summary>
        /// <param name="row">The row whose value is about to change.</param>
        protected internal virtual void OnBeginValueChange(IViRow row)
        {
            if (this.BeginValueChange is not null)
            {
                // Each handler is called by itself, so an exception in one does not stop the rest.
                foreach (IVariableArrayInstrumentsEvents_BeginValueChange_EventHandler handler in this.BeginValueChange.GetInvocationList())
                {
                    try
                    {
                        handler(this, row);
                    }
                    catch
                    {
                        // A failing event handler must not affect the other handlers.
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="EndValueChange"/> event for the given row.
        /// </summary>
        /// <param name="row">The row whose value change is finished.</param>
        protected internal virtual void OnEndValueChange(IViRow row)
        {
            if (this.EndValueChange is not null)
            {
                foreach (IVariableArrayInstrumentsEvents_EndValueChange_EventHandler handler in this.EndValueChange.GetInvocationList())
                {
                    try
                    {
                        handler(this, row);
                    }
                    catch
                    {
                        // A failing event handler must not affect the other handlers.
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="RangeExceeded"/> event for the given row.
        /// </summary>
        /// <param name="row">The row whose value exceeded its range.</param>
        protected internal virtual void OnRangeExceeded(IViRow row)
        {
            if (this.RangeExceeded is not null)
            {
                foreach (IVariableArrayInstrumentsEvents_RangeExceeded_EventHandler handler in this.RangeExceeded.GetInvocationList())
                {
                    try
                    {
                        handler(this, row);
                    }
                    catch
                    {
                        // A failing event handler must not affect the other handlers.
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="RowSelectionStateChanged"/> event for the given row.
        /// </summary>
        /// <param name="row">The row whose selection state changed.</param>
        /// <param name="isSelected">The new selection state.</param>
        protected internal virtual void OnRowSelectionStateChanged(IViRow row, bool isSelected)
        {
            if (this.RowSelectionStateChanged is not null)
            {
                foreach (IVariableArrayInstrumentsEvents_RowSelectionStateChanged_EventHandler handler in this.RowSelectionStateChanged.GetInvocationList())
                {
                    try
                    {
                        handler(this, row, isSelected);
                    }
                    catch
                    {
                        // A failing event handler must not affect the other handlers.
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ValueChanged"/> event for the given row.
        /// </summary>
        /// <param name="row">The row whose value changed.</param>
        protected internal virtual void OnValueChanged(IViRow row)
        {
            if (this.ValueChanged is not null)
            {
                foreach (IVariableArrayInstrumentsEvents_ValueChanged_EventHandler handler in this.ValueChanged.GetInvocationList())
                {
                    try
                    {
                        handler(this, row);
                    }
                    catch
                    {
                        // A failing event handler must not affect the other handlers.
                    }
                }
            }
        }

        /// <summary>
        /// The background is not available in the new multi variable array instrument.
        /// </summary>
        /// <returns>the background is null</returns>
        protected override IBackground CreateBackground()
        {
            return null;
        }

        /// <summary>
        /// The multi variable array instrument has no captions.
        /// </summary>
        /// <returns>the caption is null</returns>
        protected override CaptionCollection CreateCaptionCollection()
        {
            return null;
        }

        /// <summary>
        /// Creates an instance of specific connection object type.
        /// The connection object contains the generic code for the instrument connection.
        /// Overwrite this method to create your own connection object like
        /// VariableConnectionObject or your own one if not available.
        /// </summary>
        /// <returns>A valid connection object instance</returns>
        protected override ConnectionObject CreateConnectionObject()
        {
            // Returns the object built in InitVariableArrayNew, which must run before the base
            // asks for it.
            return this.arrayConnectionObject;
        }

        ///<inheritdoc />
        protected override INavigatorInfo CreateNavigatorInfo()
        {
            return new VariableArrayNavigatorInfo(this);
        }

        /// <summary>
        /// The Operative Element support is not available in the new array instrument.
        /// </summary>
        /// <returns>the operative element collection is null</returns>
        protected override OpEltCollection CreateOpEltCollection()
        {
            return null;
        }

        /// <summary>
        /// Draws the instrument (including instrument border, operative elements) in the given graphics.
        /// </summary>
        /// <param name="e">The drawing environment that is used to draw the contents of the Invalidated region.</param>
        protected override void Draw(PaintEventArgs e)
        {
            base.Draw(e);

            try
            {
                // A header paint failure is swallowed, so the rest of the instrument still draws.
                this.Header?.Paint(e.Graphics);
            }
            catch
            {
                /* Ignore any error that may occurre during Header painting */
            }
        }

        /// <summary>
        /// This method is executed by the HandleMessage(MessageString msg) of the base class if the visibility of the base class instrument is true.
        /// </summary>
        /// <param name="message">The message as case sensitive string.</param>
        /// <returns>
        /// Returns  true if the message is handled.
        /// </returns>
        protected override bool HandleCommandMessage(string message)
        {
            bool handled = false;

            switch (message)
            {
                case "Visualization.VariableArray.SelectionOneUp":
                    handled = true;
                    this.VariableRowArray.SelectOneUp();
                    break;

                case "Visualization.VariableArray.SelectionOneDown":
                    handled = true;
                    this.VariableRowArray.SelectOneDown();
                    break;

                case "Visualization.VariableArray.SelectionOneLeft":
                    handled = true;
                    this.VariableRowArray.SelectOneLeft();
                    this.OnObjectChanged();

                    break;

                case "Visualization.VariableArray.SelectionOneRight":
                    handled = true;
                    this.VariableRowArray.SelectOneRight();
                    this.OnObjectChanged();

                    break;

                case "Visualization.VariableArray.SelectionAddOneUp":
                    handled = true;
                    this.VariableRowArray.SelectMultiOneUp();
                    break;

                case "Visualization.VariableArray.SelectionAddOneDown":
                    handled = true;
                    this.VariableRowArray.SelectMultiOneDown();
                    break;

                case "Visualization.VariableArray.SelectionPreOneUp":
                    handled = true;
                    this.VariableRowArray.SelectPreOneUp();
                    break;

                case "Visualization.VariableArray.SelectionPreOneDown":
                    handled = true;
                    this.VariableRowArray.SelectPreOneDown();
                    break;

                case "Visualization.VariableArray.SelectionPreSelect":
                    handled = true;
                    this.VariableRowArray.SelectFromPre();
                    break;

                case "Visualization.VariableArray.SelectionCellFirst":
                    handled = true;
                    this.VariableRowArray.SelectFirstCell();
                    break;

                case "Visualization.VariableArray.SelectionCellLast":
                    handled = true;
                    this.VariableRowArray.SelectLastCell();
                    break;

                case "Visualization.VariableArray.SelectionHome":
                    handled = true;
                    this.VariableRowArray.SelectHome();
                    break;

                case "Visualization.VariableArray.SelectionEnd":
                    handled = true;
                    this.VariableRowArray.SelectEnd();
                    break;

                case "Visualization.VariableArray.SelectionPageUp":
                    handled = true;
                    this.VariableRowArray.SelectPageUp();
                    break;

                case "Visualization.VariableArray.SelectionPageDown":
                    handled = true;
                    this.VariableRowArray.SelectPageDown();
                    break;

                case "Visualization.VariableArray.SelectionAllRows":
                    handled = true;
                    this.VariableRowArray.SelectAllRows();
                    break;

                case "Visualization.VariableArray.SelectionMoveRowUp":
                    handled = true;
                    this.VariableRowArray.MoveRowUp();
                    break;

                case "Visualization.VariableArray.SelectionMoveRowDown":
                    handled = true;
                    this.VariableRowArray.MoveRowDown();
                    break;

                case "Visualization.VariableArray.IndicatorReset":
                    handled = true;
                    this.VariableRowArray.ResetIndicator();
                    break;

                case "Visualization.VariableArray.BitsToggle":
                    handled = true;
                    this.VariableRowArray.ToggleBits();
                    break;

                case "Visualization.VariableArray.EditingStart":
                    handled = true;
                    this.VariableRowArray.StartEditing();
                    break;

                case "Visualization.VariableArray.ComboboxDropdown":
                    handled = true;
                    this.VariableRowArray.DropDownComboBox();
                    break;

                case "Visualization.VariableArray.PasteValue":
                    handled = true;
                    if (this.VariableRowArray.SelectedCell?.Row is VariableRow row && row.VariableManager is IValueAccessAsString valueAccessAsString && Clipboard.ContainsText())
                    {
                        valueAccessAsString.Value = Clipboard.GetText();
                    }

                    break;

                case "Visualization.VariableArray.SortByCurColDown":
                    handled = true;
                    // In reduced feature mode the command is still marked handled, so the base
                    // does nothing with it.
                    if (!VisualizationFeatures.Full)
                    {
                        break;
                    }

                    this.VariableRowArray.SortByCurColDown();
                    break;

                case "Visualization.VariableArray.SortByCurColUp":
                    handled = true;
                    if (!VisualizationFeatures.Full)
                    {
                        break;
                    }

                    this.VariableRowArray.SortByCurColUp();
                    break;

                case "Visualization.VariableArray.ConfigureCell":
                    handled = true;
                    if (!VisualizationFeatures.Full)
                    {
                        break;
                    }

                    this.VariableRowArray.ConfigureCell();
                    break;

                case "Visualization.VariableArray.ConfigureColumns":
                    handled = true;
                    if (!VisualizationFeatures.Full)
                    {
                        break;
                    }

                    this.VariableRowArray.ConfigureColumns();
                    break;

                case "Visualization.VariableArray.ToggleValueCellType":
                    handled = true;
                    if (!VisualizationFeatures.Full)
                    {
                        break;
                    }

                    this.VariableRowArray.ToggleValueCellType();
                    break;

                case "Visualization.VariableArray.RowDelete":
                    handled = true;
                    // The row delete runs with changes held back, so one change is reported at the
                    // end. The change is reported even when deletion was not allowed or was
                    // limited by the feature level.
                    this.PreventObjectChangedEvent = true;
                    if (VisualizationFeatures.Full)
                    {
                        var instrumentationProcessControl = this.GetClientComponent<IUserInputProcessor>()?.InstrumentationProcessControl as IInstrumentationProcessControl;

                        if (instrumentationProcessControl is not null && instrumentationProcessControl.IsInstrumentElementDeletingAllowed())
                        {
                            this.VariableRowArray.DeleteRow();
                        }
                    }
                    this.PreventObjectChangedEvent = false;

                    this.OnObjectChanged();

                    break;

                case "Visualization.VariableArray.ButtonPress":
                    handled = true;
                    this.VariableRowArray.PressButton();
                    break;

                case "Visualization.Instruments.IncrementSmall":
                    {
                        // The steps act only on the first selected row, bracketed by begin and end
                        // events. The command counts as handled even with no row selected.
                        if (this.SelectedRows.FirstOrDefault() is VariableRow variableRow)
                        {
                            this.OnBeginValueChange(variableRow);
                            variableRow.VariableManager.IncrementSmall();
                            this.OnValueChanged(variableRow);
                            this.OnEndValueChange(variableRow);
                        }

                        handled = true;
                        break;
                    }

                case "Visualization.Instruments.DecrementSmall":
                    {
                        if (this.SelectedRows.FirstOrDefault() is VariableRow variableRow)
                        {
                            this.OnBeginValueChange(variableRow);
                            variableRow.VariableManager.DecrementSmall();
                            this.OnValueChanged(variableRow);
                            this.OnEndValueChange(variableRow);
                        }

                        handled = true;
                        break;
                    }

                case "Visualization.Instruments.IncrementBig":
                    {
                        if (this.SelectedRows.FirstOrDefault() is VariableRow variableRow)
                        {
                            this.OnBeginValueChange(variableRow);
                            variableRow.VariableManager.IncrementBig();
                            this.OnValueChanged(variableRow);
                            this.OnEndValueChange(variableRow);
                        }

                        handled = true;
                        break;
                    }

                case "Visualization.Instruments.DecrementBig":
                    {
                        if (this.SelectedRows.FirstOrDefault() is VariableRow variableRow)
                        {
                            this.OnBeginValueChange(variableRow);
                            variableRow.VariableManager.DecrementBig();
                            this.OnValueChanged(variableRow);
                            this.OnEndValueChange(variableRow);
                        }

                        handled = true;
                        break;
                    }

                default:
                    break;
            }

            // Commands not handled here fall back to the base handler.
            if (!handled)
            {
                handled = base.HandleCommandMessage(message);
            }

            return handled;
        }

        /// <summary>
        /// Called when the property <see cref="InstrumentCore.IsActive"/> has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ActiveStateChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            this.VariableRowArray.Enabled = this.IsActive;

            // The grid and header follow the active state before the base is notified.
            this.Header.HeaderActive = this.IsActive;
            this.UpdateVariableDependentHeaderParts();

            base.OnActiveStateChanged(sender, e);
        }

        /// <summary>
        /// This method is called after calling <see cref="InstrumentCore.OnDeselect()"/>.
        /// </summary>
        protected override void OnDeselected()
        {
            base.OnDeselected();

            this.VariableRowArray.IsSelectedAsMainItem = false;
        }

        /// <summary>
        /// Called after the last creating command ("Undo Create" or something similar) was processed or
        /// to Undo a deletion.
        /// </summary>
        protected override void OnEndCreating()
        {
            // The header display is refreshed only for a header built in this session. The font
            // wrappers are created from the global fonts when missing, before the font events are
            // hooked.
            if (this.newHeader && this.GlobalProperties is not null)
            {
                this.UpdateHeaderDisplay();
            }

            if (this.textFontWrapper is null)
            {
                this.textFontWrapper = new TextFontWrapper(this, this.GlobalProperties.TextFont);
            }

            if (this.numericOutputFontWrapper is null)
            {
                this.numericOutputFontWrapper = new NumericOutputFontWrapper(this, this.GlobalProperties.NumericOutputFont);
            }

            this.textFontWrapper.FontChanged += this.TextFontWrapper_FontChanged;
            this.numericOutputFontWrapper.FontChanged += this.NumericOutputFontWrapper_FontChanged;

            // The grid gets its parent window before any handle use below. AddWindow needs the
            // grid handle.
            this.VariableRowArray.Parent = this.InstrumentContainer.ContainerWindow as Control;
            this.headerAutomationWrapper = new HeaderAutomationWrapper(this);

            this.VariableRowArray.FontProvider.OnInitialized();

            // The drag drop manager is created only after the base end-creating. Hit tests that
            // use it come after this point.
            base.OnEndCreating();

            this.dragDropManager = new DragDropManager(this);

            this.VariableRowArray.FontProvider.Update();

            this.UpdateHeaderFont();

            this.AddWindow(this.VariableRowArray.Handle);

            if (this.Rows is not null && this.Rows.Count > 0)
            {
                foreach (Row row in this.Rows)
                {
                    (row as VariableRow)?.OnEndCreating();
                }
            }
        }

        /// <summary>
        /// MainItem Change Notification from this instrument.
        /// </summary>
        /// <param name="newState">The mainitem change notification from the instrument .</param>
        protected override void OnMainItemStateChanged(bool newState)
        {
            // The base is always told false. The main-item state goes only to the grid.
            base.OnMainItemStateChanged(false);
            if (this.VariableRowArray is not null)
            {
                this.VariableRowArray.IsSelectedAsMainItem = newState;
            }
        }

        /// <summary>
        /// This method is called when a MouseDoubleClick event occurred.
        /// </summary>
        /// <param name="e">MouseDoubleClickevent Args.</param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            this.Header.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// This method is called when a MouseDown event occurred.
        /// </summary>
        /// <param name="e">Mousedown event args.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Object changes are held back from mouse down until mouse up or mouse leave. A drag
            // or resize then reports one change rather than one per step.
            this.PreventObjectChangedEvent = true;
            base.OnMouseDown(e);

            switch (e.Button)
            {
                case MouseButtons.Left:
                    this.Header.OnLButtonDown(e);
                    break;

                case MouseButtons.Right:
                    this.Header.OnRButtonDown(e);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// On leave unlock the object changed event notification if resize event.
        /// This event is raised when the mouse leaves the instrument's client area or child window.
        /// </summary>
        /// <param name="e">The EventArgs.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the instrument also clears the suppression, so a press that never gets its
            // release does not keep it set.
            this.PreventObjectChangedEvent = false;
        }

        /// <summary>
        /// This method is called when a MouseMove event occurred.
        /// </summary>
        /// <param name="e">MouseMoveEvent_Args.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            this.Header.OnMouseMove(e);
        }

        /// <summary>
        /// This method is called when a MouseUp event occurred.
        /// </summary>
        /// <param name="e">Mouse Event args.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            this.Header.OnMouseUp(e);

            this.PreventObjectChangedEvent = false;
        }

        /// <summary>
        /// This method is called after calling <see cref="UICore.Select(InstrumentCore)"/>.
        /// </summary>
        protected override void OnSelected()
        {
            // Selection changes made inside the base select are held back and reported once when
            // the flag is cleared.
            this.PreventObjectChangedEvent = true;
            base.OnSelected();
            this.VariableRowArray.IsSelectedAsMainItem = this.IsMainItem();
            this.PreventObjectChangedEvent = false;
        }

        /// <summary>
        /// Called before the first creating command ("create" or something similar) is processed.
        /// Called before deserialized object is used.
        /// Called after CAPLUsageAddRef()
        /// </summary>
        protected override void OnStartCreating()
        {
            base.OnStartCreating();
            this.GlobalProperties.GlobalHeaderCaptionFontChanged += this.GlobalProperties_GlobalHeaderCaptionFontChanged;
            this.GlobalProperties.InstrumentHeaderVisibleChanged += this.GlobalProperties_InstrumentHeaderVisibleChanged;
            this.GlobalProperties.DisplayVariableInfoChanged += this.GlobalProperties_DisplayVariableInfoChanged;

            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Frees every used resources of the instrument.
        /// Called directly before deletion of an object.
        /// </summary>
        protected override void OnStartDeleting()
        {
            // The events of the active adapter and manager are released before the base deletion
            // runs. The grid is disposed and set to null last, because the calls before it still
            // use the grid.
            this.PreventObjectChangedEvent = true;
            this.SetActiveVariableAdapterEvents(null);
            this.SetActiveVariableManagerEvents(null);
            base.OnStartDeleting();

            this.VariableRowArray.ActiveEditingControl = null;

            this.VariableRowArray.Dispose();
            this.VariableRowArray = null;
        }

        /// <summary>
        /// Called if window message received.
        /// This method are given all other window messages than displayed in the instrument class.
        /// For example required mouse events not available with the ole button events.
        /// </summary>
        /// <param name="msg">See MSDN for further details.</param>
        protected override void OnWindowMessage(Message msg)
        {
            // The base handling always runs first. A cancel-mode message then makes the grid
            // release its own mouse capture, so a drag in progress does not stay captured.
            base.OnWindowMessage(msg);

            // Note: it is reported that a grid instrument msg.Hwnd is zero for msg.Msg 20559 (pointer gone).
            // Don't know when this happens, but we sniff it here to avoid null pointer exceptions.
            // Not sure what to do instead of ignoring it, though...
            if (msg.Msg == VariableArrayInstrument.WindowMessageCancelmode)
            {
                this.VariableRowArray.ReleaseInternalCapture();
            }

            // Messages with a window handle carry a mouse position in LParam, low word x and high
            // word y.
            if (msg.HWnd != IntPtr.Zero)
            {
                short x = InstrumentManager.ReadLowWord(msg.LParam);
                short y = InstrumentManager.ReadHighWord(msg.LParam);
                Point pos = new Point(x, y);

                // Outside the grid's client region the message goes straight to its own window,
                // and the instrument does nothing more with it.
                if (this.VariableRowArray.QueryHitPointEx(pos) == InstrRegionType.Void)
                {
                    // Send a copy of msg directly to its window.
                    // This prevents that the VariableVisualization changes its value if mouse moves while dragging.
                    User32.SendMessage(msg.HWnd, msg.Msg, msg.WParam, msg.LParam);
                    return;
                }

                // While the focused alphanumeric cell is being dragged, its messages also go
                // straight to their window. This keeps the drag from being read as instrument
                // mouse input.
                if (this.VariableRowArray.SelectedCell is AlphanumericValueCell alphanumeric
                    && alphanumeric.VariableVisualization?.CurrentControlRenderer is AlphaNumericTextBoxVisualization textBoxVisualization
                    && textBoxVisualization.IsCurrentlyDragging)
                {
                    User32.SendMessage(msg.HWnd, msg.Msg, msg.WParam, msg.LParam);
                    return;
                }
            }
            else
            {
                // Messages without a window handle are handled here. A loss of focus is passed on
                // to the grid. The mouse wheel is sent to the grid window only while the grid is
                // enabled.
                switch (msg.Msg)
                {
                    case VariableArrayInstrument.WindowMessageKillFocus:
                        this.VariableRowArray?.OnLostFocusInternal();
                        break;
                    case VariableArrayInstrument.WindowMessageMouseWheel:
                        // In customer DLL layout, if the zoom factor is not 1 and the customer DLL scrolls MVA with mousewheel, the mouse wheel event is still dropped.
                        // However the scroll events et. are handled correctly on DSUI.
                        // This piece of code scrolls multi variable array with mouse wheel event in customer DLL.
                        if (this.VariableRowArray.Enabled)
                        {
                            User32.SendMessage(this.VariableRowArray.Handle, msg.Msg, msg.WParam, msg.LParam);
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Invalidates the visibility area of the instrument with update canceling.
        /// The inherited code is the default behavior for any instrument.
        /// </summary>
        protected override void PerformInvalidation()
        {
            // The header lies outside the grid, so it is invalidated separately.
            base.Invalidate(this.Header.Bounds);
            base.PerformInvalidation();
        }

        /// <summary>
        /// Check if key is pressed and start edit mode for current cell
        /// </summary>
        /// <param name="msg">Current message like keypressed,...</param>
        /// <param name="terminate">Terminate current pressed key</param>
        protected override void PreFilterMessage(Message msg, ref bool terminate)
        {
            // Key messages are filtered here before the grid sees them. A plain key press starts
            // cell editing. While a cell is being edited, keys go to the editor. All other keys go
            // to the grid window, and the base filter runs last.
            if (!terminate && this.VariableRowArray is not null)
            {
                Keys keyCode = (Keys)msg.WParam;

                if (msg.Msg == VariableArrayInstrument.WindowMessageKeyDown || msg.Msg == VariableArrayInstrument.WindowMessageChar || msg.Msg == VariableArrayInstrument.WindowMessageSysKeyDown)
                {
                    int virtualKey = (int)msg.WParam;

                    // This forbid no-force value setting for horizontal bar.
                    if (((Control.ModifierKeys & Keys.Control) == 0) && ((Control.ModifierKeys & Keys.Alt) == 0) && !this.VariableRowArray.IsCurrentlyEditing)
                    {
                        // Only the listed key codes start an edit. All other keys fall through to
                        // the forwarding below.
                        if ((virtualKey >= 65) && (virtualKey <= 90) ||
                            (virtualKey >= 48) && (virtualKey <= 57) ||
                            (virtualKey >= 96) && (virtualKey <= 105) ||
                            (virtualKey == 109) ||
                            (virtualKey == 189) ||
                            (virtualKey == 188) ||
                            (virtualKey == 190))
                        {
                            // These two codes are skipped when Shift is held. With Shift they do
                            // not start an edit.
                            if (!((virtualKey == 48) && ((Control.ModifierKeys & Keys.Shift) != 0)) &&
                                !((virtualKey == 55) && ((Control.ModifierKeys & Keys.Shift) != 0)))
                            {
                                // The key state table holds only the Shift and Alt bits. Each is
                                // marked pressed with the high bit, so ToAscii yields the
                                // character for the current modifiers without reading the real
                                // keyboard.
                                byte[] keyStates = new byte[256];
                                keyStates[16] = (byte)(((Control.ModifierKeys & Keys.Shift) != 0) ? 0x80 : 0x00);
                                keyStates[18] = (byte)(((Control.ModifierKeys & Keys.Alt) != 0) ? 0x80 : 0x00);

                                StringBuilder keyAscii = new StringBuilder(2);
                                VariableArrayInstrument.ToAscii((uint)virtualKey, 0, keyStates, keyAscii, 0);

                                // The first translated character goes to the editor, so the typed
                                // key becomes the first character of the new value. Setting
                                // terminate stops the base filter from handling the same key
                                // again.
                                this.VariableRowArray.StartEditing(keyAscii[0], Control.ModifierKeys);
                                terminate = true;
                                return;
                            }
                        }
                    }

                    // While editing, a key goes to the editor unless Control is held. With Control
                    // held, only select all, cut, copy, paste and the left and right arrows go to
                    // the editor. Other Control shortcuts stay with the instrument's commands.
                    bool forwardWhileEditing = (Control.ModifierKeys & Keys.Control) == 0;

                    if ((Control.ModifierKeys & Keys.Control) != 0)
                    {
                        if (
                          keyCode == Keys.A ||
                          keyCode == Keys.X ||
                          keyCode == Keys.C ||
                          keyCode == Keys.V ||
                          keyCode == Keys.Left ||
                          keyCode == Keys.Right)
                        {
                            forwardWhileEditing = true;
                        }
                    }

                    if (this.VariableRowArray.IsCurrentlyEditing && forwardWhileEditing)
                    {
                        // With an editing control present, the message keeps its own target
                        // window. Without one, it is sent to the grid window.
                        if (this.VariableRowArray.ActiveEditingControl is not null)
                        {
                            ForwardMessage(msg, IntPtr.Zero);
                        }
                        else
                        {
                            ForwardMessage(msg, this.VariableRowArray.Handle);
                        }

                        terminate = true;
                        return;
                    }
                    else
                    {
                        // When no edit is running, the key still reaches the grid window so it can
                        // navigate. terminate stays false, so the base filter runs as well.
                        ForwardMessage(msg, this.VariableRowArray.Handle);
                    }
                }
            }

            base.PreFilterMessage(msg, ref terminate);
        }

        /// <summary>
        /// Performs the hitPointTest at client coordinates.
        /// </summary>
        /// <param name="point">the point where to perform hittest</param>
        /// <returns>the hittest result</returns>
        protected override InstrRegionType QueryHitPointExInternal(Point point)
        {
            InstrRegionType hitLocation = InstrRegionType.TestUnknown;

            // Hit testing goes border first, then header, then the grid in its own coordinates. A
            // point inside with no specific hit counts as client area.
            if (this.ClientPosition.Contains(point))
            {
                if (this.InstrumentBorder is not null)
                {
                    hitLocation = this.InstrumentBorder.QueryHitPointEx(point);
                }

                if (hitLocation == InstrRegionType.TestUnknown)
                {
                    hitLocation = this.Header.QueryHitPointEx(point);

                    if (hitLocation == InstrRegionType.TestUnknown)
                    {
                        // Convert to screen coordinates
                        Point screenPoint = ((Control)this.InstrumentContainer.ContainerWindow).PointToScreen(point);

                        // Convert to multivariablearray control coordinates
                        Point relativeLocation = this.VariableRowArray.PointToClient(screenPoint);

                        // Perform hit test in multivariablearray
                        hitLocation = this.VariableRowArray.QueryHitPointEx(relativeLocation);
                        // The last grid hit is kept as the drag object for the drag drop manager.
                        this.dragDropManager.DragObject = hitLocation;
                    }
                }

                // Drag drop is not supported in the multivariablearray, so let the instrument behave as if it was an
                // empty instrument
                if (hitLocation == InstrRegionType.TestUnknown)
                {
                    hitLocation = InstrRegionType.InstrRegionClient;
                }
            }

            return hitLocation;
        }

        /// <summary>
        /// This method is called for each window movement or size changing and should only be used to update the window position(s). (no visual updating)
        /// </summary>
        /// <param name="extentRect">The updated rectangle with new top left position and size.</param>
        /// <returns>The Rectangle ((-1|0|1)...</returns>
        protected override Rectangle SetExtent(Rectangle extentRect)
        {
            // The grid layout is locked while the base extent, then the header, take their share
            // of the rectangle. The grid gets what is left.
            using (new UpdateLock(this.VariableRowArray))
            {
                Rectangle resultRect = base.SetExtent(extentRect);

                if (this.Header is not null)
                {
                    resultRect = this.Header.SetExtent(resultRect);
                }

                // Setting the bounds can add the default columns on the first layout.
                this.VariableRowArray.Bounds = resultRect;
                this.InitMVAColumnsNew();
                this.UpdateWindow(this.VariableRowArray.Handle);
                return resultRect;
            }
        }

        /// <summary>
        /// Translates a virtual key into the corresponding character.
        /// </summary>
        /// <param name="virtualKey">The virtual key code.</param>
        /// <param name="scanCode">The hardware scan code.</param>
        /// <param name="keyState">The state of the keyboard keys.</param>
        /// <param name="stringValue">Receives the translated character.</param>
        /// <param name="flags">The menu activity flag.</param>
        /// <returns>The number of translated characters.</returns>
        [DllImport("user32.dll", EntryPoint = "ToAscii", SetLastError = true)]
        private static extern int ToAscii(uint virtualKey, uint scanCode, byte[] keyState, StringBuilder stringValue, uint flags);

        /// <summary>
        /// Forwards a message to another message procedure, optionally with a changed target.
        /// </summary>
        /// <param name="msg">The message to translate/dispatch.</param>
        /// <param name="newTarget">The handle of the new target or <see cref="IntPtr.Zero"/> for no message.</param>
        private static void ForwardMessage(Message msg, IntPtr newTarget)
        {
            User32.MSG winMsg;
            // A zero target keeps the message's own window. TranslateMessage comes before
            // DispatchMessage so that key-down messages also produce their character messages.
            winMsg.hwnd = newTarget != IntPtr.Zero ? newTarget : msg.HWnd;
            winMsg.message = (uint)msg.Msg;
            winMsg.wParam = msg.WParam;
            winMsg.lParam = msg.LParam;
            winMsg.time = 0;
            User32.POINT point;
            point.X = 0;
            point.Y = 0;
            winMsg.pt = point;
            User32.TranslateMessage(ref winMsg);
            User32.DispatchMessage(ref winMsg);
        }

        /// <summary>
        /// Handles the ChildWindowsChanged event of the MultiVAInstrument.
        /// </summary>
        /// <param name="sender">The source of the message.</param>
        /// <param name="e">The event parameters.</param>
        private void ChildWindowsChanged(object sender, EventArgs e)
        {
            this.NotifyChildWindowsChanged();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the MultiVAColHeader.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void ColHeader_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string pName = string.Empty;

            if (e.PropertyName == "Height")
            {
                pName = "ColumnHeaderHeight";
            }

            if (pName != string.Empty)
            {
                this.OnPropertyChanged(pName);
            }
        }

        /// <summary>
        /// Create header for this instrument.
        /// </summary>
        private void CreateHeaderNew()
        {
            // Line 0 holds the name, variable and unit. Line 1 holds range, conversion and
            // increments, then the description on a second area line. UpdateHeaderFont and
            // UpdateHeaderDisplay address these lines by index.
            this.Header = new InstrumentHeader(this);

            IHeaderLine line = this.Header.Lines.Add();
            line.Design.FontParentModeEnabled = false;

            IArea area = line.Areas.Add();
            area.Percentage = 100;
            area.Configuration.HasBorder = false;
            area.Configuration.HasBorderParentModeEnabled = false;

            IAreaLine aline = area.Lines.Add();

            this.headerCellInstrumentName = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellInstrumentName.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellInstrumentName.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellInstrumentName.Configuration.ResizePolicyParentModeEnabled = false;

            this.headerCellVariableName = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellVariableName.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellVariableName.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellVariableName.Configuration.ResizePolicyParentModeEnabled = false;

            this.headerCellUnit = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellUnit.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellUnit.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellUnit.Configuration.ResizePolicyParentModeEnabled = false;

            line = this.Header.Lines.Add();
            line.Design.FontParentModeEnabled = false;

            area = line.Areas.Add();
            area.Percentage = 100;
            area.Configuration.HasBorder = false;
            area.Configuration.HasBorderParentModeEnabled = false;
            aline = area.Lines.Add();

            this.headerCellRange = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellRange.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellRange.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellRange.Configuration.ResizePolicyParentModeEnabled = false;
            this.headerCellRange.Design.FontParentModeEnabled = false;

            this.headerCellConversionMode = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellConversionMode.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellConversionMode.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellConversionMode.Configuration.ResizePolicyParentModeEnabled = false;
            this.headerCellConversionMode.Design.FontParentModeEnabled = false;

            this.headerCellIncrements = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellIncrements.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellIncrements.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellIncrements.Configuration.ResizePolicyParentModeEnabled = false;
            this.headerCellIncrements.Design.FontParentModeEnabled = false;

            aline = area.Lines.Add();
            aline.Configuration.HasBorder = false;
            aline.Configuration.HasBorderParentModeEnabled = false;

            this.headerCellDescription = aline.Cells.Add(CellType.TextCell) as ITextCell;
            this.headerCellDescription.AlignmentType = CellAlignmentType.UserDefined;
            this.headerCellDescription.Configuration.ResizePolicy = ResizePolicy.Preferred;
            this.headerCellDescription.Configuration.ResizePolicyParentModeEnabled = false;
            this.headerCellDescription.Design.FontParentModeEnabled = false;

            this.Header.HeaderActive = this.IsActive;

            // Marks the header as built here, so OnEndCreating refreshes its display.
            this.newHeader = true;
        }

        /// <summary>
        /// Handles the GlobalPropertysDisplayVariableInfoChanged event.
        /// </summary>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        private void GlobalProperties_DisplayVariableInfoChanged(bool newValue)
        {
            this.UpdateHeaderDisplay();
        }

        /// <summary>
        /// Updates the header with GlobalHeaderCaptionFont changed event.
        /// </summary>
        private void GlobalProperties_GlobalHeaderCaptionFontChanged()
        {
            this.UpdateHeaderFont();
        }

        /// <summary>
        /// Updates the header display.
        /// </summary>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        private void GlobalProperties_InstrumentHeaderVisibleChanged(bool newValue)
        {
            this.UpdateHeaderDisplay();
        }

        /// <summary>
        /// Create default columns for this instance.
        /// </summary>
        private void InitMVAColumnsNew()
        {
            // Runs on every SetExtent, but the default columns are added only once. The flag is
            // set before the columns are added.
            if (this.defaultColumnsCreated)
            {
                return;
            }

            using (new UpdateLock(this.VariableRowArray))
            {
                this.defaultColumnsCreated = true;

                // The column positions are fixed: 0 indicator, 1 variable label, 2 value, 3 unit
                // label. The casts on columns 1 and 3 rely on this order.
                this.VariableRowArray.Columns.Add(ColumnTypes.Indicator);
                this.VariableRowArray.Columns[0].Header.Text = string.Empty;

                this.VariableRowArray.Columns.Add(ColumnTypes.Label);
                ((LabelColumn)this.VariableRowArray.Columns[1]).Label = "{%CONBLOCK%}/{%CONNECTION%}";
                this.VariableRowArray.Columns[1].Width = 182;
                this.VariableRowArray.Columns[1].Header.Text = Properties.Resources.VariableColumnHeader;

                this.VariableRowArray.Columns.Add(ColumnTypes.Value);
                this.VariableRowArray.Columns[2].Header.Text = Properties.Resources.ValueColumnHeader;

                this.VariableRowArray.Columns.Add(ColumnTypes.Label);
                ((LabelColumn)this.VariableRowArray.Columns[3]).Label = "{%CONUNIT%}{%DISPLAYMODESOURCE%}";
                this.VariableRowArray.Columns[3].Width = 55;
                this.VariableRowArray.Columns[3].Header.Text = Properties.Resources.UnitColumnHeader;

                this.VariableRowArray.Header.RowHeader.Width = 20;
            }
        }

        /// <summary>
        /// Initializes the attributes of this instance.
        /// </summary>
        private void InitVariableArrayInstrument()
        {
            // This runs both after construction and after deserialization, so every handler the
            // grid needs is attached here.
            this.VariableRowArray.RowSelectionChanged += this.RowSelectionChanged;
            this.VariableRowArray.ChildWindowsChanged += this.ChildWindowsChanged;
            this.VariableRowArray.Header.ColumnHeader.PropertyChanged += this.ColHeader_PropertyChanged;
            this.VariableRowArray.Header.RowHeader.PropertyChanged += this.RowHeader_PropertyChanged;
            this.VariableRowArray.MultiDeleteStarts += this.MVA_MultiDeleteStarts;
            this.VariableRowArray.MultiDeleteEnded += this.MVA_MultiDeleteEnded;
            this.VariableRowArray.ValueChangeInternal += this.MVA_ValueChangeInternal;
            this.VariableRowArray.StartValueChangeInternal += this.MVA_StartValueChangeInternal;
            this.VariableRowArray.EndValueChangeInternal += this.MVA_EndValueChangeInternal;
            this.VariableRowArray.RangeExceededInternal += this.MVA_RangeExceededInternal;
            this.NameChanged += this.InstrumentNameChanged;
            this.Header.Owner = this;
            this.VariableRowArray.ValidationCheckProvider = this;
            this.VariableRowArray.Enabled = this.IsActive;
            this.Header.HeaderActive = this.IsActive;
            this.VariableRowArray.Instrument = this;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void InitVariableArrayNew()
        {
            this.defaultColumnsCreated = false;

            this.arrayConnectionObject = new VariableArrayConnectionObject(this);

            // The connection object is created first because the grid constructor and
            // CreateConnectionObject both use it.
            this.VariableRowArray = new(this.arrayConnectionObject, this.ColorProvider, this, this, this);

            this.VariableRowArray.InitMultiVarArray();
            this.VariableRowArray.Enabled = this.IsActive;
            this.VariableRowArray.Instrument = this;

            this.CreateHeaderNew();
        }

        /// <summary>
        /// Handles the NameChanged event of the InstrumentName.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void InstrumentNameChanged(object sender, System.EventArgs e)
        {
            if (this.headerCellInstrumentName is not null)
            {
                // Same fallback as the CustomHeaderText setter: blank text uses the instrument
                // name, then a colon is added.
                if (String.IsNullOrWhiteSpace(this.CustomHeaderText))
                {
                    this.headerCellInstrumentName.Text = this.Name + ":";
                }
                else
                {
                    this.headerCellInstrumentName.Text = this.CustomHeaderText + ":";
                }
            }

            // Update rows which content depends on instrument name
            if (this.Rows is not null)
            {
                // Label cells can show the instrument name, so every variable cell is refreshed.
                foreach (Row row in this.Rows)
                {
                    if (row?.Cells is not null)
                    {
                        foreach (VariableCellBase cell in row.Cells.OfType<VariableCellBase>())
                        {
                            cell.RefreshDisplayInternal();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PageChanged event of the ActiveVariableAdapterEvents.
        /// </summary>
        /// <param name="sender">The source of the message.</param>
        /// <param name="e">The event parameters.</param>
        private void ActiveVariableAdapterEvents_PageChanged(object sender, EventArgs e)
        {
            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Handles the StateChanged event of the ActiveVariableAdapterEvents.
        /// </summary>
        /// <param name="sender">The source of the message.</param>
        /// <param name="e">The event parameters.</param>
        private void ActiveVariableAdapterEvents_StateChanged(object sender, EventArgs e)
        {
            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Handles the ValueConversionModeChanged event of the ActiveVariableAdapterEvents.
        /// </summary>
        /// <param name="newMode">The new conversion mode.</param>
        private void ActiveVariableAdapterEvents_ValueConversionModeChanged(ValueConversionMode newMode)
        {
            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Handles the VariableChanged event of the ActiveVariableAdapterEvents.
        /// </summary>
        /// <param name="sender">The source of the message.</param>
        /// <param name="e">The event parameters.</param>
        private void ActiveVariableAdapterEvents_VariableChanged(object sender, EventArgs e)
        {
            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Updates header part if increments changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ActiveVariableManagerEvents_IncrementsChanged(object sender, EventArgs e)
        {
            this.UpdateVariableDependentHeaderParts();
        }

        /// <summary>
        /// Handles the FontChanged event of the NumericOutputFontWrapper.
        /// Raise the NumericOutputFontChanged notification and change the font setting in the font wrapper field.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void NumericOutputFontWrapper_FontChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("NumericOutputFont");
            this.SetModified();
            this.UpdateHeaderFont();
            this.GlobalFontChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the FontChanged event of the TextFontWrapper.
        /// Raise the TextFontChanged notification and change the font setting in the font wrapper field.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void TextFontWrapper_FontChanged(object sender, EventArgs e)
        {
            // Header line 1 follows the instrument text font.
            this.Header.Lines.Item(1).Design.Font = this.textFontWrapper.Font;
            this.OnPropertyChanged("TextFont");
            this.SetModified();
            this.GlobalFontChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the OnEndValueChangeInternal event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MVA_EndValueChangeInternal(object sender, EventArgs e)
        {
            this.OnEndValueChange(sender as IViRow);
        }

        /// <summary>
        /// Handles the OnMultiDeleteEnded event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MVA_MultiDeleteEnded(object sender, EventArgs e)
        {
            this.GetClientComponent<IConnectionModificationNotifier>()?.EndConnectionModification(ConnectionModificationType.MultiWrite);
            this.PreventObjectChangedEvent = false;
        }

        /// <summary>
        /// Handles the MultiDeleteStarts event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MVA_MultiDeleteStarts(object sender, EventArgs e)
        {
            this.GetClientComponent<IConnectionModificationNotifier>()?.StartConnectionModification(ConnectionModificationType.MultiWrite);
            // A multi-row delete is bracketed as one connection change, and object changes are
            // held back until the matching end event.
            this.PreventObjectChangedEvent = true;
        }

        /// <summary>
        /// Handles the OnRangeExceededInternal event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MVA_RangeExceededInternal(object sender, EventArgs e)
        {
            this.OnRangeExceeded(sender as IViRow);
        }

        /// <summary>
        /// Handles the OnStartValueChangeInternal event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void MVA_StartValueChangeInternal(object sender, EventArgs e)
        {
            this.OnBeginValueChange(sender as IViRow);
        }

        /// <summary>
        /// Handles the OnValueChangedInternal event of the Rows.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MVA_ValueChangeInternal(object sender, EventArgs e)
        {
            this.OnValueChanged(sender as IViRow);
        }

        /// <summary>
        /// Replaces macro in the text cells (LabelCell only).
        /// Can be used if the damaged label is replaced.
        /// </summary>
        private void ReplaceTextMacros()
        {
            foreach (Row row in this.Rows)
            {
                foreach (GridCell cell in row.Cells)
                {
                    if (cell is LabelCell labelCell)
                    {
                        labelCell.UpdateDisplayString();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the MultiVARowHeader.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void RowHeader_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string pName = string.Empty;

            if (e.PropertyName == "Width")
            {
                pName = "RowHeaderWidth";
            }

            if (pName != string.Empty)
            {
                this.OnPropertyChanged(pName);
            }
        }

        /// <summary>
        /// Handles the RowSelectionChanged event and reset the status of <see cref="VariableRowArray"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RowSelectionChanged(object sender, EventArgs e)
        {
            if (this.VariableRowArray is null)
            {
                return;
            }

            // The old subscriptions are always dropped first. New ones are made only when exactly
            // one variable row is selected, so the header follows a single row.
            this.SetActiveVariableAdapterEvents(null);
            this.SetActiveVariableManagerEvents(null);

            if (this.VariableRowArray.Rows.SingleSelectedRow is VariableRow variableRow)
            {
                this.SetActiveVariableAdapterEvents(variableRow.VariableManager);
                this.SetActiveVariableManagerEvents(variableRow.VariableManager);
            }

            this.UpdateVariableDependentHeaderParts();
            this.OnObjectChanged();
        }

        /// <summary>
        /// RowCollection editor is invoked over the context menu item.
        /// </summary>
        /// <param name="sender">the source</param>
        /// <param name="e">event args</param>
        private void RowsContextMenu_Click(object sender, EventArgs e)
        {
            ConfigurationDialog dialog = new ConfigurationDialog(Properties.Resources.CATEGORY_ROWS)
            {
                Items = new RowCollectionConfigurationDescriptor(this.Rows),
                Caption = Properties.Resources.CATEGORY_ROWS
            };

            dialog.ShowDialog();
        }

        /// <summary>
        /// Sets a new active Variable Adapter.
        /// </summary>
        /// <param name="variableAdapterEvents">The variable adapter to be used as active variable adapter.</param>
        private void SetActiveVariableAdapterEvents(IVariableAdapterEvents variableAdapterEvents)
        {
            // The previous adapter is unsubscribed before the new one is stored. Passing null only
            // unsubscribes, so the handlers are never attached twice.
            if (this.activeVariableAdapterEvents is not null)
            {
                this.activeVariableAdapterEvents.PageChanged -= this.ActiveVariableAdapterEvents_PageChanged;
                this.activeVariableAdapterEvents.ValueConversionModeChanged -= this.ActiveVariableAdapterEvents_ValueConversionModeChanged;
                this.activeVariableAdapterEvents.VariableChanged -= this.ActiveVariableAdapterEvents_VariableChanged;
                this.activeVariableAdapterEvents.StateChanged -= this.ActiveVariableAdapterEvents_StateChanged;
            }

            this.activeVariableAdapterEvents = variableAdapterEvents;

            if (this.activeVariableAdapterEvents is not null)
            {
                this.activeVariableAdapterEvents.PageChanged += this.ActiveVariableAdapterEvents_PageChanged;
                this.activeVariableAdapterEvents.ValueConversionModeChanged += this.ActiveVariableAdapterEvents_ValueConversionModeChanged;
                this.activeVariableAdapterEvents.VariableChanged += this.ActiveVariableAdapterEvents_VariableChanged;
                this.activeVariableAdapterEvents.StateChanged += this.ActiveVariableAdapterEvents_StateChanged;
            }
        }

        /// <summary>
        /// Sets a new active variable manager that is a variable Events.
        /// </summary>
        /// <param name="variableManagerEvents">The variable manager that is used as active variable manager.</param>
        private void SetActiveVariableManagerEvents(IVariableManagerEvents variableManagerEvents)
        {
            if (this.activeVariableManagerEvents is not null)
            {
                this.activeVariableManagerEvents.IncrementsChanged -= this.ActiveVariableManagerEvents_IncrementsChanged;
            }

            this.activeVariableManagerEvents = variableManagerEvents;

            if (this.activeVariableManagerEvents is not null)
            {
                this.activeVariableManagerEvents.IncrementsChanged += this.ActiveVariableManagerEvents_IncrementsChanged;
            }
        }

        /// <summary>
        /// The Tick handler to handle Auto Scroll action.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Event object.</param>
        private void TimerTick(object sender, System.EventArgs e)
        {
            // The timer fires once. It unhooks and stops itself at once, and is disposed and set
            // to null at the end, so the next SetAutoScrollValue can start a new one.
            this.timer.Tick -= this.TimerTick;
            this.timer.Stop();

            Point targetPos = ((Control)this.InstrumentContainer.ContainerWindow).PointToClient(System.Windows.Forms.Cursor.Position);

            // Mouse position relative.
            int dy = targetPos.Y - this.ClientPosition.Y;
            int dx = targetPos.X - this.ClientPosition.X;

            // value may be changed while doing the evaluation of value.
            int value = 0;

            // new scroll amount calculation.
            ScrollArea area = this.GetAutoScrollValue(dy, ref value);

            // The grid scrolls by 20 only when the cursor has not moved since the timer started.
            // The values are clamped to 0 and to the bar maximum. If the cursor moved, its new
            // position is stored for the next comparison instead.
            if (new Point(dx, dy) == this.autoScrollStartPosition)
            {
                // If the cursor has not moved.
                if (area == ScrollArea.Top)
                {
                    // Scroll up
                    this.VariableRowArray.VerticalScrollBar.Value = Math.Max(0, this.VariableRowArray.VerticalScrollBar.Value - 20);
                }
                else if (area == ScrollArea.Bottom)
                {
                    // Scroll down
                    this.VariableRowArray.VerticalScrollBar.Value = Math.Min(this.VariableRowArray.VerticalScrollBar.Value + 20, this.VariableRowArray.VerticalScrollBar.Maximum);
                }
            }
            else
            {
                this.autoScrollStartPosition = targetPos;
            }

            this.timer.Dispose();
            this.timer = null;
        }

        /// <summary>
        /// Updates the header display.
        /// </summary>
        private void UpdateHeaderDisplay()
        {
            bool setInstrumentHeaderVisible;

            if (this.GlobalProperties.UseCustomHeaderVisibility)
            {
                setInstrumentHeaderVisible = this.HeaderVisible;
            }
            else
            {
                setInstrumentHeaderVisible = this.GlobalProperties.InstrumentHeaderVisible;
            }

            bool displayVariableInfo;

            if (this.GlobalProperties.UseCustomHeaderVisibility)
            {
                displayVariableInfo = this.DisplayVarInfo;
            }
            else
            {
                displayVariableInfo = this.GlobalProperties.DisplayVariableInfo;
            }

            // The values come from the instrument when custom header visibility is on, and from
            // the global settings otherwise. Line 1 holds the variable details and is hidden on
            // its own when variable info is off.
            if (setInstrumentHeaderVisible)
            {
                this.Header.Configuration.Visible = true;

                if (displayVariableInfo)
                {
                    this.Header.Lines.Item(1).Configuration.Visible = true;
                    // The parent-mode flag is set after Visible when showing and before Visible
                    // when hiding. Both paths keep this order.
                    this.Header.Lines.Item(1).Configuration.VisibleParentModeEnabled = true;
                }
                else
                {
                    this.Header.Lines.Item(1).Configuration.VisibleParentModeEnabled = false;
                    this.Header.Lines.Item(1).Configuration.Visible = false;
                }
            }
            else
            {
                this.Header.Configuration.Visible = false;
            }

            this.NotifyChildWindowsChanged();
            this.UpdateWindow(this.VariableRowArray.Handle);
        }

        /// <summary>
        /// Updates the header font. Sets the global fonts to the header.
        /// </summary>
        private void UpdateHeaderFont()
        {
            // The header uses the global fonts, not the instrument's custom fonts.
            this.Header.Lines.Item(0).Design.Font = this.GlobalProperties.HeaderCaptionFont;
            Font globalTextFont = this.GlobalProperties.TextFont;
            this.Header.Lines.Item(1).Design.Font = globalTextFont;
            this.headerCellConversionMode.Design.Font = globalTextFont;
            this.headerCellDescription.Design.Font = globalTextFont;
            this.headerCellIncrements.Design.Font = globalTextFont;
            this.headerCellInstrumentName.Design.Font = globalTextFont;
            this.headerCellRange.Design.Font = globalTextFont;
            this.headerCellUnit.Design.Font = globalTextFont;
            this.headerCellVariableName.Design.Font = globalTextFont;
            this.NotifyChildWindowsChanged();
        }

        /// <summary>
        /// Updates header part depending on variable changes.
        /// </summary>
        private void UpdateVariableDependentHeaderParts()
        {
            // The header shows variable details only for one selected row while the grid is
            // enabled. Otherwise every variable text is cleared.
            if (this.VariableRowArray.Rows.SingleSelectedRow is VariableRow variableRow && this.VariableRowArray.Enabled)
            {
                this.headerCellVariableName.Text = variableRow.VariableManager.DisplayName;

                StringBuilder sb = new StringBuilder();

                // The unit appears in brackets only in converted mode and only when it is not
                // empty. Example: unit V gives "[V]".
                if (variableRow.VariableManager.ValueConversionMode == ValueConversionMode.Converted && variableRow.VariableManager.Unit != string.Empty)
                {
                    sb.Append('[');
                    sb.Append(variableRow.VariableManager.Unit);
                    sb.Append(']');
                }

                this.headerCellUnit.Text = sb.ToString();
                sb = new StringBuilder();

                // String variables show no range. Other variables show min..max in invariant
                // culture. Example: 0 and 100 give "0..100".
                if (variableRow.VariableManager.VariableCharacteristics != VaVariableCharacteristicsConstants.vcString)
                {
                    sb.Append(variableRow.VariableManager.MinWeak.ToStringOverride(System.Globalization.CultureInfo.InvariantCulture));
                    sb.Append("..");
                    sb.Append(variableRow.VariableManager.MaxWeak.ToStringOverride(System.Globalization.CultureInfo.InvariantCulture));
                }

                this.headerCellRange.Text = sb.ToString();
                this.headerCellConversionMode.Text = variableRow.VariableManager.ConversionModeName;
                this.headerCellIncrements.Text = variableRow.VariableManager.IncrementString;
                this.headerCellDescription.Text = variableRow.VariableManager.Description;
            }
            else
            {
                this.headerCellRange.Text = string.Empty;
                this.headerCellConversionMode.Text = string.Empty;
                this.headerCellIncrements.Text = string.Empty;
                this.headerCellDescription.Text = string.Empty;
                this.headerCellVariableName.Text = string.Empty;
                this.headerCellUnit.Text = string.Empty;
            }

            this.Invalidate(this.Header.Bounds);
        }

        /// <summary>
        /// Multi variable Array Instrument Auto Scroll Area.
        /// </summary>
        internal enum ScrollArea
        {
            /// <summary>
            /// Auto-scroll is not required.
            /// </summary>
            None,

            /// <summary>
            /// Auto-scroll is required since top is beyond client area.
            /// </summary>
            Top,

            /// <summary>
            /// Auto-scroll is required since bottom is beyond client area.
            /// </summary>
            Bottom
        }
    }
}
