// Stand-in for the host framework: elements of an instrument that take mouse input. The instrument
// finds the receiver under the pointer (QueryHitPointEx), transforms the point into its
// coordinates and hands it the mouse events.
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Layouter;

namespace torneTec.Visualization.Common
{
    public interface IMouseInputReceiver
    {
        void OnLButtonDown(MouseEventArgs e);

        void OnMouseDoubleClick(MouseEventArgs e);

        void OnMouseEnter(EventArgs e);

        void OnMouseLeave(EventArgs e);

        void OnMouseMove(MouseEventArgs e);

        void OnMouseUp(MouseEventArgs e);

        void OnRButtonDown(MouseEventArgs e);

        Point TransformMouseCoordinates(Point p);
    }

    public interface IInstrumentMouseInputReceiver : IMouseInputReceiver
    {
        InstrRegionType QueryHitPointEx(Point point);
    }
}
