using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using CommonTypes = torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A cell of a label column. It shows its label text with the macros replaced by the data of
    /// the row's variable, for example "{%BLOCK%}/{%VARIABLE%}" becomes "Engine/Speed". The text
    /// is shortened by the column's <see cref="LabelColumn.TextAbbreviationRule"/> when it does
    /// not fit.
    /// </summary>
    /// <remarks>
    /// Macros, each written as {%NAME%}:
    /// VARIABLE, BLOCK, DEVICE, PATH and ORIGINPATH describe the connected variable. Its path lists
    /// device, blocks and variable separated by '/': the last part is the variable, the part
    /// before it the block(s) and, with three parts or more, the first part the device.
    /// CONNECTION, CONBLOCK and CONUNIT describe the row's connection: without one, CONNECTION
    /// shows the not-connected text, while the other macros stay empty.
    /// UNIT and CONUNIT show the unit while converted values are shown; DISPLAYMODESOURCE shows the
    /// source display mode while source values are shown, so "{%UNIT%}{%DISPLAYMODESOURCE%}" shows
    /// the one that applies. DATATYPE, MODE (conversion mode) and DISPLAYMODE show the current
    /// settings, MINWEAKLIMIT and MAXWEAKLIMIT the variable's limits. The min/max value macros
    /// (<see cref="VariableManagerBase.RegularExpressionMinValueMacro"/> and
    /// <see cref="VariableManagerBase.RegularExpressionMaxValueMacro"/>) show the tracked minimum
    /// and maximum; the row switches that tracking on while a label uses them. Unknown macros stay
    /// as written.
    /// </remarks>
    [Serializable]
    public class LabelCell : GridCell, IComparable
    {
        #region Fields

        /// <summary>
        /// Matches one macro, for example "{%UNIT%}", and captures its name.
        /// </summary>
        private static readonly Regex MacroExpression = new Regex(@"\{%([A-Z]+)%\}", RegexOptions.Compiled);

        private string label;

        /// <summary>
        /// The manager whose events this cell is subscribed to. Kept so that Dispose removes the
        /// handlers from the same object InitLabelCell added them to.
        /// </summary>
        [NonSerialized]
        private VariableManagerBase subscribedManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelCell"/> class.
        /// </summary>
        /// <param name="variableArray">The owning variable array.</param>
        /// <param name="row">The owning row.</param>
        /// <param name="column">The owning label column.</param>
        /// <param name="label">The label text with its macros.</param>
        public LabelCell(MultiVarArray variableArray, Row row, LabelColumn column, string label)
            : base(variableArray, row, column)
        {
            this.label = label ?? string.Empty;
            this.DisplayString = string.Empty;
            this.InitLabelCell();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelCell"/> class from serialization data.
        /// Only the label is restored here; the display string and the event subscriptions are
        /// rebuilt in OnDeserialization.
        /// </summary>
        protected LabelCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.label = info.GetString("Label") ?? string.Empty;
            this.DisplayString = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the label with its macros replaced, as the cell shows it.
        /// </summary>
        [Browsable(false)]
        public string DisplayString
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the label text with its macros, for example "{%BLOCK%}/{%VARIABLE%}".
        /// </summary>
        [VariableArrayDisplayName(nameof(Resources.VARIABLEARRAY_DISPLAYNAME_LABELCELL_LABEL))]
        [VariableArrayDescription(nameof(Resources.VARIABLEARRAY_DESCRIPTION_LABELCELL_LABEL))]
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                string newLabel = value ?? string.Empty;
                if (newLabel == this.label)
                {
                    return;
                }

                this.label = newLabel;
                this.UpdateDisplayString();

                // The row tracks min and max values only while a label shows them.
                (this.Row as VariableRow)?.UpdateMinMaxMacroEnabled();
                this.VariableArray.SetModified();
                this.OnPropertyChanged(nameof(this.Label));
            }
        }

        /// <summary>
        /// Gets the height of one line of the label font.
        /// </summary>
        public override int PreferredHeight
        {
            get
            {
                return VariableArray.FontProvider.LabelFont.Height;
            }
        }

        /// <summary>
        /// Gets the width the display string needs without abbreviation.
        /// </summary>
        public override int PreferredWidth
        {
            get
            {
                using (Graphics g = VariableArray.CreateGraphics())
                {
                    Size proposedSize = new Size(int.MaxValue, int.MaxValue);
                    Size retVal = TextRenderer.MeasureText(g, this.DisplayString, VariableArray.FontProvider.LabelFont, proposedSize, LabelCell.BaseFormatFlags);
                    return retVal.Width;
                }
            }
        }

        /// <summary>
        /// Gets the flags used both to measure and to draw the text: one line, left aligned,
        /// vertically centred, '&amp;' shown as written.
        /// </summary>
        private static TextFormatFlags BaseFormatFlags
        {
            get
            {
                return TextFormatFlags.Left |
                    TextFormatFlags.VerticalCenter |
                    TextFormatFlags.SingleLine |
                    TextFormatFlags.NoPrefix |
                    TextFormatFlags.PreserveGraphicsClipping;
            }
        }

        /// <summary>
        /// Gets the abbreviation flag for the column's rule. With None the text is cut at the cell
        /// border.
        /// </summary>
        private TextFormatFlags AbbreviationFlags
        {
            get
            {
                CommonTypes.TextAbbreviationRule rule = (this.Column as LabelColumn)?.TextAbbreviationRule ?? CommonTypes.TextAbbreviationRule.None;
                switch (rule)
                {
                    case CommonTypes.TextAbbreviationRule.EndEllipsis:
                        return TextFormatFlags.EndEllipsis;
                    case CommonTypes.TextAbbreviationRule.PathEllipsis:
                        return TextFormatFlags.PathEllipsis;
                    case CommonTypes.TextAbbreviationRule.WordEllipsis:
                        return TextFormatFlags.WordEllipsis;
                    default:
                        return TextFormatFlags.Default;
                }
            }
        }

        /// <summary>
        /// Gets the variable manager of the row, or null for a row without a variable.
        /// </summary>
        private VariableManagerVarArray VariableManager
        {
            get
            {
                return (this.Row as VariableRow)?.VariableManager;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Label cells sort by their display string, in the current culture. Any object that is
        /// not a LabelCell compares as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is LabelCell other)
            {
                return string.Compare(this.DisplayString, other.DisplayString, StringComparison.CurrentCulture);
            }

            return 0;
        }

        /// <summary>
        /// Draws the display string in the row's text colour, abbreviated by the column's rule.
        /// </summary>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            Rectangle bounds = Bounds;
            VariableArray.RemoveScrollOffset(ref bounds);

            if (!e.ClipRectangle.IntersectsWith(bounds) || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            TextRenderer.DrawText(e.Graphics, this.DisplayString, VariableArray.FontProvider.LabelFont, bounds, Row.ForegroundColor, LabelCell.BaseFormatFlags | this.AbbreviationFlags);
        }

        public override string GetDisplayName()
        {
            return Resources.VARIABLEARRAY_CLASSNAME_LABELCELL;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("LabelCellVersion", 1);
            info.AddValue("Label", this.label);
        }

        /// <summary>
        /// The label of a single cell can be changed in the property grid.
        /// </summary>
        public override bool IsConfigurable()
        {
            return true;
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Subscriptions and the display string are not serialized, so they are rebuilt here,
            // as the normal constructor does.
            this.InitLabelCell();
        }

        /// <summary>
        /// Replaces the macros of the label again and repaints the cell when the text changed.
        /// </summary>
        public void UpdateDisplayString()
        {
            string newDisplay = this.ReplaceMacros(this.label);
            if (newDisplay != this.DisplayString)
            {
                this.DisplayString = newDisplay;
                this.Invalidate();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// This mirrors every subscription made in InitLabelCell.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Unsubscribe();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Label cells have no menu entries of their own, so the grid cell puts a separator in
        /// their place.
        /// </summary>
        protected internal override ContextMenuStrip GetCellSpecificContextMenuTopLevel()
        {
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits a variable path into device, block and variable name. "Dev/B1/B2/Var" gives
        /// device "Dev", block "B1/B2" and name "Var"; "B/Var" gives block "B" and no device.
        /// </summary>
        private static void SplitPath(string path, out string device, out string block, out string name)
        {
            device = string.Empty;
            block = string.Empty;
            name = string.Empty;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            string[] parts = path.Split('/');
            name = parts[parts.Length - 1];
            if (parts.Length == 2)
            {
                block = parts[0];
            }
            else if (parts.Length > 2)
            {
                device = parts[0];
                block = string.Join("/", parts, 1, parts.Length - 2);
            }
        }

        private void InitLabelCell()
        {
            this.Unsubscribe();

            VariableManagerVarArray manager = this.VariableManager;
            if (manager != null)
            {
                // A changed variable, conversion mode or display format changes the macro values.
                manager.VariableChanged += this.Manager_VariableChanged;
                manager.ValueConversionModeChanged += this.Manager_ValueConversionModeChanged;
                if (manager.ConvertedDisplayFormat is IDisplayFormatEvents convertedFormat)
                {
                    convertedFormat.DisplayFormatChanged += this.Manager_DisplayFormatChanged;
                }

                if (manager.SourceDisplayFormat is IDisplayFormatEvents sourceFormat)
                {
                    sourceFormat.DisplayFormatChanged += this.Manager_DisplayFormatChanged;
                }

                this.subscribedManager = manager;
            }

            this.DisplayString = this.ReplaceMacros(this.label);
        }

        private void Manager_DisplayFormatChanged(DisplayFormatMode newMode)
        {
            this.UpdateDisplayString();
        }

        private void Manager_ValueConversionModeChanged(ValueConversionMode newMode)
        {
            this.UpdateDisplayString();
        }

        private void Manager_VariableChanged(object sender, EventArgs e)
        {
            this.UpdateDisplayString();
        }

        /// <summary>
        /// Returns the text with every known macro replaced by the current value of the row's
        /// variable. Without a variable manager every known macro becomes empty, except
        /// CONNECTION, which shows the not-connected text.
        /// </summary>
        private string ReplaceMacros(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("{%", StringComparison.Ordinal) < 0)
            {
                return text ?? string.Empty;
            }

            VariableManagerVarArray manager = this.VariableManager;
            bool connected = manager != null && manager.IsConnected;

            // The tracked min/max values first, with the macros the variable manager defines. A
            // value not yet tracked (NaN) shows as empty.
            if (connected && manager.MinMaxValue != null)
            {
                double min = manager.MinMaxValue.MinValue;
                double max = manager.MinMaxValue.MaxValue;
                text = VariableManagerBase.RegularExpressionMinValueMacro.Replace(text, match => double.IsNaN(min) ? string.Empty : manager.CurrentDisplayFormat.GetFormattedValue(min).Trim());
                text = VariableManagerBase.RegularExpressionMaxValueMacro.Replace(text, match => double.IsNaN(max) ? string.Empty : manager.CurrentDisplayFormat.GetFormattedValue(max).Trim());
            }

            string path = connected ? (manager.GetVariableInfo() as IVaDeviceVariableInfo)?.Path : null;
            string originPath = connected ? (manager.GetVariableInfo() as IVaDeviceVariableInfo)?.OriginPath : null;
            SplitPath(path, out string device, out string block, out string name);
            bool converted = connected && manager.ValueConversionMode == ValueConversionMode.Converted;
            string unit = converted ? manager.Unit ?? string.Empty : string.Empty;

            return MacroExpression.Replace(text, match =>
            {
                switch (match.Groups[1].Value)
                {
                    case "VARIABLE":
                        return name;
                    case "BLOCK":
                    case "CONBLOCK":
                        return block;
                    case "DEVICE":
                        return device;
                    case "PATH":
                        return path ?? string.Empty;
                    case "ORIGINPATH":
                        return string.IsNullOrEmpty(originPath) ? path ?? string.Empty : originPath;
                    case "CONNECTION":
                        return connected ? name : Resources.VARIABLEARRAY_DISPLAYNAME_ROW_NOTCONNECTED;
                    case "UNIT":
                    case "CONUNIT":
                        return unit;
                    case "DATATYPE":
                        return connected ? manager.DataType.ToString() : string.Empty;
                    case "MODE":
                        return connected ? manager.ConversionModeName ?? string.Empty : string.Empty;
                    case "DISPLAYMODE":
                        return connected ? manager.CurrentDisplayFormat?.Mode.ToString() ?? string.Empty : string.Empty;
                    case "DISPLAYMODESOURCE":
                        return connected && !converted ? manager.SourceDisplayFormat?.Mode.ToString() ?? string.Empty : string.Empty;
                    case "MINWEAKLIMIT":
                        return connected ? manager.MinWeak.ToStringOverride(CultureInfo.CurrentCulture) : string.Empty;
                    case "MAXWEAKLIMIT":
                        return connected ? manager.MaxWeak.ToStringOverride(CultureInfo.CurrentCulture) : string.Empty;
                    default:
                        // Unknown macros stay as written.
                        return match.Value;
                }
            });
        }

        private void Unsubscribe()
        {
            VariableManagerBase manager = this.subscribedManager;
            if (manager == null)
            {
                return;
            }

            manager.VariableChanged -= this.Manager_VariableChanged;
            manager.ValueConversionModeChanged -= this.Manager_ValueConversionModeChanged;
            if (manager.ConvertedDisplayFormat is IDisplayFormatEvents convertedFormat)
            {
                convertedFormat.DisplayFormatChanged -= this.Manager_DisplayFormatChanged;
            }

            if (manager.SourceDisplayFormat is IDisplayFormatEvents sourceFormat)
            {
                sourceFormat.DisplayFormatChanged -= this.Manager_DisplayFormatChanged;
            }

            this.subscribedManager = null;
        }

        #endregion
    }
}
