// Stand-in for the host framework: extension methods the host's instruments use.
using System.Runtime.Serialization;

namespace torneTec.Visualization
{
    public static class SerializationInfoExtensions
    {
        /// <summary>Reads the value stored under name as a T.</summary>
        public static T GetValue<T>(this SerializationInfo info, string name)
        {
            return (T)info.GetValue(name, typeof(T));
        }
    }

    public static class RectangleExtensions
    {
        public static System.Windows.Rect ToRect(this System.Drawing.Rectangle rectangle)
        {
            return new System.Windows.Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
