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
        /// One shared image is used for every row descriptor.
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
                // The base instance must be a RowConfigurationItem, or this cast throws.
                return ((RowConfigurationItem)base.Instance).Row;
            }
        }
    }
}
