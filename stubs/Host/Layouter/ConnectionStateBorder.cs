// Stand-in for the host framework: the frame that marks an instrument whose connections are not sufficient.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace torneTec.Visualization.Layouter
{
    public class ConnectionStateBorder
    {
        private readonly ConnectableInstrument owner;

        public ConnectionStateBorder(ConnectableInstrument owner)
        {
            this.owner = owner;
        }

        /// <summary>True while the instrument is not sufficiently connected.</summary>
        public bool Visible { get; private set; }

        /// <summary>Shows the frame when the connection object reports insufficient connections.</summary>
        public void UpdateVisibility()
        {
            bool visible = this.owner.IsValid && this.owner.ConnectionObject is not null && !this.owner.ConnectionObject.IsSufficientConnected();

            if (visible != this.Visible)
            {
                this.Visible = visible;
                this.owner.Invalidate();
            }
        }

        public void Paint(Graphics graphics)
        {
            if (!this.Visible)
            {
                return;
            }

            Rectangle frame = this.owner.Bounds;
            frame.Width -= 1;
            frame.Height -= 1;

            using (Pen pen = new Pen(Color.Red) { DashStyle = DashStyle.Dot })
            {
                graphics.DrawRectangle(pen, frame);
            }
        }
    }
}
