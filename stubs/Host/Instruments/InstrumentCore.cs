// Stand-in for the host framework: the visible instrument (place in the layout, painting, selection,
// active state, input forwarding, child windows, automation basics).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation.Enums;
using torneTec.Common.Keyboard;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Common;
using torneTec.Visualization.Instruments.Header;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Instruments
{
    [Serializable]
    public abstract class InstrumentCore : InstrumentRoot, IInstrumentCoreInternal, IViInstrumentCoreEvents, IViInstrumentCoreUserInputEvents, ISupportsBorderInternal, ISupportsCustomColorInternal, ISupportsCustomFontInternal, IZOrderInternal
    {
        private const int WindowMessageKeyDown = 0x0100;
        private const int WindowMessageKeyUp = 0x0101;
        private const int WindowMessageChar = 0x0102;
        private const int WindowMessageSysKeyDown = 0x0104;
        private const int WindowMessageMouseWheel = 0x020A;

        [NonSerialized]
        private readonly List<IntPtr> childWindows = new List<IntPtr>();

        [NonSerialized]
        private AutomationEventTable automationEvents = new AutomationEventTable();

        [NonSerialized]
        private SensitiveRegion sensitiveRegion;

        [NonSerialized]
        private InstrumentScript instrumentScript = new InstrumentScript();

        [NonSerialized]
        private InstrumentGlobalProperties globalProperties = new InstrumentGlobalProperties();

        [NonSerialized]
        private IInstrumentContainer instrumentContainer;

        [NonSerialized]
        private IBackground background;

        [NonSerialized]
        private OpEltCollection opElts;

        [NonSerialized]
        private CaptionCollection captions;

        private Rectangle clientPosition;
        private bool isActive = true;

        [NonSerialized]
        private bool visible = true;
        private bool isSelected;
        private bool isMainItem;
        private bool useCustomColors;
        private bool useCustomFonts;
        private SelectionBorderStyle selectionBorderStyle;

        protected InstrumentCore()
        {
            this.sensitiveRegion = new SensitiveRegion(this.Invalidate);
            this.ColorProvider = new ControlColorProvider();
            this.InstrumentBorder = new InstrumentBorder();
            this.CustomProperties = new CustomPropertyCollection();
            this.CustomProperties.PropertyChanged += this.CustomProperties_PropertyChanged;
        }

        protected InstrumentCore(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.childWindows = new List<IntPtr>();
            this.automationEvents = new AutomationEventTable();
            this.sensitiveRegion = new SensitiveRegion(this.Invalidate);
            this.instrumentScript = new InstrumentScript();
            this.globalProperties = new InstrumentGlobalProperties();
            this.visible = true;
            this.clientPosition = (Rectangle)info.GetValue("ClientPosition", typeof(Rectangle));
            this.Bounds = this.clientPosition;
            this.isActive = info.GetBoolean("Active");
            this.useCustomColors = info.GetBoolean("UseCustomColors");
            this.useCustomFonts = info.GetBoolean("UseCustomFonts");
            this.globalProperties.UseCustomHeaderVisibility = info.GetBoolean("UseCustomHeaderVisibility");
            this.ColorProvider = (IControlColorProvider)info.GetValue("ColorProvider", typeof(IControlColorProvider));
            this.InstrumentBorder = (InstrumentBorder)info.GetValue("InstrumentBorder", typeof(InstrumentBorder));
            this.CustomProperties = (CustomPropertyCollection)info.GetValue("CustomProperties", typeof(CustomPropertyCollection));
        }

        #region Events
        [field: NonSerialized]
        public event EventHandler SelectionChanged;

        event IInstrumentCoreEvents_CustomPropertyChanged_EventHandler IViInstrumentCoreEvents.CustomPropertyChanged
        {
            add => this.automationEvents.Add("CustomPropertyChanged", value);
            remove => this.automationEvents.Remove("CustomPropertyChanged", value);
        }

        event IInstrumentCoreEvents_Deleting_EventHandler IViInstrumentCoreEvents.Deleting
        {
            add => this.automationEvents.Add("Deleting", value);
            remove => this.automationEvents.Remove("Deleting", value);
        }

        event IInstrumentCoreEvents_SelectionStateChanged_EventHandler IViInstrumentCoreEvents.SelectionStateChanged
        {
            add => this.automationEvents.Add("SelectionStateChanged", value);
            remove => this.automationEvents.Remove("SelectionStateChanged", value);
        }

        event IInstrumentCoreUserInputEvents_KeyDown_EventHandler IViInstrumentCoreUserInputEvents.KeyDown
        {
            add => this.automationEvents.Add("KeyDown", value);
            remove => this.automationEvents.Remove("KeyDown", value);
        }

        event IInstrumentCoreUserInputEvents_KeyPress_EventHandler IViInstrumentCoreUserInputEvents.KeyPress
        {
            add => this.automationEvents.Add("KeyPress", value);
            remove => this.automationEvents.Remove("KeyPress", value);
        }

        event IInstrumentCoreUserInputEvents_KeyUp_EventHandler IViInstrumentCoreUserInputEvents.KeyUp
        {
            add => this.automationEvents.Add("KeyUp", value);
            remove => this.automationEvents.Remove("KeyUp", value);
        }

        event IInstrumentCoreUserInputEvents_MouseClick_EventHandler IViInstrumentCoreUserInputEvents.MouseClick
        {
            add => this.automationEvents.Add("MouseClick", value);
            remove => this.automationEvents.Remove("MouseClick", value);
        }

        event IInstrumentCoreUserInputEvents_MouseDoubleClick_EventHandler IViInstrumentCoreUserInputEvents.MouseDoubleClick
        {
            add => this.automationEvents.Add("MouseDoubleClick", value);
            remove => this.automationEvents.Remove("MouseDoubleClick", value);
        }

        event IInstrumentCoreUserInputEvents_MouseDown_EventHandler IViInstrumentCoreUserInputEvents.MouseDown
        {
            add => this.automationEvents.Add("MouseDown", value);
            remove => this.automationEvents.Remove("MouseDown", value);
        }

        event IInstrumentCoreUserInputEvents_MouseEnter_EventHandler IViInstrumentCoreUserInputEvents.MouseEnter
        {
            add => this.automationEvents.Add("MouseEnter", value);
            remove => this.automationEvents.Remove("MouseEnter", value);
        }

        event IInstrumentCoreUserInputEvents_MouseHover_EventHandler IViInstrumentCoreUserInputEvents.MouseHover
        {
            add => this.automationEvents.Add("MouseHover", value);
            remove => this.automationEvents.Remove("MouseHover", value);
        }

        event IInstrumentCoreUserInputEvents_MouseLeave_EventHandler IViInstrumentCoreUserInputEvents.MouseLeave
        {
            add => this.automationEvents.Add("MouseLeave", value);
            remove => this.automationEvents.Remove("MouseLeave", value);
        }

        event IInstrumentCoreUserInputEvents_MouseMove_EventHandler IViInstrumentCoreUserInputEvents.MouseMove
        {
            add => this.automationEvents.Add("MouseMove", value);
            remove => this.automationEvents.Remove("MouseMove", value);
        }

        event IInstrumentCoreUserInputEvents_MouseUp_EventHandler IViInstrumentCoreUserInputEvents.MouseUp
        {
            add => this.automationEvents.Add("MouseUp", value);
            remove => this.automationEvents.Remove("MouseUp", value);
        }

        event IInstrumentCoreUserInputEvents_MouseWheel_EventHandler IViInstrumentCoreUserInputEvents.MouseWheel
        {
            add => this.automationEvents.Add("MouseWheel", value);
            remove => this.automationEvents.Remove("MouseWheel", value);
        }
        #endregion

        #region Properties
        /// <summary>The handlers of the automation events, by event name.</summary>
        [Browsable(false)]
        public AutomationEventTable AutomationEvents => this.automationEvents;

        /// <summary>The instrument's rectangle in the layout window; setting it lays the instrument out anew.</summary>
        [Browsable(false)]
        public Rectangle ClientPosition
        {
            get => this.clientPosition;
            set
            {
                if (value == this.clientPosition && value == this.Bounds)
                {
                    return;
                }

                this.Invalidate();
                this.clientPosition = value;
                this.SetExtent(value);
                this.Invalidate();
                this.OnPropertyChanged(nameof(this.ClientPosition));
                this.SetModified();
            }
        }

        /// <summary>The whole place of the instrument in the layout, captions included (the stand-in puts none outside ClientPosition).</summary>
        [Browsable(false)]
        public Rectangle Position => this.clientPosition;

        /// <summary>False while the host hides the instrument (it is then not painted).</summary>
        [Browsable(false)]
        public bool Visible
        {
            get => this.visible;
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    this.instrumentContainer?.ContainerWindow?.Invalidate(this.Bounds);
                }
            }
        }

        /// <summary>The rectangle that the last SetExtent gave the instrument.</summary>
        [Browsable(false)]
        public Rectangle Bounds { get; private set; }

        [Browsable(false)]
        public IControlColorProvider ColorProvider { get; }

        [Browsable(false)]
        public InstrumentBorder InstrumentBorder { get; }

        [Browsable(false)]
        public InstrumentGlobalProperties GlobalProperties => this.globalProperties;

        [Browsable(false)]
        public IInstrumentContainer InstrumentContainer => this.instrumentContainer;

        [Browsable(false)]
        public ClientComponentAccessProvider ClientComponentAccessProvider => this.instrumentContainer?.ClientComponents;

        [Browsable(false)]
        public SensitiveRegion SensitiveRegion => this.sensitiveRegion;

        [Browsable(false)]
        public InstrumentScript InstrumentScript => this.instrumentScript;

        [Browsable(false)]
        public CustomPropertyCollection CustomProperties { get; }

        [Browsable(false)]
        public IBackground Background => this.background;

        [Browsable(false)]
        public OpEltCollection OpElts => this.opElts;

        [Browsable(false)]
        public CaptionCollection Captions => this.captions;

        [Browsable(false)]
        public bool IsActive => this.isActive;

        [Browsable(false)]
        public bool IsDeleted { get; private set; }

        [Browsable(false)]
        public virtual bool IsValid => !this.IsDeleted;

        /// <summary>True between OnStartCreating and OnEndCreating.</summary>
        [Browsable(false)]
        public bool IsCreating { get; private set; }

        [Browsable(false)]
        public override bool IsLayoutLocked => this.instrumentContainer?.IsLayoutLocked ?? false;

        [Browsable(false)]
        public virtual bool IsInstrumentScriptAttached => this.instrumentScript.IsAttached;

        [Browsable(false)]
        public virtual bool AllowValueUpdateIfInvisible => false;

        [Browsable(false)]
        public virtual bool Enabled => this.isActive;

        /// <summary>The keyboard context the host's key bindings are looked up in while the instrument has the focus.</summary>
        [Browsable(false)]
        public virtual IKeyboardContext KeyboardContext => new KeyboardContextImpl("Instrument", null);

        [Browsable(false)]
        public bool UseCustomColors
        {
            get => this.useCustomColors;
            set
            {
                if (this.useCustomColors != value)
                {
                    this.useCustomColors = value;
                    this.OnPropertyChanged(nameof(this.UseCustomColors));
                    this.SetModified();
                    this.Invalidate();
                }
            }
        }

        [Browsable(false)]
        public bool UseCustomFonts
        {
            get => this.useCustomFonts;
            set
            {
                if (this.useCustomFonts != value)
                {
                    this.useCustomFonts = value;
                    this.OnPropertyChanged(nameof(this.UseCustomFonts));
                    this.SetModified();
                    this.Invalidate();
                }
            }
        }

        protected virtual bool IsCopyValueSupported => true;

        bool IInstrumentCoreInternal.Active
        {
            get => this.isActive;
            set => this.SetActive(value);
        }

        string IInstrumentCoreInternal.CustomData
        {
            get => this.CustomData;
            set
            {
                this.CustomData = value;
                this.SetModified();
            }
        }

        object IInstrumentCoreInternal.CustomProperties => this.CustomProperties;

        string IInstrumentCoreInternal.Description
        {
            get => this.Description;
            set
            {
                this.Description = value;
                this.SetModified();
            }
        }

        bool IInstrumentCoreInternal.IsMainItem
        {
            get => this.isMainItem;
            set
            {
                if (value)
                {
                    this.Select(false);
                }

                this.SetMainItemState(value);
            }
        }

        string IInstrumentCoreInternal.LayoutName => this.instrumentContainer?.LayoutContext?.Name ?? string.Empty;

        string IInstrumentCoreInternal.Name
        {
            get => this.Name;
            set => this.Name = value;
        }

        object IInstrumentCoreInternal.Parent => this.instrumentContainer?.LayoutContext;

        IRectangle IInstrumentCoreInternal.Position => new InstrumentPosition(() => this.ClientPosition, r => this.ClientPosition = r);

        object IInstrumentCoreInternal.ProcessControl => this.instrumentContainer;

        object IInstrumentCoreInternal.Script => this.instrumentScript;

        bool IInstrumentCoreInternal.Selected => this.isSelected;

        SelectionBorderStyle IInstrumentCoreInternal.SelectionBorderStyle
        {
            get => this.selectionBorderStyle;
            set
            {
                this.selectionBorderStyle = value;
                this.Invalidate();
            }
        }

        string IInstrumentCoreInternal.ToolTip
        {
            get => this.ToolTip;
            set
            {
                this.ToolTip = value;
                this.SetModified();
            }
        }

        string IInstrumentCoreInternal.TypeName => this.GetType().Name;

        int IInstrumentCoreInternal.UniqueID => this.UniqueID;

        IViBorder ISupportsBorderInternal.Border => this.InstrumentBorder;

        bool ISupportsCustomColorInternal.UseCustomColors
        {
            get => this.UseCustomColors;
            set => this.UseCustomColors = value;
        }

        bool ISupportsCustomFontInternal.UseCustomFonts
        {
            get => this.UseCustomFonts;
            set => this.UseCustomFonts = value;
        }
        #endregion

        #region Host entry points (called by the layout window)
        /// <summary>
        /// The host's creation steps: the instrument joins the container, OnStartCreating,
        /// OnEndCreating, then its extent is set to the bounds.
        /// </summary>
        public void PerformCreate(IInstrumentContainer container, Rectangle bounds)
        {
            this.AttachContainer(container);
            this.IsCreating = true;
            this.OnStartCreating();
            this.OnEndCreating();
            this.IsCreating = false;
            this.clientPosition = bounds;
            this.SetExtent(bounds);
            this.Invalidate();
        }

        /// <summary>Gives the instrument its container (and so the host's services) before it is created.</summary>
        public void AttachContainer(IInstrumentContainer container)
        {
            this.instrumentContainer = container;
            this.globalProperties.Attach(container?.GlobalSettings);
        }

        /// <summary>Lays the instrument out again in its ClientPosition (after its child windows or header changed).</summary>
        public void RefreshExtent()
        {
            if (!this.IsCreating && !this.IsDeleted && this.instrumentContainer is not null)
            {
                this.SetExtent(this.clientPosition);
                this.Invalidate();
            }
        }

        public void PerformDraw(PaintEventArgs e)
        {
            this.Draw(e);
        }

        public void PerformMouseDown(MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }

        public void PerformMouseMove(MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }

        public void PerformMouseUp(MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }

        public void PerformMouseDoubleClick(MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        public void PerformMouseEnter(EventArgs e)
        {
            this.automationEvents.Raise("MouseEnter", this);
        }

        public void PerformMouseHover(EventArgs e)
        {
            this.automationEvents.Raise("MouseHover", this);
        }

        public void PerformMouseLeave(EventArgs e)
        {
            this.OnMouseLeave(e);
        }

        public void PerformWindowMessage(Message msg)
        {
            this.OnWindowMessage(msg);
        }

        public void PerformPreFilterMessage(Message msg, ref bool terminate)
        {
            this.PreFilterMessage(msg, ref terminate);
        }

        /// <summary>Hands a command string to the instrument; true when it was handled.</summary>
        public bool PerformCommand(string command)
        {
            if (this.IsDeleted)
            {
                return false;
            }

            return this.HandleCommandMessage(command);
        }

        public InstrRegionType QueryHitPointEx(Point point)
        {
            return this.QueryHitPointExInternal(point);
        }

        /// <summary>Set by the container when it selects or deselects the instrument.</summary>
        public void SetSelectionState(bool selected)
        {
            if (this.isSelected == selected)
            {
                return;
            }

            this.isSelected = selected;

            if (selected)
            {
                this.OnSelected();
            }
            else
            {
                this.OnDeselected();
            }

            this.automationEvents.Raise("SelectionStateChanged", this, selected);
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);
            this.Invalidate();
        }

        /// <summary>Set by the container when the instrument becomes or stops being the main item of the selection.</summary>
        public void SetMainItemState(bool mainItem)
        {
            if (this.isMainItem != mainItem)
            {
                this.isMainItem = mainItem;
                this.OnMainItemStateChanged(mainItem);
                this.Invalidate();
            }
        }

        public void SetActive(bool active)
        {
            if (this.isActive != active)
            {
                this.isActive = active;
                this.OnActiveStateChanged(this, new ActiveStateChangedEventArgs(active));
                this.SetModified();
                this.Invalidate();
            }
        }
        #endregion

        #region Public methods
        public bool IsSelected()
        {
            return this.isSelected;
        }

        public bool IsMainItem()
        {
            return this.isMainItem;
        }

        public void Select(bool multiSelection = false)
        {
            if (this.instrumentContainer is not null)
            {
                this.instrumentContainer.SelectInstrument(this, multiSelection);
            }
            else
            {
                this.SetSelectionState(true);

                if (!multiSelection)
                {
                    this.SetMainItemState(true);
                }
            }
        }

        public void Deselect()
        {
            if (this.instrumentContainer is not null)
            {
                this.instrumentContainer.DeselectInstrument(this);
            }
            else
            {
                this.SetMainItemState(false);
                this.SetSelectionState(false);
            }
        }

        /// <summary>Deletes the instrument: it is deselected, Deleting, OnStartDeleting, then it leaves its container.</summary>
        public void Delete()
        {
            if (this.IsDeleted)
            {
                return;
            }

            this.Deselect();
            this.automationEvents.Raise("Deleting", this);
            this.OnStartDeleting();
            this.IsDeleted = true;
            this.globalProperties.Detach();
            this.OnValidStateChanged();
            IInstrumentContainer container = this.instrumentContainer;
            container?.RemoveInstrument(this);
            container?.ContainerWindow?.Invalidate(this.Bounds);
        }

        public void Invalidate()
        {
            this.PerformInvalidation();
        }

        public void Invalidate(Rectangle rectangle)
        {
            this.instrumentContainer?.ContainerWindow?.Invalidate(rectangle);
        }

        /// <summary>Registers a child window of the instrument (it counts for IsChild).</summary>
        public void AddWindow(IntPtr handle)
        {
            if (handle != IntPtr.Zero && !this.childWindows.Contains(handle))
            {
                this.childWindows.Add(handle);
                this.NotifyChildWindowsChanged();
            }
        }

        /// <summary>Repaints a child window of the instrument now.</summary>
        public void UpdateWindow(IntPtr handle)
        {
            Control control = Control.FromHandle(handle);

            if (control is not null)
            {
                control.Invalidate(true);
                control.Update();
            }
        }

        public void NotifyChildWindowsChanged()
        {
            this.instrumentContainer?.OnChildWindowsChanged(this);
            this.Invalidate();
        }

        /// <summary>The host's service of type T, or null.</summary>
        public T GetClientComponent<T>()
            where T : class
        {
            return this.ClientComponentAccessProvider?.GetClientComponent<T>();
        }

        public virtual void HandleSearchResultCallback(Guid variableManagerGuid)
        {
            this.Select(false);
        }

        public virtual void EnableUserInput()
        {
            (this.instrumentContainer?.ContainerWindow as Control)?.Focus();
        }

        public virtual ContextMenuStrip GetContextMenu(Point point)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem deleteItem = new ToolStripMenuItem("Delete instrument") { Enabled = !this.IsLayoutLocked };
            deleteItem.Click += (sender, e) => this.Delete();
            menu.Items.Add(deleteItem);
            return menu;
        }

        /// <summary>The context menu for the keyboard, shown at the instrument's top left.</summary>
        public virtual ContextMenuStrip GetContextMenuAndPosition(out Point point)
        {
            point = this.ClientPosition.Location;
            return this.GetContextMenu(point);
        }

        public virtual Cursor GetCursor(Point position, InstrRegionType region)
        {
            return region == InstrRegionType.Titlebar && !this.IsLayoutLocked ? Cursors.SizeAll : Cursors.Default;
        }

        /// <summary>Whether the instrument takes the mouse wheel at the point (the base does not).</summary>
        public virtual bool HandleMouseWheel(Point p)
        {
            return false;
        }

        public virtual bool IsChild(IntPtr hwnd)
        {
            return this.childWindows.Contains(hwnd);
        }

        /// <summary>The base handles the increment commands (for the selected element) and prohibits all others.</summary>
        public virtual CommandIDSupportedType IsCommandIDSupported(string commandId)
        {
            switch (commandId)
            {
                case "Visualization.Instruments.IncrementSmall":
                case "Visualization.Instruments.DecrementSmall":
                case "Visualization.Instruments.IncrementBig":
                case "Visualization.Instruments.DecrementBig":
                    return this.isActive ? CommandIDSupportedType.CommandIDIsSupported : CommandIDSupportedType.CommandIDSupportProhibition;
                case "Visualization.Instruments.Delete":
                    return this.IsLayoutLocked ? CommandIDSupportedType.CommandIDSupportProhibition : CommandIDSupportedType.CommandIDIsSupported;
                default:
                    return CommandIDSupportedType.CommandIDSupportProhibition;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ClientPosition", this.clientPosition);
            info.AddValue("Active", this.isActive);
            info.AddValue("UseCustomColors", this.useCustomColors);
            info.AddValue("UseCustomFonts", this.useCustomFonts);
            info.AddValue("UseCustomHeaderVisibility", this.globalProperties.UseCustomHeaderVisibility);
            info.AddValue("ColorProvider", this.ColorProvider, typeof(IControlColorProvider));
            info.AddValue("InstrumentBorder", this.InstrumentBorder);
            info.AddValue("CustomProperties", this.CustomProperties);
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            this.CustomProperties.PropertyChanged -= this.CustomProperties_PropertyChanged;
            this.CustomProperties.PropertyChanged += this.CustomProperties_PropertyChanged;
        }
        #endregion

        #region Overridables
        protected virtual IBackground CreateBackground()
        {
            return null;
        }

        protected virtual CaptionCollection CreateCaptionCollection()
        {
            return new CaptionCollection();
        }

        protected virtual OpEltCollection CreateOpEltCollection()
        {
            return new OpEltCollection();
        }

        /// <summary>Paints background, frame, drop highlight and selection frame into the container window.</summary>
        protected virtual void Draw(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            if (this.background is not null)
            {
                this.background.Paint(g, this.Bounds);
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(this.ColorProvider.Background))
                {
                    g.FillRectangle(brush, this.Bounds);
                }
            }

            this.InstrumentBorder.Paint(g);
            this.sensitiveRegion.Paint(g);

            if (this.isSelected)
            {
                Rectangle frame = this.Bounds;
                frame.Width -= 1;
                frame.Height -= 1;

                using (Pen pen = new Pen(this.isMainItem ? SystemColors.Highlight : SystemColors.ControlDarkDark) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                {
                    g.DrawRectangle(pen, frame);
                }
            }
        }

        /// <summary>The base knows no commands of its own but Delete; it reports what it handled.</summary>
        protected virtual bool HandleCommandMessage(string message)
        {
            if (message == "Visualization.Instruments.Delete" && !this.IsLayoutLocked)
            {
                this.Delete();
                return true;
            }

            return false;
        }

        protected virtual void OnActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            this.OnPropertyChanged("Active");
        }

        protected virtual void OnSelected()
        {
            this.OnObjectChanged();
        }

        protected virtual void OnDeselected()
        {
            this.OnObjectChanged();
        }

        protected virtual void OnMainItemStateChanged(bool newState)
        {
            this.Invalidate();
        }

        protected virtual void OnStartCreating()
        {
            this.background = this.CreateBackground();
            this.opElts = this.CreateOpEltCollection();
            this.captions = this.CreateCaptionCollection();
        }

        protected virtual void OnEndCreating()
        {
            this.NotifyChildWindowsChanged();
        }

        protected virtual void OnStartDeleting()
        {
            this.instrumentContainer?.ReleaseCapturedInstrument(this);
        }

        protected virtual void OnMouseDown(MouseEventArgs e)
        {
            this.automationEvents.Raise("MouseDown", this, ToAutomationButton(e.Button), ToAutomationShift(), e.X, e.Y);
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
            this.automationEvents.Raise("MouseMove", this, ToAutomationButton(e.Button), ToAutomationShift(), e.X, e.Y);
        }

        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            this.automationEvents.Raise("MouseUp", this, ToAutomationButton(e.Button), ToAutomationShift(), e.X, e.Y);
            this.automationEvents.Raise("MouseClick", this, ToAutomationButton(e.Button), ToAutomationShift(), e.X, e.Y);
        }

        protected virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
            this.automationEvents.Raise("MouseDoubleClick", this, ToAutomationButton(e.Button), ToAutomationShift(), e.X, e.Y);
        }

        protected virtual void OnMouseLeave(EventArgs e)
        {
            this.automationEvents.Raise("MouseLeave", this);
        }

        /// <summary>Window messages of the instrument's windows: the mouse wheel goes to the automation event.</summary>
        protected virtual void OnWindowMessage(Message msg)
        {
            if (msg.Msg == WindowMessageMouseWheel)
            {
                long wParam = msg.WParam.ToInt64();
                int delta = unchecked((short)((wParam >> 16) & 0xFFFF));
                int x = InstrumentManager.ReadLowWord(msg.LParam);
                int y = InstrumentManager.ReadHighWord(msg.LParam);
                this.automationEvents.Raise("MouseWheel", this, delta, ToAutomationShift(), x, y);
            }
        }

        protected virtual void PerformInvalidation()
        {
            this.instrumentContainer?.ContainerWindow?.Invalidate(this.Bounds);
        }

        /// <summary>Key messages before they are dispatched: they go to the automation key events unless a filter ended them.</summary>
        protected virtual void PreFilterMessage(Message msg, ref bool terminate)
        {
            if (terminate)
            {
                return;
            }

            int keyCode = (int)msg.WParam.ToInt64();

            switch (msg.Msg)
            {
                case WindowMessageKeyDown:
                case WindowMessageSysKeyDown:
                    this.automationEvents.Raise("KeyDown", this, keyCode, ToAutomationShift());
                    break;
                case WindowMessageKeyUp:
                    this.automationEvents.Raise("KeyUp", this, keyCode, ToAutomationShift());
                    break;
                case WindowMessageChar:
                    this.automationEvents.Raise("KeyPress", this, keyCode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>Hit test on the frame, then the client area.</summary>
        protected virtual InstrRegionType QueryHitPointExInternal(Point point)
        {
            if (!this.Bounds.Contains(point))
            {
                return InstrRegionType.TestUnknown;
            }

            InstrRegionType region = this.InstrumentBorder.QueryHitPointEx(point);
            return region != InstrRegionType.TestUnknown ? region : InstrRegionType.InstrRegionClient;
        }

        /// <summary>Takes the outer rectangle and returns the part inside the frame.</summary>
        protected virtual Rectangle SetExtent(Rectangle extentRect)
        {
            this.Bounds = extentRect;
            this.InstrumentBorder.Bounds = extentRect;
            return this.InstrumentBorder.GetInnerRectangle(extentRect);
        }

        protected virtual void OnValidStateChanged()
        {
        }
        #endregion

        #region IInstrumentCoreInternal / IZOrderInternal
        void IInstrumentCoreInternal.Delete()
        {
            this.Delete();
        }

        void IInstrumentCoreInternal.Deselect()
        {
            this.Deselect();
        }

        void IInstrumentCoreInternal.Redraw()
        {
            this.Invalidate();
        }

        void IInstrumentCoreInternal.Select()
        {
            this.Select(false);
        }

        void IInstrumentCoreInternal.SelectMulti()
        {
            this.Select(true);
        }

        void IZOrderInternal.MoveDown()
        {
            this.instrumentContainer?.ChangeZOrder(this, ZOrderChange.Down);
        }

        void IZOrderInternal.MoveToBottom()
        {
            this.instrumentContainer?.ChangeZOrder(this, ZOrderChange.ToBottom);
        }

        void IZOrderInternal.MoveToTop()
        {
            this.instrumentContainer?.ChangeZOrder(this, ZOrderChange.ToTop);
        }

        void IZOrderInternal.MoveUp()
        {
            this.instrumentContainer?.ChangeZOrder(this, ZOrderChange.Up);
        }
        #endregion

        private static int ToAutomationButton(MouseButtons button)
        {
            int result = 0;
            result |= (button & MouseButtons.Left) != 0 ? 1 : 0;
            result |= (button & MouseButtons.Right) != 0 ? 2 : 0;
            result |= (button & MouseButtons.Middle) != 0 ? 4 : 0;
            return result;
        }

        private static int ToAutomationShift()
        {
            Keys modifiers = Control.ModifierKeys;
            int result = 0;
            result |= (modifiers & Keys.Shift) != 0 ? 1 : 0;
            result |= (modifiers & Keys.Control) != 0 ? 2 : 0;
            result |= (modifiers & Keys.Alt) != 0 ? 4 : 0;
            return result;
        }

        private void CustomProperties_PropertyChanged(string name)
        {
            this.automationEvents.Raise("CustomPropertyChanged", this, name);
            this.SetModified();
        }
    }
}
