/*
 * Shows one row in the configuration dialog as a shared row image with the row's ToString text.
 * The private Instance property unwraps the descriptor's object to the Row, whether it holds a Row
 * directly or a RowConfigurationItem. Any other object makes the cast throw.
 */
using System.Drawing;

using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.Instruments.MultiVariableArray {
    internal class RowConfigurationDescriptor : ConfigurationDescriptor {
        #region Constructor

        public RowConfigurationDescriptor(object instance)
            : base(instance) {

        }
        #endregion


        #region ConfigurationDescriptor members
        /// <summary>
        /// Loaded once for the type and shared by every descriptor.
        /// </summary>
        private static readonly Image RowImage = Resources.RowImage;

        public override Image Image {
            get {
                return RowImage;
            }
        }

        public override string Text {
            get {
                return Instance.ToString();
            }
        }
        #endregion

        private Row Instance {
            get {
                // The instance is the row itself (Row names this descriptor) or a RowConfigurationItem
                // (the rows dialog).
                return base.Instance as Row ?? ((RowConfigurationItem)base.Instance).Row;
            }
        }
    }
}
