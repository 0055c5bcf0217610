/*
 * Shows a row's connection state in the navigator as an icon and tooltip, set on construction and
 * again on each content update.
 */
using torneTec.Visualization.Instruments.MultiVariableArray.Properties;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Instruments.MultiVariableArray.Navigator.Elements
{
    public class RowConnectionElement : NavigatorItemImageElement
    {
        /// <summary>
        /// Both bitmaps are read from resources once and shared by all instances.
        /// </summary>
        private static readonly System.Drawing.Bitmap ConnectedImage = Resources.ConnectedImage;
        private static readonly System.Drawing.Bitmap UnConnectedImage = Resources.UnconnectedImage;

        private readonly VariableRow row;

        public RowConnectionElement(VariableRow row)
        {
            this.row = row;

            UpdateConnectionState();
        }

        public override void UpdateContent()
        {
            base.UpdateContent();

            UpdateConnectionState();
        }

        private void UpdateConnectionState()
        {
            var variableManager = row.VariableManager;
            // A null variable manager counts as unconnected; when connected the tooltip shows the
            // main variable's unique name, otherwise it is cleared.
            if (variableManager is { IsConnected: true})
            {
                Image = ConnectedImage;
                ToolTipText = row.VariableManager.MainVariable.UniqueName;
            }
            else
            {
                Image = UnConnectedImage;
                ToolTipText = string.Empty;
            }
        }
    }
}
