using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.VariableAccessLib;
using torneTec.Visualization.Renderer;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    /// A VariableArray cell that indicates current page, tendency and proposed values.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IViCell))]
    public class IndicatorCell : VariableCellBase, IViCell, IComparable, ICellInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();
        #region  IViCell Members
        #region Properties
        /// <inheritdoc/>
        VariableArrayCellTypeConstants IViCell.CellType
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<VariableArrayCellTypeConstants> del;
                    del = (STACallWrapper<VariableArrayCellTypeConstants>) Delegate.CreateDelegate(typeof(STACallWrapper<VariableArrayCellTypeConstants>), this, "torneTec.Visualization.Automation.IViCell.get_CellType");
                    return m_STAInvoker.Call(del);
                }
                using (new AutomationFlag(true))
                {
                    if (!VariableArray.IsValid) { throw new System.Runtime.InteropServices.COMException("Object is invalid."); }
                    else { return ((ICellInternal)this).CellType; }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Old means no tendency icon is drawn and it adds nothing to DisplayedItemCount.
        /// </summary>
        private TendencyConstants currentTendency = TendencyConstants.Old;
        private ProposedCalibrationState proposedState;
        private RefPageIndicatorState refPageIndicator;

        /// <summary>
        /// PreferredWidth is this times the visible icon count, e.g. a tendency arrow plus a star
        /// gives 40.
        /// </summary>
        private const int PreferredWidthPerIcon = 20;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IndicatorCell(MultiVarArray owner, Row owningRow, ColumnBase owningCol)
            : base(owner, owningRow, owningCol)
        {
            // Sets initial state and subscribes to the manager events; deserialized cells reach
            // the same setup via OnDeserialization instead, since the deserialization constructor
            // does not call it.
            InitIndicatorCell();
        }

        /// <summary>
        /// Constructors for deserialization
        /// </summary>
        /// <param name="info">deserialized info object</param>
        /// <param name="context">deserialized context object</param>
        protected IndicatorCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Gets the current tendency
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TendencyConstants CurrentTendency
        {
            get
            {
                return currentTendency;
            }
        }

        /// <summary>
        /// Gets the preferred height of the cell
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override int PreferredHeight
        {
            get
            {
                // Four pixels on top of the label font height leave room for the one-pixel inset
                // and upward offset used in DrawEnabled.
                return VariableArray.FontProvider.LabelFont.Height + 4;
            }
        }

        /// <summary>
        /// Gets the preferred width of the cell
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override int PreferredWidth
        {
            get
            {
                return PreferredWidthPerIcon * DisplayedItemCount;
            }
        }

        VariableArrayCellTypeConstants ICellInternal.CellType
        {
            get
            {
                return VariableArrayCellTypeConstants.vactIndicator;
            }
        }

        /// <summary>
        /// Gets the number of Items that are to be displayed
        /// </summary>
        private int DisplayedItemCount
        {
            get
            {
                int cnt = 0;
                // The counts here must mirror the drawing order in DrawEnabled, or icons get slot
                // widths that do not match what is drawn.
                if (currentTendency != TendencyConstants.Old) cnt++;
                // The star is hidden whenever the R is shown, so the two never take two slots
                // together.
                if (proposedState != ProposedCalibrationState.Off && refPageIndicator == RefPageIndicatorState.Off) cnt++;
                if (refPageIndicator != RefPageIndicatorState.Off) cnt++;
                return cnt;
            }
        }

        /// <summary>
        /// Overriden CompareTo function
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException if compared with anything that is not an IndicatorCell,
            // and NullReferenceException for null.
            IndicatorCell other = (IndicatorCell)obj;
            int result;
            // Sorts by the enum's underlying value of the tendency; ties fall back to an ordinal
            // display name compare.
            result = CurrentTendency - other.CurrentTendency;
            if (result == 0)
            {
                // same tendency, sort by name
                VariableManagerBase thisMgr = VariableManager;
                VariableManagerBase otherMgr = other.VariableManager;
                // If either cell has no manager the tie stays 0, so such cells are treated as
                // equal.
                if (thisMgr != null && otherMgr != null)
                    result = String.CompareOrdinal(thisMgr.DisplayName, otherMgr.DisplayName);
            }
            return result;
        }

        /// <summary>
        /// Draws the cell in the normal (enabled) state.
        /// </summary>
        /// <param name="e"></param>
        public override void DrawEnabled(PaintEventArgs e)
        {
            base.DrawEnabled(e);

            // the drawing area inside the cell
            Rectangle drawArea = Bounds;
            // Shrinks by one pixel on each side and then lifts by one; the icon helpers inset
            // again on their own.
            drawArea.Inflate(-1, -1);
            drawArea.Offset(0, -1);
            VariableArray.RemoveScrollOffset(ref drawArea);

            Rectangle clip = e.ClipRectangle;
            // Skips painting when this cell is outside the repaint region or has collapsed to
            // nothing after the inset.
            if (!clip.IntersectsWith(drawArea) || drawArea.Width <= 0 || drawArea.Height <= 0)
               return;

            int itemCnt = DisplayedItemCount;
            // Guards the division below; with no icons there would be a divide by zero.
            if (itemCnt <= 0)
                return;

            // width for each indicator symbol
            int indWidth = drawArea.Width / itemCnt;

            // rectangle used for drawing
            Rectangle ind = new Rectangle(drawArea.Left, drawArea.Top, indWidth, drawArea.Height);

            // Order of slots is tendency, then R, then star; each drawn icon advances the
            // rectangle by one slot.
            switch (currentTendency)
            {
                case TendencyConstants.Equal:
                    // tendency equal
                    DrawTendencyEqual(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
                case TendencyConstants.NotEqual:
                    // tendency not equal
                    DrawTendencyNotEqual(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
                case TendencyConstants.Up:
                    // tendency up
                    DrawTendencyUp(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
                case TendencyConstants.Down:
                    // tendency down
                    DrawTendencyDown(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
            }

            switch (refPageIndicator)
            {
                case RefPageIndicatorState.Enabled:
                    // ref page is active
                    DrawRefPageActive(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
                case RefPageIndicatorState.Forced:
                    // ref page is forced
                    DrawRefPageForced(e, ind);
                    ind.Offset(indWidth, 0);
                    break;
            }

            // An unchanged proposal draws the star in the active colour, a changed one in the
            // changed colour.
            switch (proposedState)
            {
                case ProposedCalibrationState.ActiveUnchanged:
                    if (refPageIndicator == RefPageIndicatorState.Off)
                    {
                        DrawProposedActive(e, ind);
                    }
                    break;
                case ProposedCalibrationState.ActiveChanged:
                    if (refPageIndicator == RefPageIndicatorState.Off)
                    {
                        DrawProposedChanged(e, ind);
                    }
                    break;
            }
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> with the data needed to serialize
        /// the target object.
        /// </summary>
        /// <param name="info">the info object</param>
        /// <param name="context">the context object</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Writes a per-class version number for this cell's serialized data; it adds no fields
            // of its own.
            info.AddValue("IndicatorCellVersion", 1);
        }

        /// <summary>
        /// Gets a value that indicates if the cell is Configurable
        /// </summary>
        /// <returns>Always returns false as this cell is not configurable</returns>
        public override bool IsConfigurable()
        {
            return false;
        }

        /// <summary>
        /// Overridden event function
        /// </summary>
        /// <param name="sender"></param>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            // Deserialized cells skip the normal constructor, so state and event subscriptions are
            // rebuilt here.
            InitIndicatorCell();
        }

        /// <summary>
        /// Gets the cell specific constextmenustrip top level components.
        /// should be overridden by derived classes, if they want to have a context menu.
        /// </summary>
        /// <returns>
        /// The ContextMenuStrip containing the cell specific top level components.
        /// </returns>
        protected internal override ContextMenuStrip GetCellSpecificContextMenuTopLevel()
        {
            // no context menu entries available
            return null;
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes the same six handlers InitIndicatorCell added; the two lists must stay
            // in step or the manager keeps this cell alive and repaints a disposed cell.
            VariableManager.TendencyChanged -= TendencyChanged;
            VariableManager.PageChanged -= PageChanged;
            VariableManager.PageDisplayModeChanged -= PageDisplayModeChanged;
            VariableManager.ToggleDelayedAjustment -= OnDelayedAdjustmentChanged;
            VariableManager.ValueChanged -= ValueChanged;
            VariableManager.RefValueChanged -= RefValueChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the display and refreshes the cell.
        /// </summary>
        /// <param name="sender">Object that has triggered the update</param>
        /// <param name="e">Further parameters</param>
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            bool changed = false;

            // refpage 
            VaRefPageStatusConstants refMode;
            refMode = VariableManager.ReferencePageStatus;
            RefPageIndicatorState newRefPageState = RefPageIndicatorState.Off;
            // Only an Active reference page shows the R; Forced is a stronger form of Active
            // decided by the page display mode.
            if (refMode == VaRefPageStatusConstants.Active)
            {
                newRefPageState = RefPageIndicatorState.Enabled;
                if (VariableManager.PageDisplayMode == PageDisplayMode.ForcedReferencePage)
                    newRefPageState = RefPageIndicatorState.Forced;
            }
            if (newRefPageState != refPageIndicator)
            {
                refPageIndicator = newRefPageState;
                changed = true;
            }

            // While the R is shown the tendency is forced to Old, so the arrow slot disappears
            // rather than showing alongside the reference page.
            TendencyConstants newTendency = refPageIndicator == RefPageIndicatorState.Off ? VariableManager.Tendency : TendencyConstants.Old;
            if (newTendency != currentTendency)
            {
                currentTendency = newTendency;
                changed = true;
            }

            ProposedCalibrationState newPropState = ProposedCalibrationState.Off;

            if (VariableManager.IsDelayedAdjustmentActive)
            {
                // Numeric variables are compared as doubles; others fall through to a string
                // compare.
                if (((IValueAccessAsDouble)VariableManager).IsSupported)
                {
                    object workPageValue = ((IValueAccessAsObject)VariableManager).WorkPageValue;
                    if (workPageValue != null)
                    {
                        // Values counting as equal here need to differ by less than
                        // double.Epsilon, so in effect only exactly equal doubles are unchanged.
                        newPropState =
                            Math.Abs(((IValueAccessAsDouble)VariableManager).Value - Convert.ToDouble(workPageValue)) < double.Epsilon ?
                            ProposedCalibrationState.ActiveUnchanged :
                            ProposedCalibrationState.ActiveChanged;
                    }
                    else
                    {
                        // A numeric variable with delayed adjustment on but no work-page value is
                        // always shown as changed.
                        newPropState = ProposedCalibrationState.ActiveChanged;
                    }
                }
                else
                {
                    object workPageValue = ((IValueAccessAsObject)VariableManager).WorkPageValue;
                    if (workPageValue != null)
                    {
                        // String form: the current value is compared against the work-page value's
                        // ToStringOverride text with ordinal string equality.
                        newPropState =
                            ((IValueAccessAsString)VariableManager).Value == workPageValue.ToStringOverride() ?
                            ProposedCalibrationState.ActiveUnchanged :
                            ProposedCalibrationState.ActiveChanged;
                    }
                    else
                    {
                        // With no work-page value the state is unchanged only when the current
                        // value is also null.
                        newPropState = ((IValueAccessAsObject)VariableManager).Value == null ?
                            ProposedCalibrationState.ActiveUnchanged :
                            ProposedCalibrationState.ActiveChanged;
                    }
                }
            }

            if (newPropState != proposedState)
            {
                proposedState = newPropState;
                changed = true;
            }

            // Invalidates only when one of the three states actually moved, so repeated events
            // with no change cause no repaint.
            if (changed)
                this.Invalidate();
        }

        /// <summary>
        /// Event handler for the tendency change event.
        /// </summary>
        /// <param name="tendency">the new tendency</param>
        protected virtual void TendencyChanged(TendencyConstants tendency)
        {
            RefreshDisplay(this, EventArgs.Empty);
        }

        /// <summary>
        /// Draws the R letter
        /// </summary>
        /// <param name="e"></param>
        /// <param name="area"></param>
        /// <param name="col"></param>
        private static void DrawLetterR(PaintEventArgs e, Rectangle area, Color col)
        {
            area.Inflate(-1, -1);
            area.Offset(-2, -2);

            // size of the letter
            const float fontSize = 48;

            // font and path used for drawing
            Font fnt = new Font(FontFamily.GenericSerif, fontSize, FontStyle.Bold);
            // The R is laid out at a fixed 48-point size and then scaled into the slot, so its
            // shape does not depend on the cell font.
            int strWidth = StringMeasureHelper.MeasureDisplayStringWidth(e.Graphics, "R", fnt);
            // Ratio of glyph height to width; e.g. a glyph 32 wide gives 1.5, meaning the R is 1.5
            // times taller than wide.
            double scaleUpTo = 48d / strWidth;
            float scaleStrech;
            float offsY = 0;
            float offsX = 0;

            // Picks whichever dimension limits the fit: a narrow slot scales by width and centres
            // vertically, otherwise scales by height and centres horizontally.
            if (area.Width * scaleUpTo < area.Height)
            {
                scaleStrech = (float) (area.Width / (double) strWidth);
                // E.g. a 12 by 30 slot with ratio 1.5 draws an R 18 tall, shifted down by 6.
                offsY = (float) (area.Height - area.Width * scaleUpTo) / 2;
            }
            else
            {
                scaleStrech = (float) (area.Height / (double) fontSize);
                offsX = (float) (area.Width - area.Height / scaleUpTo) / 2;
            }

            // drawing
            using (GraphicsPath path = new GraphicsPath())
            {
                Rectangle strBox = new Rectangle(0, 0, strWidth, (int) fontSize);
                path.AddString("R", fnt.FontFamily, (int) fnt.Style, fontSize, strBox, StringFormat.GenericDefault);
                // Scale first, then translate, so the offset is applied in cell pixels rather than
                // being scaled with the glyph.
                Matrix scaleMatrix = new Matrix();
                scaleMatrix.Scale(scaleStrech, scaleStrech);
                path.Transform(scaleMatrix);
                Matrix moveMatrix = new Matrix();
                moveMatrix.Translate(area.Left + offsX, area.Top + offsY);
                path.Transform(moveMatrix);
                ShadedDrawer.DrawPath(e, area, path, col);
            }
        }

        /// <summary>
        /// Draws the star
        /// </summary>
        /// <param name="e"></param>
        /// <param name="area"></param>
        /// <param name="col"></param>
        private static void DrawStar(PaintEventArgs e, Rectangle area, Color col)
        {
            area.Inflate(-1, -1);
            float maxRadius = Math.Min(area.Width, area.Height) / 2f;
            // Inner points sit at 40 percent of the outer radius, which sets how sharp the five
            // points are.
            float innerRadius = maxRadius / 2.5f;
            // draw a 10-sided polygon
            PointF[] poly =
            {
                GetRotatedPoint(18 * 1, innerRadius, area),
                GetRotatedPoint(18 * 3, maxRadius, area),
                GetRotatedPoint(18 * 5, innerRadius, area),
                GetRotatedPoint(18 * 7, maxRadius, area),
                GetRotatedPoint(18 * 9, innerRadius, area),
                GetRotatedPoint(18 * 11, maxRadius, area),
                GetRotatedPoint(18 * 13, innerRadius, area),
                GetRotatedPoint(18 * 15, maxRadius, area),
                GetRotatedPoint(18 * 17, innerRadius, area),
                GetRotatedPoint(18 * 19, maxRadius, area)
            };
            ShadedDrawer.DrawPolygon(e, area, poly, col);
        }

        /// <summary>
        /// Gets the point at the given angle and radius around the center of the area
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="radius"></param>
        /// <param name="area"></param>
        private static PointF GetRotatedPoint(float angle, float radius, Rectangle area)
        {
            // Angles are in degrees; positive y is downward, so angles turn clockwise on screen.
            float radian = (float) (angle / 180d * Math.PI);
            float x = (float) ((Math.Cos(radian) * radius));
            float y = (float) ((Math.Sin(radian) * radius));
            x += (area.Left + area.Right) / 2f;
            y += (area.Top + area.Bottom) / 2f;
            return new PointF(x, y);
        }

        /// <summary>
        /// Draws the proposed state
        /// </summary>
        private void DrawProposedActive(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.ProposedActiveUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.ProposedActiveSelected;
            DrawStar(e, area, col);
        }

        /// <summary>
        /// Draws the proposed state
        /// </summary>
        private void DrawProposedChanged(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.ProposedChangedUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.ProposedChangedSelected;
            DrawStar(e, area, col);
        }

        /// <summary>
        /// Draws the resp page state R
        /// </summary>
        private void DrawRefPageActive(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.RefPageActiveUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.RefPageActiveSelected;
            DrawLetterR(e, area, col);
        }

        /// <summary>
        /// Draws the resp page state R
        /// </summary>
        private void DrawRefPageForced(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.RefPageForcedUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.RefPageForcedSelected;
            DrawLetterR(e, area, col);
        }

        /// <summary>
        /// Draws the tendency indicator
        /// </summary>
        private void DrawTendencyDown(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.TendencyDownUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.TendencyDownSelected;
            Rectangle ind = area;
            ind.Inflate(-1, -1);
            ind.Offset(-1, 0);
            float mx = (ind.Left + ind.Right) / 2.0f;
            // Arrow head meets the shaft at the vertical middle; d is a quarter of the width, so
            // the shaft is half the slot wide.
            float my = ind.Bottom - ind.Height / 2.0f;
            float d = ind.Width / 4.0f;
            PointF[] poly =
            {
                new PointF(mx, ind.Bottom),
                new PointF(ind.Left, my),
                new PointF(mx - d, my),
                new PointF(mx - d, ind.Top),
                new PointF(mx + d, ind.Top),
                new PointF(mx + d, my),
                new PointF(ind.Right, my)
            };

            ShadedDrawer.DrawPolygon(e, ind, poly, col);
        }

        /// <summary>
        /// draws the indicator for equal tendency
        /// </summary>
        /// <param name="e"></param>
        /// <param name="area"></param>
        private void DrawTendencyEqual(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.TendencyEqualUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.TendencyEqualSelected;

            Rectangle ind = area;
            // Shrinks vertically by a third of the height on each side, leaving the middle third
            // split into two bars and a gap, each a third of that.
            ind.Inflate(-1, -ind.Height / 3);
            ind.Offset(-1, 0);

            Rectangle ind1 = new Rectangle(ind.Left, ind.Top, ind.Width, ind.Height / 3);
            Rectangle ind2 = new Rectangle(ind.Left, ind.Top + ind.Height * 2 / 3, ind.Width, ind.Height / 3);

            ShadedDrawer.DrawRect(e, ind1, col);
            ShadedDrawer.DrawRect(e, ind2, col);
        }

        /// <summary>
        /// draws the indicator for not equal tendency
        /// </summary>
        /// <param name="e"></param>
        /// <param name="area"></param>
        private void DrawTendencyNotEqual(PaintEventArgs e, Rectangle area)
        {
            // The not-equal mark is the equal bars with a slanted stroke drawn on top, so the
            // equal draw must come first.
            DrawTendencyEqual(e, area);

            Color col = VariableArray.ColorProvider.TendencyNotEqualUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.TendencyNotEqualSelected;

            Rectangle ind = area;
            ind.Inflate(-1, -ind.Height / 5);
            ind.Offset(-1, 0);

            // The stroke's thickness is capped by both width and height so it stays thin in short
            // or narrow slots.
            float cut = Math.Min(ind.Width / 5f, ind.Height / 7f);
            PointF[] poly =
            {
                new PointF(ind.Right - cut, ind.Top),
                new PointF(ind.Left, ind.Bottom - cut),
                new PointF(ind.Left + cut, ind.Bottom),
                new PointF(ind.Right, ind.Top + cut),
            };

            ShadedDrawer.DrawPolygon(e, ind, poly, col);
        }

        /// <summary>
        /// draws the indicator for tendency UP
        /// </summary>
        /// <param name="e"></param>
        /// <param name="area"></param>
        private void DrawTendencyUp(PaintEventArgs e, Rectangle area)
        {
            Color col = VariableArray.ColorProvider.TendencyUpUnselected;
            if (Row.IsSelected) col = VariableArray.ColorProvider.TendencyUpSelected;

            Rectangle ind = area;
            ind.Inflate(-1, -1);
            ind.Offset(-1, 0);

            float mx = (ind.Left + ind.Right) / 2.0f;
            float my = ind.Top + ind.Height / 2.0f;
            float d = ind.Width / 4.0f;
            PointF[] poly =
            {
                new PointF(mx, ind.Top),
                new PointF(ind.Left, my),
                new PointF(mx - d, my),
                new PointF(mx - d, ind.Bottom),
                new PointF(mx + d, ind.Bottom),
                new PointF(mx + d, my),
                new PointF(ind.Right, my)
            };

            ShadedDrawer.DrawPolygon(e, ind, poly, col);
        }

        /// <summary>
        /// The initialization function of the IndicatorCell
        /// </summary>
        private void InitIndicatorCell()
        {
            // Reset before RefreshDisplay so the first refresh compares against Old and
            // invalidates if the manager already has a tendency.
            currentTendency = TendencyConstants.Old;
            RefreshDisplay(this, EventArgs.Empty);
            VariableManager.TendencyChanged += TendencyChanged;
            VariableManager.PageChanged += PageChanged;
            VariableManager.PageDisplayModeChanged += PageDisplayModeChanged;
            VariableManager.ToggleDelayedAjustment += OnDelayedAdjustmentChanged;
            VariableManager.ValueChanged += ValueChanged;
            VariableManager.RefValueChanged += RefValueChanged;
        }

        /// <summary>
        /// Event handler for the delayed adjustment change event
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnDelayedAdjustmentChanged(object sender, EventArgs e)
        {
            RefreshDisplay(this, EventArgs.Empty);
        }
    }
}
