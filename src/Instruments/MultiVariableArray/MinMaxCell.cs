/*
 * Tracks the smallest and largest numeric value read from the cell's variable manager and draws
 * them as "[min | max]" text in a grid cell. RefreshDisplay widens the range whenever the current
 * value falls outside it. Reset puts Min at double.MaxValue and Max at double.MinValue, then
 * refreshes at once, so the current value becomes both bounds. A connection change, a conversion
 * mode change, the reset button, a double-click, ResetIndicator and the automation Reset all lead
 * to Reset. The COM-visible IViMinMaxCell members move their call onto the STA thread through
 * STAInvoker when needed, check that the owning array is valid, and then forward to the internal
 * interface members. InitMinMaxCell makes the event subscriptions (at construction and after
 * deserialization), and Dispose removes them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A cell that shows and manages the min and max values of a variable.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViMinMaxCell))]
    public class MinMaxCell : ValueCell, IViMinMaxCell, IResetProvider, IComparable, IMinMaxCellInternal, ICellInternal
    {
        /// <summary>
        /// Shown when the variable manager offers no double access. RefreshDisplay and the display
        /// format handler compare against it to tell that no range is currently shown.
        /// </summary>
        private const string NoValue = "[--- | ---]";
        /// <summary>
        /// Created in InitMinMaxCell. It carries the reset button text and the ButtonPressed
        /// handler, and the MinMax getter copies DisplayString into its Text.
        /// </summary>
        private ButtonCellConfigProvider resetButtonConfigurator;

        #region IViMinMaxCell Membres

        VariableArrayCellTypeConstants IViMinMaxCell.CellType
        {
            get
            {
                // Off the STA thread, the explicit getter is bound by its full metadata name and
                // run through STAInvoker. The string must match the explicit implementation's
                // name, or Delegate.CreateDelegate throws.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableArrayCellTypeConstants> stacw = (STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>), this, "torneTec.Visualization.Automation.IViMinMaxCell.get_CellType");
                    return m_STAInvoker.Call<VariableArrayCellTypeConstants>(stacw);
                }
                else
                {
                    // The validity check and the read run inside an AutomationFlag scope, which is
                    // disposed even when the check throws.
                    using (new AutomationFlag(true))
                    {
                        // COM callers get a COMException once the owning array reports it is no
                        // longer valid.
                        if (!VariableArray.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }
                        return ((ICellInternal)this).CellType;
                    }
                }
            }
        }

        double IViMinMaxCell.Max
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshalling pattern as CellType, bound to the explicit Max getter.
                    STAInvoker.STACallWrapper<double> stacw = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMinMaxCell.get_Max");
                    return m_STAInvoker.Call<double>(stacw);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!VariableArray.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }
                        // Reads through the internal interface, which returns the Max property.
                        return ((IMinMaxCellInternal)this).Max;
                    }
                }
            }
        }

        double IViMinMaxCell.Min
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same marshalling pattern, bound to the explicit Min getter.
                    STAInvoker.STACallWrapper<double> stacw = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.Visualization.Automation.IViMinMaxCell.get_Min");
                    return m_STAInvoker.Call<double>(stacw);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!VariableArray.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }
                        return ((IMinMaxCellInternal)this).Min;
                    }
                }
            }
        }

        void IViMinMaxCell.Reset()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // A void call uses the void wrapper type, and STAInvoker returns nothing.
                STAInvoker.STACallWrapperVoid stacw = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.Visualization.Automation.IViMinMaxCell.Reset");
                m_STAInvoker.Call(stacw);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }
                    ((IMinMaxCellInternal)this).Reset();
                }
            }
        }

        #endregion

        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Starts with an empty display and the reset sentinels, then subscribes to events. The
        /// closing Reset seeds the range from the current value: if it reads 5, the result is
        /// Min=5, Max=5 and "[5 | 5]".
        /// </summary>
        public MinMaxCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            DisplayString = string.Empty;
            Min = double.MaxValue;
            Max = double.MinValue;
            InitMinMaxCell();
            this.Reset();
        }

        /// <summary>
        /// Restores the text and bounds only. Event subscriptions and the reset button are set up
        /// later in OnDeserialization.
        /// </summary>
        protected MinMaxCell(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.DisplayString = info.GetString("DisplayString");
            this.Min = info.GetDouble("Min");
            this.Max = info.GetDouble("Max");
        }

        #region Properties

        /// <summary>
        /// Gets the display string of the cell
        /// </summary>
        [Browsable(false)]
        public string DisplayString
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the max value that is recorded over online time by this cell
        /// </summary>
        [Browsable(false)]
        public double Max
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the min value that is recorded over online time by this cell
        /// </summary>
        [Browsable(false)]
        public double Min
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the min-max cell configurator that is displayed and configurable in the PropertyGrid.
        /// </summary>
        [VariableArrayDisplayName(nameof(Resources.VARIABLEARRAY_DISPLAYNAME_MinMaxCell))]
        [VariableArrayDescription(nameof(Resources.VARIABLEARRAY_DESCRIPTION_MinMaxCell))]
        [HelpID(503332925)]
        [OwnerDrawCell(typeof(ButtonCell))]
        public ButtonCellConfigProvider MinMax
        {
            // The button text is refreshed from DisplayString on every read, so it shows the
            // latest range.
            get
            {
                this.resetButtonConfigurator.Text = this.DisplayString;
                return this.resetButtonConfigurator;
            }
            // Assignments are ignored; the configurator is created once in InitMinMaxCell.
            set
            {
            }
        }

        public override int PreferredHeight
        {
            get
            {
                // One line of the label font, matching the single-line format flags.
                return VariableArray.FontProvider.LabelFont.Height;
            }
        }

        /// <summary>
        /// Gets a value representing the cell's preferred width
        /// </summary>
        public override int PreferredWidth
        {
            get
            {
                // Measures with the same font and flags that DrawEnabled uses, so the width
                // matches the drawn text. The proposed size is unbounded so the measurement is not
                // limited.
                using (Graphics g = VariableArray.CreateGraphics())
                {
                    Size proposedSize = new Size(int.MaxValue, int.MaxValue);
                    Size retVal = TextRenderer.MeasureText(g, this.DisplayString, VariableArray.FontProvider.LabelFont, proposedSize, MinMaxCell.FormatFlags);
                    return retVal.Width;
                }
            }
        }

        #endregion

        #region IMinMaxCell Members

        VariableArrayCellTypeConstants ICellInternal.CellType
        {
            // Fixed type tag that the automation CellType getter reports.
            get { return VariableArrayCellTypeConstants.vactMinMax; }
        }

        double IMinMaxCellInternal.Max
        {
            get { return this.Max; }
        }

        double IMinMaxCellInternal.Min
        {
            get { return this.Min; }
        }

        #endregion

        /// <summary>
        /// Gets the appropriate flags to format the display string
        /// </summary>
        private static TextFormatFlags FormatFlags
        {
            get
            {
                // Centred single-line text that keeps the Graphics clipping already in place.
                return TextFormatFlags.HorizontalCenter |
                    TextFormatFlags.VerticalCenter |
                    TextFormatFlags.SingleLine |
                    TextFormatFlags.PreserveGraphicsClipping;
            }
        }

        #region Events

        /// <summary>
        /// Removes exactly the handlers InitMinMaxCell added, whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.VariableManager.MainConnectionChanged -= new MainConnectionChangeEventHandler(this.MinMaxCell_MainConnectionChanged);
            this.VariableManager.ValueConversionModeChanged -= new VariableManagerBase.ValueConversionModeChangedEventHandler(this.MinMaxCell_ValueConversionModeChanged);
            ((IDisplayFormatEvents)this.VariableManager.ConvertedDisplayFormat).DisplayFormatChanged -= new DisplayFormatChangedEventHandler(this.MinMaxCell_DisplayFormatChanged);
            ((IDisplayFormatEvents)this.VariableManager.SourceDisplayFormat).DisplayFormatChanged -= new DisplayFormatChangedEventHandler(this.MinMaxCell_DisplayFormatChanged);
            resetButtonConfigurator.ButtonPressed -= new ButtonPressedEventHandler(this.OnResetButtonPressed);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Values inside the current range are ignored unless NoValue is showing. With Min=2 and
        /// Max=8, a value of 5 changes nothing, while 10 gives newMax=10 and a new string. The
        /// NoValue test forces a redraw after double access returns, even when the value lies
        /// inside the old bounds.
        /// </summary>
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            if (((IValueAccessAsDouble)this.VariableManager).IsSupported)
            {
                double newValue = ((IValueAccessAsDouble)this.VariableManager).Value;

                if (newValue < Min || newValue > Max || DisplayString == NoValue)
                {
                    double newMin = Math.Min(newValue, Min);
                    double newMax = Math.Max(newValue, Max);
                    if (Math.Abs(newMin - Min) > double.Epsilon || Math.Abs(newMax - Max) > double.Epsilon || DisplayString == NoValue)
                    {
                        Min = newMin;
                        Max = newMax;
                        UpdateDisplayString();
                    }
                }
            }
            else
            {
                // Min and Max are kept while no value is available. Invalidate runs only when the
                // text actually switches to NoValue, not on every refresh.
                string oldDisplay = DisplayString;
                DisplayString = NoValue;
                if (oldDisplay != DisplayString)
                {
                    Invalidate();
                }
            }
        }

        private void InitMinMaxCell()
        {
            this.VariableManager.MainConnectionChanged += new MainConnectionChangeEventHandler(this.MinMaxCell_MainConnectionChanged);
            this.VariableManager.ValueConversionModeChanged += new VariableManagerBase.ValueConversionModeChangedEventHandler(this.MinMaxCell_ValueConversionModeChanged);
            ((IDisplayFormatEvents)this.VariableManager.ConvertedDisplayFormat).DisplayFormatChanged += new DisplayFormatChangedEventHandler(this.MinMaxCell_DisplayFormatChanged);
            ((IDisplayFormatEvents)this.VariableManager.SourceDisplayFormat).DisplayFormatChanged += new DisplayFormatChangedEventHandler(this.MinMaxCell_DisplayFormatChanged);

            // Button caption comes from resources, while Text is set separately from DisplayString
            // in the MinMax getter.
            this.resetButtonConfigurator = new ButtonCellConfigProvider
            {
                ButtonText = Resources.MINMAX_RESET_BUTTONTEXT,
            };
            this.resetButtonConfigurator.ButtonPressed += new ButtonPressedEventHandler(this.OnResetButtonPressed);
        }

        private void MinMaxCell_DisplayFormatChanged(DisplayFormatMode newMode)
        {
            // Reformats the kept bounds in the new format. The NoValue text is left as it is.
            if (DisplayString != NoValue)
            {
                UpdateDisplayString();
            }
        }

        /// <summary>
        /// Handles the MainConnection change event of the variable manager
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Associated event arguments</param>
        private void MinMaxCell_MainConnectionChanged(object sender, EventArgs e)
        {
            // A new main connection starts a fresh range.
            this.Reset();
        }

        private void MinMaxCell_ValueConversionModeChanged(ValueConversionMode newMode)
        {
            Reset();
        }

        private void OnResetButtonPressed(bool triStateSwitched)
        {
            this.Reset();
            // Raises a change for MinMax so readers fetch the getter again and see the new button
            // text.
            this.OnPropertyChanged(nameof(this.MinMax));
        }

        private void UpdateDisplayString()
        {
            // Both bounds go through the current display format and are trimmed. Min=2 and Max=8
            // become "[2 | 8]" under a plain numeric format.
            string minVal = this.VariableManager.CurrentDisplayFormat.GetFormattedValue(Min).Trim();
            string maxVal = this.VariableManager.CurrentDisplayFormat.GetFormattedValue(Max).Trim();
            DisplayString = "[" + minVal + " | " + maxVal + "]";
            Invalidate();
        }

        /// <summary>
        /// Orders by Min, then by Max, then by the ordinal display name of the variable. Comparing
        /// [1 | 9] with [1 | 5] gives equal Min and 9&gt;5, so the result is 1. A null argument or
        /// an object that is not a MinMaxCell yields 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            int lastResult = 0;

            MinMaxCell minMaxCell = obj as MinMaxCell;
            if (minMaxCell != null)
            {
                if (this.Min > minMaxCell.Min)
                {
                    lastResult = 1;
                }
                else if (this.Min < minMaxCell.Min)
                {
                    lastResult = -1;
                }

                if (lastResult == 0)
                {
                    if (this.Max > minMaxCell.Max)
                    {
                        lastResult = 1;
                    }
                    else if (this.Max < minMaxCell.Max)
                    {
                        lastResult = -1;
                    }
                }

                if (lastResult == 0)
                {
                    // sort by variable last.
                    VariableManagerBase thisVariable = this.VariableManager;
                    VariableManagerBase anotherVariable = minMaxCell.VariableManager;
                    // The name tie-break applies only when both cells have a variable manager;
                    // otherwise the result stays 0.
                    if (thisVariable != null && anotherVariable != null)
                    {
                        lastResult = string.CompareOrdinal(thisVariable.DisplayName, anotherVariable.DisplayName);
                    }
                }
            }

            return lastResult;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Draws the cell
        /// </summary>
        /// <param name="e">PaintEvent argument</param>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            // Bounds are copied and adjusted by RemoveScrollOffset before the clip test and
            // drawing.
            Rectangle bounds = Bounds;
            VariableArray.RemoveScrollOffset(ref bounds);

            // Skips drawing when the cell lies outside the invalidated area or has no size.
            if (!e.ClipRectangle.IntersectsWith(bounds) || bounds.Width <= 0 || bounds.Height <= 0)
            { return; }

            // Uses the same font and flags as PreferredWidth, in the row's foreground colour.
            TextRenderer.DrawText(e.Graphics, this.DisplayString, VariableArray.FontProvider.LabelFont, bounds, Row.ForegroundColor, MinMaxCell.FormatFlags);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The keys DisplayString, Min and Max must match those the protected constructor
            // reads.
            info.AddValue("MinMaxCellVersion", 1);
            info.AddValue("DisplayString", DisplayString);
            info.AddValue("Min", this.Min);
            info.AddValue("Max", this.Max);
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Repeats the event subscriptions and button setup that the deserialization
            // constructor leaves out.
            this.InitMinMaxCell();
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // A double-click restarts the range before base handling.
            this.Reset();
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// After the sentinels are set, RefreshDisplay runs at once. With double access the current
        /// value becomes both bounds; without it the cell shows NoValue.
        /// </summary>
        public void Reset()
        {
            Min = double.MaxValue;
            Max = double.MinValue;
            RefreshDisplay(this, EventArgs.Empty);
        }

        void IMinMaxCellInternal.Reset()
        {
            Reset();
        }

        internal override void ResetIndicator()
        {
            // Indicator resets use the same path as the button and double-click.
            Reset();
        }

        protected internal override ContextMenuStrip GetCellSpecificContextMenuTopLevel()
        {
            // Each call builds a new menu bound to this cell.
            return new MinMaxContextMenu(this);
        }

        #endregion
    }
}
