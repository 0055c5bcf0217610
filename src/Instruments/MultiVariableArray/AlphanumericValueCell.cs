/*
 * Shows an alphanumeric input cell inside a multi-variable array grid by hosting one
 * VariableVisualization per cell and acting as the link between the grid and that visualization.
 * The cell builds the visualization from its VariableManager, either in the normal constructor or
 * after deserialization, and hooks it to the array's color, font and display-format events.
 * Dispose detaches all of these again. Mouse events arrive in array coordinates, are hit-tested,
 * have the scroll offset removed and are then handed to the visualization, and the visualization's
 * repaint requests get the scroll values added before they reach the cell. Editing starts through
 * the visualization, and the control it returns becomes the array's ActiveEditingControl.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Enums;
    using torneTec.Visualization.Automation;
    using torneTec.Visualization.Automation.Internal;
    using torneTec.Visualization.Common;
    using torneTec.Visualization.Instruments.VariableVisualization;
    using torneTec.Visualization.Layouter;
    using torneTec.Visualization.PropertyGrid;

    /// <summary>
    /// Exposed to COM without a generated class interface, so COM clients see
    /// IViAlphanumericInputCell as the default interface and reach the cell only through its
    /// explicit members below.
    /// </summary>
    [Serializable()]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViAlphanumericInputCell))]
    public class AlphanumericValueCell : ValueColumnElement, IViAlphanumericInputCell, IParentWindow, IEditingControlCreatedReceiver, ICancelModeReceiver, IAlphanumericInputCellInternal
    {
        /// <summary>
        /// Stays null when there is no VariableManager, or when the manager's
        /// CreateVariableVisualization result is not a VariableVisualization, because it is
        /// assigned with an "as" cast.
        /// </summary>
        internal VariableVisualization VariableVisualization { get; private set; }
        /// <summary>
        /// Refers to the same object as VariableVisualization once initialization succeeds, and the
        /// mouse forwarding and hit refinement below call through it.
        /// </summary>
        private IInstrumentMouseInputReceiver visualizationMouseInputReceiver;

        /// <summary>
        /// A field initializer, so every constructor creates this invoker, including the
        /// serialization constructor.
        /// </summary>
        private STAInvoker m_STAInvoker = new torneTec.Common.Automation.STAInvoker();
        /// <summary>
        /// Set when a left press lands on the content area and cleared on mouse up, so that moves
        /// outside the content are still forwarded while the button is held.
        /// </summary>
        private bool mouseDown = false;

        /// <summary>
        /// The base constructor runs first, so VariableArray and VariableManager are available when
        /// the visualization and its event subscriptions are set up here.
        /// </summary>
        public AlphanumericValueCell(MultiVarArray variableArray, Row row, ColumnBase column)
          : base(variableArray, row, column)
        {
            this.InitializeAlphanumericValueCell();
        }

        /// <summary>
        /// Restores only the base state; the visualization and all event subscriptions are created
        /// later in OnDeserialization, once the object graph is complete.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        protected AlphanumericValueCell(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
        }

        #region torneTec.Visualization.Instruments.VariableArray.AlphanumericValueCell Members
        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        public override ValueCellTypes CellType
        {
            // Always reports Alphanumeric, and the COM CellType getter below returns this through
            // ICellInternal.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get { return ValueCellTypes.Alphanumeric; }
        }

        public override int PreferredHeight
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get
            {
                // Fallback height used while no visualization exists.
                int height = 10;

                if (VariableVisualization != null)
                {
                    // The 3 extra pixels match what DrawEnabled takes away from the bounds, so a
                    // visualization with a preferred height of 20 gets a 23-pixel cell and is
                    // drawn 20 pixels high.
                    height = VariableVisualization.PreferredHeight + 3;
                }

                return height;
            }
        }

        public override int PreferredWidth
        {
            // Adds the same 3 pixels as the height, so a preferred visualization width of 40 gives
            // a 43-pixel cell.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get { return this.VariableVisualization.PreferredWidth + 3; }
        }
        #endregion

        #region Class specific properties
        /// <summary>
        /// Sets or gets the range check of the cell.
        /// </summary>
        /// <value>A <see cref="RangeCheckObject"/> value.</value>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        [Browsable(true)]
        [SortOrder(99)]
        [VariableArrayDisplayName("VARIABLEARRAY_DISPLAYNAME_RANGECHECK")]
        [VariableArrayDescription("VARIABLEARRAY_DESCRIPTION_RANGECHECK")]
        [HelpID(503332920)]
        public override RangeCheckObject RangeChecker { get => base.RangeChecker; set => base.RangeChecker = value; }

        #endregion

        #region IAlphanumericValueCell interface
        /// <summary>
        /// Gets the type of the cell.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        torneTec.Common.Automation.Enums.VariableArrayCellTypeConstants IViAlphanumericInputCell.CellType
        {
            get
            {
                // When the invoker reports InvokeRequired, the getter wraps itself in a delegate
                // and runs through m_STAInvoker.Call, which returns the delegate's result. The
                // name string must match the full name of this explicit interface getter exactly,
                // because CreateDelegate looks the method up by name at run time and throws if it
                // is renamed.
                if (m_STAInvoker.InvokeRequired)
                {
                    var stFunc = (torneTec.Common.Automation.STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>), this, "torneTec.Visualization.Automation.IViAlphanumericInputCell.get_CellType");
                    return m_STAInvoker.Call<VariableArrayCellTypeConstants>(stFunc);
                }

                // The AutomationFlag is disposed when the block ends, whether a value is returned
                // or the exception is thrown.
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((ICellInternal)this).CellType;
                    }

                    // COM clients see this exception when the cell has become invalid, for example
                    // after it was removed from the array.
                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        IViRangeCheck IViAlphanumericInputCell.RangeCheck
        {
            get
            {
                // Same marshalling pattern as CellType: the delegate's name string has to match
                // this explicit getter's full name.
                if (m_STAInvoker.InvokeRequired)
                {
                    var stFunc = (torneTec.Common.Automation.STAInvoker.STACallWrapper<torneTec.Visualization.Automation.IViRangeCheck>)Delegate.CreateDelegate(typeof(torneTec.Common.Automation.STAInvoker.STACallWrapper<torneTec.Visualization.Automation.IViRangeCheck>), this, "torneTec.Visualization.Automation.IViAlphanumericInputCell.get_RangeCheck");
                    return m_STAInvoker.Call(stFunc);
                }

                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // Goes through the internal interface, which hands back the RangeChecker
                        // property.
                        return ((IAlphanumericInputCellInternal)this).RangeCheck;
                    }

                    throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                }
            }
        }
        #endregion

        #region IAlphanumericValueCellInternal
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        IViRangeCheck IAlphanumericInputCellInternal.RangeCheck
        {
            get
            {
                return this.RangeChecker;
            }
        }
        #endregion

        #region IParentWindow Members
        bool IParentWindow.Capture
        {
            // The cell counts as having capture only while the array's captured receiver is this
            // very cell.
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get => this.VariableArray.CapturedMouseReceiver == this;

            // Setting true makes the array route the mouse to this cell; setting false releases
            // capture for the whole array, not just for this cell.
            set
            {
                if (value)
                {
                    this.VariableArray.SetInternalCapture(this);
                }
                else
                {
                    this.VariableArray.ReleaseInternalCapture();
                }
            }
        }

        /// <summary>
        /// The cell has no cursor of its own, so reading or setting it acts on the array control.
        /// </summary>
        Cursor IParentWindow.Cursor
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get => this.VariableArray.Cursor;

            set => this.VariableArray.Cursor = value;
        }

        /// <summary>
        /// Hands the visualization the array control as its parent window.
        /// </summary>
        Control IParentWindow.Parent
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
            get { return this.VariableArray; }
        }
        #endregion

        #region ICancelModeReceiver
        /// <summary>
        /// Sends a left-button release with zero clicks at point (0,0) straight to the
        /// visualization when a press is in progress. It does not go through OnMouseUp, so base
        /// handling is not run.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public void CancelOperation()
        {
            // Without a press started on the content there is nothing to end, so nothing is sent.
            if (this.mouseDown)
            {
                ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
            }
        }
        #endregion

        #region Overrides of ValueColumnElement
        /// <summary>
        /// Draws the cell background and border through the base first, then the visualization on
        /// top of it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);
            // Text alignment is set back to centered on every draw.
            this.VariableVisualization.CurrentControlRenderer.TextAlignment = AlignmentConstants.Center;

            // Bounds are stored in scrolled array coordinates, while painting uses the visible,
            // scroll-free position.
            var rect = this.VariableArray.RemoveScrollOffset(this.Bounds);
            // With scroll-free bounds (100,50,43,23), the insets below give (101,51,40,20),
            // leaving a one-pixel border on each side plus one more pixel at the right and bottom.
            rect.X += 1;//so that the cell border is visible even for small cells
            rect.Y += 1;
            rect.Width -= 3;
            rect.Height -= 3;

            // Skips drawing when the cell is outside the repaint area, or when the bounds are 3
            // pixels or less in either direction so that the shrunken rectangle has no area.
            if (e.ClipRectangle.IntersectsWith(rect) == false || rect.Height <= 0 || rect.Width <= 0)
            {
                return;
            }

            // Position has to be set before Draw, because the visualization paints at whatever
            // position it was last given.
            this.VariableVisualization.Position = rect;
            this.VariableVisualization.Draw(e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void ExcludeClipRegion(System.Drawing.Graphics g)
        {
            base.ExcludeClipRegion(g);
            // Removes the whole cell, in scroll-free coordinates, from the clip region, so later
            // painting on the same Graphics leaves this cell alone.
            g.ExcludeClip(VariableArray.RemoveScrollOffset(this.Bounds));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override string GetDisplayName()
        {
            return Properties.Resources.AlphaNumericInput;
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written after the base data under its own key, so the version of this class can be
            // told apart from that of the base class.
            info.AddValue("AlphanumericValueCellVersion", 3);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Builds the visualization and event hooks that the serialization constructor skipped.
            this.InitializeAlphanumericValueCell();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnLButtonDown(MouseEventArgs e)
        {
            // The base handles the press first; only a press on the content area is passed on.
            base.OnLButtonDown(e);
            if (this.QueryHitPoint(new Point(e.X, e.Y)) == CellHitTypes.Content)
            {
                // Recorded before forwarding, so moves during a drag keep reaching the
                // visualization even once the pointer leaves the content area.
                mouseDown = true;
                ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnLButtonDown(LocalMouseEventArgs(e));
                // Repaints the whole array so the visualization's pressed state shows at once; the
                // null-conditional call skips this when there is no array.
                this.VariableArray?.Invalidate();
            }
        }

        /// <summary>
        /// Forwarded for any hit region, without a hit test and without calling the base.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnMouseDoubleClick(LocalMouseEventArgs(e));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnMouseEnter(EventArgs e)
        {
            // Base first on enter, while leave below forwards first and calls the base last, so
            // the visualization's hover handling is nested inside the base's.
            base.OnMouseEnter(e);
            ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnMouseEnter(e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnMouseLeave(EventArgs e)
        {
            ((IMouseInputReceiver)visualizationMouseInputReceiver).OnMouseLeave(e);
            base.OnMouseLeave(e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves are forwarded over the content area, or anywhere while a press that began on
            // the content is held.
            if (this.QueryHitPoint(new Point(e.X, e.Y)) == CellHitTypes.Content || this.mouseDown)
            {
                ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnMouseMove(LocalMouseEventArgs(e));
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnMouseUp(MouseEventArgs e)
        {
            // The flag is cleared before forwarding, so a move raised while handling the release
            // is no longer treated as a drag.
            this.mouseDown = false;
            ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnMouseUp(LocalMouseEventArgs(e));
            base.OnMouseUp(e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override void OnRButtonDown(MouseEventArgs e)
        {
            // Right presses are forwarded for any hit region, after the base has handled them.
            base.OnRButtonDown(e);
            ((IMouseInputReceiver)this.visualizationMouseInputReceiver).OnRButtonDown(LocalMouseEventArgs(e));
        }
        #endregion

        #region overrides of Cell
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override InstrRegionType QueryHitPointEx(Point point)
        {
            InstrRegionType retVal = base.QueryHitPointEx(point);

            // Only content hits are refined by the visualization, using the
            // scroll-free point.
            if (retVal == InstrRegionType.Content)
            {
                // The point is converted to visualization coordinates the same way
                // LocalMouseEventArgs converts mouse events.
                RemoveScrollOffset(ref point);
                // The visualization's answer replaces Content, so callers can get a finer region
                // type from inside the cell.
                retVal = this.visualizationMouseInputReceiver.QueryHitPointEx(point);
            }

            return retVal;
        }

        public override void RangeCheckStateChanged()
        {
            base.RangeCheckStateChanged();
            // Copies the range check state onto the visualization so it can show it;
            // InitializeAlphanumericValueCell also calls this, so a new or deserialized cell
            // starts with the current state.
            this.VariableVisualization.RangeCheckState = this.RangeChecker.RangeCheckState;
        }
        #endregion

        #region ToString portion of ValueColumnElement

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        public override string ToString()
        {
            return Properties.Resources.VARIABLEARRAY_CLASSNAME_ALPHANUMERICVALUECELL;
        }
        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        void IEditingControlCreatedReceiver.ControlCreated(IEditingControl control)
        {
            // The array is told about the new editor before it is configured and shown.
            this.VariableArray.ActiveEditingControl = control;

            if (control is TextBox ctrl)
            {
                // A TextBox editor is switched to multiline and sized by the current renderer, so
                // it fits the cell's edit area.
                ctrl.Multiline = true;
                ctrl.Size = this.VariableVisualization.CurrentControlRenderer.GetEditBoxSize();
            }

            if (control is Control ctrl2)
            {
                // A control, a combo box as well, takes the focus only once it is shown.
                ctrl2.Visible = true;
                ctrl2.Focus();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        void IParentWindow.Invalidate(Rectangle rect)
        {
            // Converts a rectangle from the visualization into array coordinates by adding both
            // scroll values: with a horizontal scroll of 30 and a vertical scroll of 0, a
            // rectangle at (10,5) is invalidated at (40,5).
            Rectangle invalidatedRect = new Rectangle(rect.X + VariableArray.HorizontalScrollValue,
                                                                                        rect.Y  + VariableArray.VerticalScrollValue,
                                                                                        rect.Width,
                                                                                        rect.Height);
            this.Invalidate(invalidatedRect);
        }

        /// <summary>
        /// The extended start returns the editing control, which the array keeps as its active one.
        /// </summary>
        internal override void DropDownComboBox()
        {
            //set active editing control to management class
            this.VariableArray.ActiveEditingControl = this.VariableVisualization.StartEditingExtended();
        }

        internal override void PressButton()
        {
            // Starts editing only when no editor is active yet, so pressing the button again does
            // not replace an open editor.
            base.PressButton();

            if (this.VariableArray.ActiveEditingControl is null)
            {
                this.StartEditing();
            }
        }

        internal override void StartEditing()
        {
            // Editing started without a key; the returned control becomes the array's active
            // editor.
            this.VariableArray.ActiveEditingControl = this.VariableVisualization.StartEditing();
        }

        internal override void StartEditing(int key, Keys modifier)
        {
            // Starts editing from a key press, passing the key and its modifiers on to the
            // visualization.
            this.VariableArray.ActiveEditingControl = this.VariableVisualization.StartEditingByKey(key, modifier);
        }

        protected override void Dispose(bool disposing)
        {
            // Removal works because a new delegate built for the same target and method counts as
            // equal to the one that was added.
            if (this.VariableVisualization is not null)
            {
                this.VariableVisualization.ValueChangedByUserInput -= new EventHandler(VariableVisualization_ValueChangedByUserInput);
                this.VariableVisualization.EndValueChangeByUserInput -= new EventHandler(VariableVisualization_EndValueChangeByUserInput);
                this.VariableVisualization.BeginValueChangeByUserInput -= new EventHandler(VariableVisualization_BeginValueChangeByUserInput);
            }
            // Color and font handlers were added even when no visualization existed, so they are
            // removed unconditionally as well.
            this.VariableArray.ColorProvider.ColorsChanged -= new EventHandler(ColorsChanged);
            this.VariableArray.FontProvider.FontChanged -= new EventHandler(FontChanged);
            // The visualization is disposed only after its handlers are detached, so none of them
            // runs on a disposed object.
            this.VariableVisualization?.Dispose();
            // Removes handlers from the display format chosen by the current conversion mode,
            // which is the one OnValueConversionModeChanged left subscribed.
            this.UnregisterDisplayformatEvents();

            // The base is disposed last, after VariableArray and VariableManager have been used
            // for unsubscribing.
            base.Dispose(disposing);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void ColorsChanged(object sender, EventArgs e)
        {
            // Colors are re-read from the provider whenever the array's colors change.
            this.InitColors();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void FontChanged(object sender, EventArgs e)
        {
            // The visualization always uses the provider's NumericInputFont, both on font changes
            // and during initialization.
            this.VariableVisualization.Font = this.VariableArray.FontProvider.NumericInputFont;
        }

        private void InitColors()
        {
            // Nothing happens without a visualization, so this handler is harmless in cells that
            // have none.
            if (VariableVisualization is not null)
            {
                VariableVisualization.OverflowColor = VariableArray.ColorProvider.UnderflowUnselected;
                VariableVisualization.UnderflowColor = VariableArray.ColorProvider.UnderflowUnselected;
                VariableVisualization.HotTrackColorBegin = VariableArray.ColorProvider.HotTrackingBorderBegin;
                VariableVisualization.HotTrackColorEnd = VariableArray.ColorProvider.HotTrackingBorderEnd;
                VariableVisualization.ForegroundLeftUp = VariableArray.ColorProvider.DisabledLeftUp;
                VariableVisualization.ForegroundRightDown = VariableArray.ColorProvider.DisabledRightDown;
            }
        }

        private void InitializeAlphanumericValueCell()
        {
            // Without a manager the cell gets no visualization, but the color, font and
            // range-check steps at the end still run.
            IVariableVisualizationProvider variableManager = VariableManager;

            if (variableManager is not null)
            {
                VariableVisualization = variableManager.CreateVariableVisualization() as VariableVisualization;

                if (VariableVisualization is not null)
                {
                    // Makes this cell the visualization's IParentWindow, whose members map
                    // capture, cursor and repaint onto the array.
                    this.VariableVisualization.ParentWindow = this;
                    this.VariableVisualization.Font = VariableArray.FontProvider.NumericInputFont;
                    this.VariableVisualization.CurrentControlRenderer.TextAlignment = AlignmentConstants.Center;
                    this.VariableVisualization.ValueChangedByUserInput += new EventHandler(VariableVisualization_ValueChangedByUserInput);
                    this.VariableVisualization.EndValueChangeByUserInput += new EventHandler(VariableVisualization_EndValueChangeByUserInput);
                    this.VariableVisualization.BeginValueChangeByUserInput += new EventHandler(VariableVisualization_BeginValueChangeByUserInput);
                    // The mouse receiver is assigned only together with a successfully created
                    // visualization.
                    this.visualizationMouseInputReceiver = this.VariableVisualization;
                }

                this.InitColors();
            }

            // Subscribed on every initialization, and Dispose removes exactly these handlers.
            VariableArray.ColorProvider.ColorsChanged += new EventHandler(ColorsChanged);
            VariableArray.FontProvider.FontChanged += new EventHandler(FontChanged);

            // Display-format hooks depend on the manager's current conversion mode, so they are
            // attached only after the visualization exists.
            RegisterDisplayformatEvents();
            // Pushes the current range check state into the new visualization.
            RangeCheckStateChanged();
        }

        /// <summary>
        /// Converts a Mouse Event which coordinates will be used by the <see cref="VariableVisualization"/> class.
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        /// <returns>A converted local <see cref="MouseEventArgs"/> instance.</returns>
        private MouseEventArgs LocalMouseEventArgs(MouseEventArgs e)
        {
            // Location is copied into a local so RemoveScrollOffset can adjust it by reference
            // without changing the original event.
            Point p = e.Location;
            this.RemoveScrollOffset(ref p);

            // Button, click count and wheel delta are kept unchanged; only the position changes.
            return new MouseEventArgs(e.Button,
                                                        e.Clicks,
                                                        p.X,
                                                        p.Y,
                                                        e.Delta);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose-Objekte vor Verlust des Bereichs", Justification = "Application Controller")]
        private void OnDisplayFormatChanged(DisplayFormatMode newMode)
        {
            // The new mode is not used; listeners only learn that CurrentDisplayFormat changed and
            // read it again themselves.
            this.OnPropertyChanged("CurrentDisplayFormat");
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void OnValueConversionModeChanged(ValueConversionMode newMode)
        {
            // Moves the DisplayFormatChanged subscription from the old format to the one for the
            // new mode, so only one format reports changes at a time.
            if (this.VariableManager is not null)
            {
                switch (newMode)
                {
                    // Source mode: detach from the converted format and attach to the source
                    // format.
                    case ValueConversionMode.Source:
                        if (this.VariableManager.ConvertedDisplayFormat is IDisplayFormatEvents convertedDisplayFormat)
                        {
                            convertedDisplayFormat.DisplayFormatChanged -= new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                        }
                        if (this.VariableManager.SourceDisplayFormat is IDisplayFormatEvents sourceDisplayFormat)
                        {
                            sourceDisplayFormat.DisplayFormatChanged += new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                        }
                        break;
                    // Converted mode: detach from the source format and attach to the converted
                    // format.
                    case ValueConversionMode.Converted:
                        if (this.VariableManager.SourceDisplayFormat is IDisplayFormatEvents sourceDisplayFormat2)
                        {
                            sourceDisplayFormat2.DisplayFormatChanged -= new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                        }
                        if (this.VariableManager.ConvertedDisplayFormat is IDisplayFormatEvents convertedDisplayFormat2)
                        {
                            convertedDisplayFormat2.DisplayFormatChanged += new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                        }
                        break;
                }

                // Raised after the switch, and also for modes with no case above, because the
                // effective display format may have changed.
                this.OnPropertyChanged("CurrentDisplayFormat");
            }
        }

        private void RegisterDisplayformatEvents()
        {
            if (this.VariableManager is not null)
            {
                // Any mode other than Source subscribes to the converted format, the same rule
                // that UnregisterDisplayformatEvents uses.
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    if (this.VariableManager.SourceDisplayFormat is IDisplayFormatEvents iDisplayFormatEvents)
                    {
                        iDisplayFormatEvents.DisplayFormatChanged += new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                    }
                }
                else
                {
                    if (this.VariableManager.ConvertedDisplayFormat is IDisplayFormatEvents iDisplayFormatEvents)
                    {
                        iDisplayFormatEvents.DisplayFormatChanged += new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                    }
                }
                // Mode changes are followed so the format subscription can be moved later.
                this.VariableManager.ValueConversionModeChanged += new VariableManagerBase.ValueConversionModeChangedEventHandler(OnValueConversionModeChanged);
            }
        }

        private void UnregisterDisplayformatEvents()
        {
            if (this.VariableManager is not null)
            {
                // Chooses the format to detach from by the current mode, so it must mirror the
                // choice made when the subscription was last moved.
                if (this.VariableManager.ValueConversionMode == ValueConversionMode.Source)
                {
                    if (this.VariableManager.SourceDisplayFormat is IDisplayFormatEvents iDisplayFormatEvents)
                    {
                        iDisplayFormatEvents.DisplayFormatChanged -= new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                    }
                }
                else
                {
                    if (this.VariableManager.ConvertedDisplayFormat is IDisplayFormatEvents iDisplayFormatEvents)
                    {
                        iDisplayFormatEvents.DisplayFormatChanged -= new DisplayFormatChangedEventHandler(OnDisplayFormatChanged);
                    }
                }
                this.VariableManager.ValueConversionModeChanged -= new VariableManagerBase.ValueConversionModeChangedEventHandler(OnValueConversionModeChanged);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void VariableVisualization_BeginValueChangeByUserInput(object sender, EventArgs e)
        {
            // Passes the visualization's sender through unchanged.
            this.OnStartValueChangeInternal(sender, e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void VariableVisualization_EndValueChangeByUserInput(object sender, EventArgs e)
        {
            // Unlike the begin and change handlers, this reports the cell itself as the sender.
            this.OnEndValueChangeInternal(this, e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Visual Studio")]
        private void VariableVisualization_ValueChangedByUserInput(object sender, EventArgs e)
        {
            // Passes the visualization's sender through unchanged, like the begin handler.
            this.OnValueChangeInternal(sender, e);
        }
    }
}
