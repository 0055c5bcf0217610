#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Automation.Internal;

#endregion

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    /// <summary>
    ///     Cell for displaying a bitfield value.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IViBitfieldCell))]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable]
    public class BitfieldValueCell : ValueColumnElement
#if !TESTPACKAGE
        , IViBitfieldCell
#endif
        , IBitfieldCellInternal
    {
        #region Fields (3)

        private const int SpaceBetweenWords = 2;
        private int bitCount;
        private bool valueAvailable;

        #endregion Fields

        #region IViBitfieldCell Members

#if !TESTPACKAGE
        VariableArrayCellTypeConstants IViBitfieldCell.CellType
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<VariableArrayCellTypeConstants> staCallWrapper =
                        new STAInvoker.STACallWrapper<VariableArrayCellTypeConstants>(
                            () => ((IViBitfieldCell)this).CellType);
                    return m_STAInvoker.Call(staCallWrapper);
                }
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                        return ((ICellInternal)this).CellType;
                    throw new COMException(@"Object is invalid.");
                }
            }
        }
#endif

        #endregion

        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Construction

        /// <summary>
        ///     Constructs a bitfield value cell.
        /// </summary>
        public BitfieldValueCell(MultiVarArray variableArray, Row row, ColumnBase column)
            : base(variableArray, row, column)
        {
            bitCount = 32;
            Bits = new List<Bit>();

            ResetBits();

            InitBitfieldValueCell();
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        ///     Initializes a new instance of the BitfieldValueCell class with serialized data.
        /// </summary>
        protected BitfieldValueCell(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Bits = info.GetValue<List<Bit>>("Bits");
            bitCount = info.GetInt32("BitCount");
        }

        #endregion

        #region Properties (5)

        /// <summary>
        ///     The source type of the cell value
        /// </summary>
        public override ValueCellTypes CellType
        {
            get { return ValueCellTypes.Bitfield; }
        }


        /// <summary>
        ///     Returns the preferred height in pixel to ensure a sufficient presentation of the cell for specific purposes.
        /// </summary>
        public override int PreferredHeight
        {
            get { return VariableArray.FontProvider.BitFont.Height*2 + 3; }
        }


        /// <summary>
        ///     Returns the preferred width in pixel to ensure a sufficient presentation of the cell for specific purposes. The
        ///     size depends on the bitfield contents.
        /// </summary>
        public override int PreferredWidth
        {
            get
            {
                using (Graphics g = VariableArray.CreateGraphics())
                {
                    Size proposedSize = new Size(int.MaxValue, int.MaxValue);

                    //Assuming that the fonts' height >= then the width
                    Size textSize = TextRenderer.MeasureText(g,
                                                             "00", VariableArray.FontProvider.BitFont, proposedSize,
                                                             TextFormatFlags.NoPadding);

                    return (textSize.Width + 1)*bitCount + SpaceBetweenWords +
                           (int) (SpaceBetweenWords*Math.Floor((bitCount - 1)/16.0));
                }
            }
        }


        /// <summary>
        ///     Returns the collection of the bits contained in the bitfield value cell.
        /// </summary>
        internal List<Bit> Bits { get; }


        /// <summary>
        ///     Returns the value of the cell
        /// </summary>
        internal ulong Value
        {
            get
            {
                ulong val = 0;
                if (((IValueAccessAsBitmask)VariableManager).IsSupported)
                    val = ((IValueAccessAsBitmask)VariableManager).Value;
                return val;
            }
            set
            {
                ((IValueAccessAsBitmask)VariableManager).Value = value;
                OnValueChangeInternal(this, EventArgs.Empty);
            }
        }

        #endregion Properties

        #region Methods (16)

        /// <summary>
        ///     Draws for a valid variable
        /// </summary>
        public override void DrawEnabled(PaintEventArgs e)
        {
            Rectangle clientBounds = VariableArray.RemoveScrollOffset(Bounds);

            if (!e.ClipRectangle.IntersectsWith(clientBounds) || clientBounds.Width <= 0 || clientBounds.Height <= 0)
                return;

            base.DrawEnabled(e);

            int count = Bits.Count;
            if (count <= 0)
                return;
            for (int i = 0; i < count; i++)
            {
                Bits[i].ReadOnly = VisualizationState == VisualizationState.ReadOnly;
                //Bits is disabled when setting cell is disabled
                Bits[i].Enabled = VisualizationState != VisualizationState.Disabled && valueAvailable;
                Bits[i].Draw(e);
            }
        }


        /// <summary>
        ///     Implements the object serialization.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // version
            info.AddValue("BitfieldValueCellVersion", 1);

            info.AddValue("Bits", Bits);
            info.AddValue("BitCount", bitCount);
        }


        /// <summary>
        ///     Determines whether the cell is changeable or read-only.
        /// </summary>
        /// <remarks>
        ///     A cell supporting input to it should indicate this by returning true otherwise false.
        /// </remarks>
        /// <returns>True when the cell contents are changeable otherwise false.</returns>
        public override bool IsConfigurable()
        {
            return true;
        }


        /// <summary>
        ///     Raises the deserialization event
        /// </summary>
        /// <param name="sender">The object that originated the event.</param>
        /// <remarks>
        ///     For more information about this API, please visit the online MSDN documentation:
        ///     http://msdn2.microsoft.com/en-us/library/system.runtime.serialization.iserializable.aspx.
        /// </remarks>
        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);

            InitBitfieldValueCell();
        }


        /// <summary>
        ///     A mouse left button down event occurred on the cell
        /// </summary>
        /// <param name="e"></param>
        public override void OnLButtonDown(MouseEventArgs e)
        {
            //Find the bit that captured the mouse down and
            //do nothing else if we find such a bit
            bool bitContainedMouse = Bits.Any(curBit => curBit.OnLButtonDown(e));
            if (bitContainedMouse == false)
                base.OnLButtonDown(e);
        }


        /// <summary>
        ///     A mouse leave event occurred on the area of the cell
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            foreach (Bit bit in Bits)
                bit.OnMouseLeave();
        }


        /// <summary>
        ///     A mouse move event occurred on the cell
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            //Find the bit that captured the mouse move and
            //do nothing else if we find such a bit
            bool bitContainedMouse = Bits.Any(curBit => curBit.OnMouseMove(e));
            if (bitContainedMouse == false)
                base.OnMouseMove(e);
        }


        /// <summary>
        ///     Starts editing the cell.
        /// </summary>
        internal override void StartEditing()
        {
            ToggleBits();
        }


        /// <summary>
        ///     Starts editing the cell when a key pressed while cell is selected
        /// </summary>
        internal override void StartEditing(int key, Keys modifier)
        {
            char c = BitConverter.ToChar(BitConverter.GetBytes(key), 0);
            VariableManager.ShowToggleBitsDialog(Convert.ToString(c));
        }

        /// <summary>
        ///     Disposes object
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            Column.WidthChanged -= RepositionBits;
            Column.LeftChanged -= RepositionBits;
            Row.TopChanged -= RepositionBits;
            Row.HeightChanged -= RepositionBits;

            VariableManager.ValueConversionModeChanged -= ValueConversionModeChanged;
            ((IDisplayFormatEvents)VariableManager.SourceDisplayFormat).DisplayFormatChanged -= DisplayFormatChanged;
            ((IDisplayFormatEvents)VariableManager.ConvertedDisplayFormat).DisplayFormatChanged -= DisplayFormatChanged;
            base.Dispose(disposing);
        }


        /// <summary>
        ///     Called when the variable status or display format has been changed.
        /// </summary>
        protected override void RefreshDisplay(object sender, EventArgs e)
        {
            base.RefreshDisplay(sender, e);

            //Update the bitCount then Bits if number of words has been changed
            ResetBits();

            valueAvailable = VariableManager.Value != null && ((IValueAccessAsBitmask)VariableManager).IsSupported;
            foreach (Bit bit in Bits)
                bit.Update(Value);

            RepositionBits(this, EventArgs.Empty);
        }


        /// <summary>
        ///     Happens when the the variable has been changed to another variable. But before any other event occurs.
        /// </summary>
        protected override void VariableChanged(object sender, EventArgs e)
        {
            ResetBits();
            base.VariableChanged(sender, e);
        }

        /// <summary>
        ///     Initializes BitfieldValueCell
        /// </summary>
        private void InitBitfieldValueCell()
        {
            Column.WidthChanged += RepositionBits;
            Column.LeftChanged += RepositionBits;
            Row.TopChanged += RepositionBits;
            Row.HeightChanged += RepositionBits;

            VariableManager.ValueConversionModeChanged += ValueConversionModeChanged;
            ((IDisplayFormatEvents)VariableManager.SourceDisplayFormat).DisplayFormatChanged += DisplayFormatChanged;
            ((IDisplayFormatEvents)VariableManager.ConvertedDisplayFormat).DisplayFormatChanged += DisplayFormatChanged;

            RepositionBits(this, EventArgs.Empty);
            RefreshDisplay(this, EventArgs.Empty);
        }


        /// <summary>
        ///     Recalculates the graphical layout when cell dimension is changed
        /// </summary>
        private void RepositionBits(object sender, EventArgs e)
        {
            int count = Bits.Count;
            if (count <= 0)
                return;

            int totalBitsWidth = Bounds.Width - SpaceBetweenWords - (count - 1)/16*SpaceBetweenWords;
            int totalBitsHeight = Bounds.Height - 3;

            int bitWidth = totalBitsWidth/count;
            int rectWidth = bitWidth - 1;
            int rectHeight = totalBitsHeight/2;

            //Ensure that the Bit region has correct aspect ratio
            if (rectWidth > rectHeight)
            {
                rectWidth = rectHeight;
                bitWidth = rectWidth + 1;
            }

            int leftBitBound = Bounds.Right - SpaceBetweenWords;

            for (int i = 0; i < count; i++)
            {
                Rectangle bitRegion = new Rectangle(leftBitBound - rectWidth, Bounds.Top + 1, rectWidth, rectHeight*2);

                leftBitBound -= bitWidth;
                if ((i + 1)%16 == 0)
                    leftBitBound -= SpaceBetweenWords;

                if (Bits[i] != null)
                    Bits[i].SetBounds(bitRegion);
            }
        }


        /// <summary>
        ///     Re-initializes the Bits
        /// </summary>
        private void ResetBits()
        {
            bitCount = VariableManager.NumberOfBitsInBitMask;

            Bits.Clear();
            for (int i = 0; i < bitCount; i++)
            {
                Bits.Add(new Bit(this, (ulong) Math.Pow(2, i)));
            }
        }

        #endregion Methods
    }
}
