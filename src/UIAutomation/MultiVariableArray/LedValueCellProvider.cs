/*
 * Exposes an LED cell to UI Automation as two children: the LED lamp first and its text second.
 * The cell provider creates both once, and they link to each other as siblings. Both take their
 * rectangles from the cell's bounds. The lamp sits at the cell's left edge, and the text fills the
 * rest after a gap of 4.
 */
using torneTec.Visualization.Instruments.MultiVariableArray;
using System;
using System.Linq;
using Behaviors;
using System.Windows.Automation.Provider;
using System.Windows;

namespace torneTec.Visualization.UIAutomation.MultiVariableArray
{
    public class LEDStateLEDProvider : BaseProvider
    {
        public LEDStateLEDProvider(LedValueCellProvider parentProvider)
        {
            this.ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle => GetBounds();

        public override string Name => "LED";

        public LedValueCellProvider ParentProvider { get; }

        /// <summary>
        /// The lamp has no previous sibling, and the text has no next sibling.
        /// </summary>
        public override IRawElementProviderFragment GetNextSibling()
        {
            return ParentProvider.LedStateTextProvider;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return this.ParentProvider;
        }

        private Rect GetBounds()
        {
            var parentRect = ParentProvider.GetBounds();
            // Width becomes the smaller of height and width, while X, Y and height are unchanged.
            // For a cell wider than it is tall, this makes the lamp a square at its left edge.
            var size = Math.Min(parentRect.Height, parentRect.Width);
            parentRect.Width = size;
            return parentRect;
        }
    }

    public class LedStateTextProvider : BaseProvider
    {
        public LedStateTextProvider(LedValueCellProvider parentProvider)
        {
            ParentProvider = parentProvider;
        }

        public override Rect BoundingRectangle => GetBounds();

        public override string Name => "Text";

        public LedValueCellProvider ParentProvider { get; }

        public Rect GetBounds()
        {
            var parentRect = ParentProvider.GetBounds();
            // Example: cell bounds (100, 50, 80, 20) give a size of 24, so the text starts at X =
            // 124 with width 56, beside a lamp at (100, 50, 20, 20).
            var size = Math.Min(parentRect.Height, parentRect.Width) + 4;
            parentRect.X += size;
            parentRect.Width -= size;
            return parentRect;
        }

        public override IRawElementProviderFragment GetParent()
        {
            return ParentProvider;
        }

        public override IRawElementProviderFragment GetPreviousSibling()
        {
            return ParentProvider.LEDStateLEDProvider;
        }
    }

    public class LedValueCellProvider : CellBaseProvider
    {
        public LedValueCellProvider(RowProvider parentProvider, int index) : base(parentProvider, index, "LED")
        {
            LEDStateLEDProvider = new LEDStateLEDProvider(this);
            LedStateTextProvider = new LedStateTextProvider(this);
        }

        public new LedValueCell Cell
        {
            get { return (LedValueCell)base.Cell; }

        }

        public LEDStateLEDProvider LEDStateLEDProvider { get; }

        public LedStateTextProvider LedStateTextProvider { get; }

        public override IRawElementProviderFragment GetFirstChild()
        {
            return LEDStateLEDProvider;
        }

        public override IRawElementProviderFragment GetLastChild()
        {
            return LedStateTextProvider;
        }
    }
}
