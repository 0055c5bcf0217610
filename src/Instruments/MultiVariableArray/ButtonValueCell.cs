/*
 * Implements a push-button cell for the variable array: it paints a caption, optionally followed
 * by the value text, inside ButtonRect and turns left-button presses into WriteDownValue and
 * WriteUpValue calls that derived classes override. The pressed flag and ButtonState follow the
 * mouse: an accepted press captures the mouse with SetInternalCapture, mouse up or focus loss
 * releases it, and UpdateButtonState maps pointer position and pressed flag to Normal, Hot,
 * Pressed or Disabled. The cell's own visualization state is computed from the variable manager in
 * InitButtonVisualizationState at construction, after deserialization and on each RefreshDisplay,
 * and it decides whether a press is accepted.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using torneTec.Common.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.PropertyGrid;
using VarViz_VariableAccessLib = torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// Represents a button (push button) element in the variable array instrument.
    /// </summary>
    [Serializable()]
    public abstract class ButtonValueCell : ValueColumnElement, ICancelModeReceiver, IButtonCellBaseInternal
    {
        #region Private fields

        /// <summary>
        /// Caption part of DisplayText; starts empty in the normal constructor and is persisted
        /// under the key "ButtonText".
        /// </summary>
        private string buttonText;

        /// <summary>
        /// Cached result of InitButtonVisualizationState; the VisualizationState override returns
        /// it, so it gates OnLButtonDown and picks Disabled in UpdateButtonState.
        /// </summary>
        private VisualizationState buttonVisualizationState;

        /// <summary>
        /// Defaults to true; persisted under the key "DisplayedValue", which differs from the
        /// property name and must match in both serialization methods.
        /// </summary>
        private bool displayValue;

        /// <summary>
        /// True from an accepted left press until mouse up, focus loss or CancelOperation; while
        /// true UpdateButtonState keeps the Pressed look even with the pointer outside the button.
        /// </summary>
        private bool pressed;

        /// <summary>
        /// Current drawing style; not serialized, and reset to Normal by InitButtonValueCell.
        /// </summary>
        private PushButtonState state;

        /// <summary>
        /// Text shown in parentheses after the caption when DisplayValue is true; derived classes
        /// set it through ValueText.
        /// </summary>
        private string valueText;

        #endregion

        #region Construction

        /// <summary>
        /// Fields are set before InitButtonValueCell, which subscribes to the variable manager and
        /// computes the visualization state.
        /// </summary>
        protected ButtonValueCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            this.buttonText = string.Empty;
            this.valueText = string.Empty;
            this.displayValue = true;
            this.InitButtonValueCell();
        }

        #endregion

        #region Serialization and deserialization

        /// <summary>
        /// Needed for binary deserialzation.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected ButtonValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Only these three fields are restored here; pressed, state, the visualization state
            // and the event subscriptions are set up in OnDeserialization once the whole object
            // graph exists.
            this.buttonText = info.GetString("ButtonText");
            this.valueText = info.GetString("ValueText");
            this.displayValue = info.GetBoolean("DisplayedValue");
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Visual style of the button (pushed, unpushed)
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PushButtonState ButtonState
        {
            get
            {
                return this.state;
            }

            set
            {
                // Repaints only on a real change and only the button area, not the whole cell.
                if (this.state != value)
                {
                    this.state = value;
                    this.Invalidate(this.ButtonRect);
                }
            }
        }

        /// <summary>
        /// Text of the button
        /// </summary>
        /// <value>string, arbitrary text, not null.</value>
        [SortOrder(-3)]
        [VariableArrayDisplayNameAttribute("VARIABLEARRAY_DISPLAYNAME_BUTTONS_TEXT")]
        [VariableArrayDescriptionAttribute("VARIABLEARRAY_DESCRIPTION_BUTTONS_TEXT")]
        [HelpIDAttribute(503332868)]
        public string ButtonText
        {
            get
            {
                return this.buttonText;
            }

            set
            {
                // A changed caption recomputes the button state via RefreshDisplay, repaints the
                // whole cell because the preferred width can change, marks the array modified and
                // raises PropertyChanged.
                if (this.buttonText != value)
                {
                    this.buttonText = value;
                    this.RefreshDisplay(this, EventArgs.Empty);
                    this.Invalidate();
                    this.VariableArray.SetModified();
                    OnPropertyChanged("ButtonText");
                }
            }
        }

        /// <summary>
        /// Indication whether to display the value as caption part or not.
        /// </summary>
        /// <value>true, to display the value, otherwise false.</value>
        [SortOrder(-4)]
        [VariableArrayDisplayNameAttribute("VARIABLEARRAY_DISPLAYNAME_BUTTONS_DISPLAYVALUE")]
        [VariableArrayDescriptionAttribute("VARIABLEARRAY_DESCRIPTION_BUTTONS_DISPLAYVALUE")]
        [HelpIDAttribute(503332869)]
        public bool DisplayValue
        {
            get
            {
                return this.displayValue;
            }

            set
            {
                if (this.displayValue != value)
                {
                    this.displayValue = value;
                    this.RefreshDisplay(this, EventArgs.Empty);
                    this.Invalidate();
                    this.VariableArray.SetModified();
                    OnPropertyChanged("DisplayValue");
                }
            }
        }

        /// <summary>
        /// see <see cref="ValueColumnBase.PreferredHeight"/>
        /// </summary>
        /// <value>int representing height</value>
        public override int PreferredHeight
        {
            get 
            {
                // Fixed height of 10 when no caption font is available.
                if (this.VariableArray.FontProvider.ControlCaptionFont == null)
                {
                    return 10;
                }
                else
                {
                    // Twice the caption font height, truncated: a font height of 13 gives 26.
                    return (int)(this.VariableArray.FontProvider.ControlCaptionFont.Height * 2.0);
                }
            }
        }

        /// <summary>
        /// see <see cref="ValueColumnBase.PreferredWidth"/> 
        /// </summary>
        /// <value>int representing width</value>
        public override int PreferredWidth
        {
            get
            {
                // A temporary Graphics is created only for measuring and disposed by the using
                // block.
                using (var g = this.VariableArray.CreateGraphics())
                {
                    var itemSize = new Size(int.MaxValue, int.MaxValue);
                    var sizeUsed = TextRenderer.MeasureText(g, this.DisplayText, this.VariableArray.FontProvider.ControlCaptionFont, itemSize, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    // Single-line text width plus 10 pixels; for caption "Start", DisplayValue
                    // true and value text "1", the width of "Start (1)" is measured.
                    return sizeUsed.Width + 10;
                }
            }
        }

        #endregion

        #region Explicit interface implementation

        #region IButtonCellBaseInternal Members

        bool IButtonCellBaseInternal.DisplayValue
        {
            get
            {
                return this.DisplayValue;
            }

            set
            {
                this.DisplayValue = value;
            }
        }

        string IButtonCellBaseInternal.Text
        {
            get
            {
                return this.ButtonText;
            }

            set
            {
                // A null text is ignored here, so the caption keeps its previous value; the public
                // ButtonText setter has no such check.
                if (value != null)
                {
                    this.ButtonText = value;
                }
            }
        }

        #endregion IButtonCellBaseInternal Members

        #endregion Explicit interface implementation

        #region Internal properties

        internal Rectangle ButtonRect
        {
            get
            {
                // Bounds is shrunk by 2 on every side, then moved up and left by 1: bounds (10,
                // 20, 100, 30) give (11, 21, 96, 26), leaving a 1-pixel margin left and top and 3
                // pixels right and bottom.
                Rectangle rect = this.Bounds;
                rect.Inflate(-2, -2);
                rect.Offset(-1, -1);
                return rect;
            }
        }

        /// <summary>
        /// Trigger to force the button to write the value on mouse up,
        /// even if the mouse was moved in the meantime.
        /// </summary>
        internal bool ForceWriteValueAfterMouseUp
        {
            get
            ;

            set
            ;
        }

        #endregion Internal properties

        #region Protected methods

        protected internal override VisualizationState VisualizationState
        {
            get
            {
                // Returns the cached value; the base class value is read only in
                // InitButtonVisualizationState.
                return this.buttonVisualizationState;
            }
        }

        /// <summary>
        /// The total text that shall be displayed.
        /// </summary>
        /// <value>string</value>
        protected string DisplayText
        {
            get
            {
                // With caption "Start", DisplayValue true and value text "42", this yields "Start
                // (42)"; with DisplayValue false only "Start".
                string res = this.ButtonText;
                if (this.DisplayValue)
                {
                    res += " (" + this.ValueText + ")";
                }
                return res;
            }
        }

        /// <summary>
        /// The string representation of the writable value.
        /// </summary>
        /// <value>string representing the value</value>
        protected string ValueText
        {
            get
            {
                return this.valueText;
            }

            set
            {
                // The button is repainted only when the value text is actually part of the
                // caption.
                if (this.valueText != value)
                {
                    this.valueText = value;
                    if (this.DisplayValue)
                    {
                        this.Invalidate(this.ButtonRect);
                    }
                }
            }
        }

        public void CancelOperation()
        {
            // Only clears the pressed flag: it neither releases the mouse capture nor calls
            // WriteUpValue nor repaints.
            this.pressed = false;
        }

        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            // Calculate RECT for Button
            Rectangle rect = this.ButtonRect;
            // ButtonRect is in unscrolled coordinates; removing the scroll offset makes it
            // comparable with the clip rectangle.
            this.VariableArray.RemoveScrollOffset(ref rect);

            // The button is drawn wherever it lies in the clip area, so enabled buttons stay visible while other elements are selected.
            if (e.ClipRectangle.IntersectsWith(rect) && rect.Width > 0 && rect.Height > 0)
            {
                // EndEllipsis shortens captions wider than the button, and NoPrefix keeps an
                // ampersand as a literal character.
                var flags = TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                // The focused argument is always false, so no focus rectangle is drawn.
                ButtonRenderer.DrawButton(e.Graphics, rect, this.DisplayText, this.VariableArray.FontProvider.ControlCaptionFont, flags, false, this.ButtonState);
            }
        }

        public override void ExcludeClipRegion(Graphics g)
        {
            base.ExcludeClipRegion(g);

            // Calculate RECT for Button
            Rectangle rect = this.ButtonRect;
            // The excluded rectangle lies one pixel inside ButtonRect on each side, so the
            // button's outermost pixel ring stays in the clip region of g.
            rect.Inflate(-1, -1);
            this.VariableArray.RemoveScrollOffset(ref rect);

            g.ExcludeClip(rect);
        }

        /// <devdoc>
        /// see <see cref="MvaElement.GetObjectData"/>
        /// </devdoc>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first; the keys below must match those read by the
            // deserialization constructor.
            base.GetObjectData(info, context);

            // Version info
            info.AddValue("ButtonValueCellVersion", 1);

            // Persistent local variables
            info.AddValue("ButtonText", this.buttonText);
            info.AddValue("ValueText", this.valueText);
            info.AddValue("DisplayedValue", this.displayValue);
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            // Event subscriptions and runtime button state are not serialized, so they are rebuilt
            // here after the base class has finished.
            this.InitButtonValueCell();
        }

        public override void OnLButtonDown(MouseEventArgs e)
        {
            // A press counts only inside ButtonRect and only in Normal state. The pressed flag is
            // set before UpdateButtonState so that the button draws as Pressed, and the capture
            // makes the later mouse up arrive here even outside the cell. The base handler runs in
            // every case.
            if (this.ButtonRect.Contains(e.Location) && this.VisualizationState == VisualizationState.Normal)
            {
                this.pressed = true;
                this.WriteDownValue();
                this.UpdateButtonState(e);
                this.VariableArray.SetInternalCapture(this);
            }

            base.OnLButtonDown(e);
        }

        public override void OnLostFocus()
        {
            // Losing focus during a press ends it without WriteUpValue, and the style becomes
            // Normal or Disabled whatever the pointer position.
            if (this.pressed)
            {
                this.pressed = false;
                this.VariableArray.ReleaseInternalCapture();
                this.ButtonState = (this.VisualizationState == VisualizationState.Normal) ? PushButtonState.Normal : PushButtonState.Disabled;
            }

            // The button is repainted on every focus loss, pressed or not.
            this.Invalidate(this.ButtonRect);
            base.OnLostFocus();
        }

        /// <summary>
        /// The empty body keeps the base double-click handling from running.
        /// </summary>
        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            //No double click
        }

        public override void OnMouseLeave(EventArgs e)
        {
            // The point (-1, -1) stands for a pointer outside the button: for a ButtonRect that
            // does not contain it, UpdateButtonState gives Pressed while pressed, else Normal or
            // Disabled.
            MouseEventArgs leaveArgs = new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0);
            this.UpdateButtonState(leaveArgs);
            base.OnMouseLeave(e);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.UpdateButtonState(e);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            if (this.pressed)
            {
                // A release inside Bounds (not only ButtonRect), or any release when forced, ends
                // the press; only a left button then releases the capture and calls WriteUpValue.
                // Another button in that case clears the flag but keeps the capture.
                if (this.ForceWriteValueAfterMouseUp || this.Bounds.Contains(e.X, e.Y))
                {
                    this.pressed = false;
                    if (e.Button == MouseButtons.Left)
                    {
                        this.VariableArray.ReleaseInternalCapture();
                        this.WriteUpValue();
                    }
                }
                else if (e.Button == MouseButtons.Left)
                {
                    this.pressed = false;
                    this.VariableArray.ReleaseInternalCapture();
                }
            }

            // The hover look follows the real cursor position, not the event: if the cursor is off
            // ButtonRect, a synthetic outside event replaces e, also for the base call.
            if (!this.ButtonRect.Contains(this.VariableArray.PointToClient(Cursor.Position)))
            {
                e = new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0);
            }

            this.UpdateButtonState(e);
            base.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            this.VariableManager.ReadOnlyStateChanged -= this.ReadOnlyStateChanged;
            this.VariableManager.ValueConversionModeChanged -= this.ValueConversionModeChanged;
            base.Dispose(disposing);
        }

        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            base.RefreshDisplay(sender, e);
            this.InitButtonVisualizationState();
            // After the state is recomputed, the look is reset as for a pointer outside the
            // button, which drops any Hot look.
            this.UpdateButtonState(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
        }

        protected virtual void UpdateButtonState(MouseEventArgs e)
        {
            // Pressed wins regardless of position; otherwise inside gives Hot and outside gives
            // Normal, each replaced by Disabled when the state is not Normal.
            if (this.ButtonRect.Contains(e.Location))
            {
                if (this.pressed)
                {
                    this.ButtonState = PushButtonState.Pressed;
                }
                else
                {
                    this.ButtonState = (this.VisualizationState == VisualizationState.Normal) ? PushButtonState.Hot : PushButtonState.Disabled;
                }
            }
            else
            {
                if (this.pressed)
                {
                    this.ButtonState = PushButtonState.Pressed;
                }
                else
                {
                    this.ButtonState = (this.VisualizationState == VisualizationState.Normal) ? PushButtonState.Normal : PushButtonState.Disabled;
                }
            }
        }

        /// <summary>
        /// Hook called on an accepted left press; the base does nothing.
        /// </summary>
        protected virtual void WriteDownValue()
        {
            // Nothing to do
        }

        /// <summary>
        /// Hook called on a left release inside Bounds or when ForceWriteValueAfterMouseUp is set;
        /// the base does nothing.
        /// </summary>
        protected virtual void WriteUpValue()
        {
            // Nothing to do
        }

        private void InitButtonValueCell()
        {
            // Runs from both the normal constructor and OnDeserialization, so these handlers are
            // attached on either path.
            this.VariableManager.ReadOnlyStateChanged += this.ReadOnlyStateChanged;
            this.VariableManager.ValueConversionModeChanged += this.ValueConversionModeChanged;
            this.VariableManager.MainConnectionChanged += this.VariableChanged;
            this.state = PushButtonState.Normal;
            this.pressed = false;
            this.InitButtonVisualizationState();
        }

        private void InitButtonVisualizationState()
        {
            // Starts from the base state and switches to ReadOnly for a purely readable variable,
            // or for an enumeration or bitfield conversion shown in Converted mode.
            this.buttonVisualizationState = base.VisualizationState;

            // Read only for write values, like symbolic enums, 
            // conversion text (if conversion type is enum or bitfield) and normal write
            if (this.VariableManager != null)
            {
                // Only an exact match with vcReadable counts; any other characteristics value
                // keeps the base state unless the conversion rule below applies.
                if (this.VariableManager.VariableCharacteristics == VarViz_VariableAccessLib.VaVariableCharacteristicsConstants.vcReadable)
                {
                    this.buttonVisualizationState = VisualizationState.ReadOnly;
                }
                else if (this.VariableManager.ConversionType == VarViz_VariableAccessLib.VaVariableConversionTypeConstants.VaEnumerationConversion || 
                         this.VariableManager.ConversionType == VarViz_VariableAccessLib.VaVariableConversionTypeConstants.VaBitfieldConversion)
                {
                    // Enumeration and bitfield variables in converted mode are shown as text, so they are
                    // read-only for buttons; source mode keeps the base state.
                    if (this.VariableManager.ValueConversionMode == ValueConversionMode.Converted)
                    {
                        this.buttonVisualizationState = VisualizationState.ReadOnly;
                    }
                }
            }
        }

        #endregion Private methods
    }
}
