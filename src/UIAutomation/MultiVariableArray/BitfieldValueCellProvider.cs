/*
 * Exposes a bitfield cell and one child element per bit to UI Automation. Each read of the
 * BitProvider property builds a new array of bit providers, and each bit provider holds only its
 * index. The children find their neighbours through that array. Bit bounds come from the cell's
 * per-bit rectangles, offset by the origin of the ancestor three levels above the cell provider.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class BitfieldValueCellProvider : CellBaseProvider
    {
        public BitfieldValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "Bitfield")
        {
        }

        public new BitfieldValueCell Cell
        {
            get { return (BitfieldValueCell)base.Cell; }
        }

        /// <summary>
        /// Returns null when the cell has no bits, so GetFirstChild and GetLastChild then report no
        /// children. Otherwise each read returns new providers for indexes 0 to Count - 1.
        /// </summary>
        public BitProvider[] BitProvider
        {
            get
            {
                if (Cell.Bits != null && Cell.Bits.Count > 0)
                {
                    var bitProvider = new BitProvider[Cell.Bits.Count];
                    for (int i = 0; i < bitProvider.Length; i++)
                    {
                        bitProvider[i] = new BitProvider(this, i);
                    }

                    return bitProvider;
                }

                return null;
            }
        }

        public override IRawElementProviderFragment GetFirstChild()
        {
            return BitProvider?[0];
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            if (BitProvider == null)
            {
                return null;
            }

            return BitProvider[BitProvider.Length - 1];
        }
    }

    public class BitProvider : BaseProvider
    {
        private readonly int index;

        public BitProvider(BitfieldValueCellProvider parentProvider, int index)
        {
            this.ParentProvider = parentProvider;
            this.index = index;
        }

        public override Rect BoundingRectangle
        {
            get { return GetBounds(); }
        }

        public override string Name
        {
            // Example: index 3 gives the name "Bit 3".
            get { return $"Bit {index}"; }
        }

        private BitfieldValueCell Cell
        {
            get { return ParentProvider.Cell; }
        }

        private BitfieldValueCellProvider ParentProvider { get; }

        public override IRawElementProviderFragment GetNextSibling()
        {
            var bitProvider = ParentProvider.BitProvider;
            if (index < bitProvider.Length - 1)
            {
                return bitProvider[index + 1];
            }

            return null;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return this.ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            // Bit 0 has no previous sibling, and there is no link to any other child of the cell.
            if (index > 0)
            {
                return ParentProvider.BitProvider[index - 1];
            }

            return null;
        }

        private Rect GetBounds()
        {
            // The bit rectangle is treated as relative to this ancestor's origin: a bit at (12, 4)
            // under an ancestor at (300, 200) maps to (312, 204) and keeps its size.
            var bounds = this.ParentProvider.ParentProvider.ParentProvider.ParentProvider.BoundingRectangle;
            var childBounds = Cell.Bits[index].Bounds.ToRect();
            childBounds.X += bounds.X;
            childBounds.Y += bounds.Y;
            return childBounds;
        }
    }
}
