// Stand-in for the host framework: the icon that shows the kind of a connected variable.
using System.Drawing;
using torneTec.Common.ManagedResources;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Runtime.InstrumentHandling.VisualizationTypeDefinitions.Extensions
{
    public static class VariableCharacteristicsImageProvider
    {
        /// <summary>
        /// No image for an unconnected manager; otherwise the string icon for string variables,
        /// the measurement icon for read-only variables and the parameter icon for writable ones.
        /// </summary>
        public static Bitmap GetBitmap(VariableManagerBase manager)
        {
            if (manager == null || !manager.IsConnected)
            {
                return null;
            }
            if (manager.VariableCharacteristics == VaVariableCharacteristicsConstants.vcString)
            {
                return Resource.String_Type;
            }
            return manager.ReadOnly ? Resource.Measurement_Type : Resource.Parameter_Type;
        }
    }
}
