// Stand-in for the host framework: property grid cells that show a button (and a number with
// buttons), and the object that gives such a button its texts and reports presses.
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    /// <param name="triStateSwitched">True when the press switched a three-state button.</param>
    public delegate void ButtonPressedEventHandler(bool triStateSwitched);

    /// <summary>Value of a property shown as a text with a button; pressing the button raises ButtonPressed.</summary>
    public class ButtonCellConfigProvider
    {
        /// <summary>Text shown beside the button.</summary>
        public string Text { get; set; }

        /// <summary>Caption of the button.</summary>
        public string ButtonText { get; set; }

        public event ButtonPressedEventHandler ButtonPressed;

        /// <summary>Called by the grid cell when its button is pressed.</summary>
        public void PressButton(bool triStateSwitched)
        {
            ButtonPressed?.Invoke(triStateSwitched);
        }

        public override string ToString() => Text ?? string.Empty;
    }

    /// <summary>Grid cell that paints a ButtonCellConfigProvider as text plus button.</summary>
    public class ButtonCell
    {
    }

    /// <summary>Grid cell that paints a numeric value with a button.</summary>
    public class NumericButtonCell
    {
    }

    /// <summary>Edit control of a NumericButtonCell.</summary>
    public class NumericCellButtonControl : TextBox
    {
    }
}
