using System.Drawing;
using System.Drawing.Design;

using torneTec.Common.Types.Renderer;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    /// <summary>
    /// The class represents a (default) state of a LED value cell. The class is derived from the class <see cref="torneTec.Visualization.PropertyGrid.ConfigurationDescriptor"/>.
    /// </summary>
    public class LedStateConfigurationDescriptor : ConfigurationDescriptor {
        #region Ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ledState"></param>
        public LedStateConfigurationDescriptor(LedState ledState)
            : base(ledState) {
            // Exactly one of LedState and LedStateDefault is set, depending on which constructor
            // is used; PaintValue checks them in that order.
            LedState = ledState;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ledStateDefault"></param>
        public LedStateConfigurationDescriptor(LedStateDefault ledStateDefault)
            : base(ledStateDefault) {
            LedStateDefault = ledStateDefault;
        }

        #endregion


        #region ConfigurationDescriptor members

        /// <summary>
        /// Returns always null since in a tree view only text is displayed. 
        /// </summary>
        public override Image Image {
            get {
                // No image is supplied, so the tree view shows text only.
                return null;
            }
        }

        /// <summary>
        /// Returns the text of the encapsulated <see cref="LedState"/> or <see cref="LedStateDefault"/> object.
        /// </summary>
        public override string Text {
            get {
                return this.Instance.ToString();
            }
        }
        #endregion


        #region Private members

        internal LedState LedState { get; }

        internal LedStateDefault LedStateDefault { get; }

        /// <summary>
        /// Returns always true since the property grid paints a LED nearby the LED state.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context) {
            // Returning true makes the property grid reserve a swatch area and call PaintValue for
            // it.
            return true;
        }

        /// <summary>
        /// Paints the LED with the color of <see cref="LedState"/> or <see cref="LedStateDefault"/>.
        /// </summary>
        /// <param name="e"></param>
        public override void PaintValue(PaintValueEventArgs e) {
            // Without an instance there is nothing to draw, so the swatch stays blank.
            if (this.Instance == null)
                return;

            if (LedState != null) {
                // Both kinds of state are drawn in the same style, and only the colour differs, so
                // a default state looks like a regular one.
                LedRenderer.Draw(e.Graphics, e.Bounds, LedState.Color, LedRendererStyle.Bright, SystemColors.Window, LedRendererFrame.Inset, false);
            } else if (LedStateDefault != null) {
                LedRenderer.Draw(e.Graphics, e.Bounds, LedStateDefault.Color, LedRendererStyle.Bright, SystemColors.Window, LedRendererFrame.Inset, false);
            }
        }
        #endregion
    }
}
