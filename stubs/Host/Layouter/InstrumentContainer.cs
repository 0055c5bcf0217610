// Stand-in for the host framework: what an instrument sees of the layout that holds it.
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.Layouter
{
    /// <summary>The window in which the instruments of a layout are shown (a Control).</summary>
    public interface IContainerWindow
    {
        Point PointToClient(Point point);

        Point PointToScreen(Point point);

        void Invalidate(Rectangle rectangle);

        Cursor GetCursor();

        void SetCursor(Cursor cursor);
    }

    /// <summary>The layout (page) an instrument lies on.</summary>
    public interface ILayoutContext
    {
        string Name { get; }
    }

    /// <summary>How an instrument moves in the z-order of its layout.</summary>
    public enum ZOrderChange
    {
        Up,
        Down,
        ToTop,
        ToBottom,
    }

    /// <summary>The layout that holds an instrument.</summary>
    public interface IInstrumentContainer
    {
        IContainerWindow ContainerWindow { get; }

        ILayoutContext LayoutContext { get; }

        LayoutGlobalSettings GlobalSettings { get; }

        ClientComponentAccessProvider ClientComponents { get; }

        bool IsLayoutLocked { get; }

        /// <summary>Ends a mouse capture that the instrument holds.</summary>
        void ReleaseCapturedInstrument(InstrumentRoot instrument);

        /// <summary>Selects the instrument; without multi-selection the others are deselected.</summary>
        void SelectInstrument(InstrumentCore instrument, bool multiSelection);

        void DeselectInstrument(InstrumentCore instrument);

        void RemoveInstrument(InstrumentCore instrument);

        void ChangeZOrder(InstrumentCore instrument, ZOrderChange change);

        void OnChildWindowsChanged(InstrumentCore instrument);

        void OnInstrumentModified(InstrumentRoot instrument);
    }
}
