// Stand-in for the host framework: hands out default colours so that new elements (e.g. LED
// states) get a colour that is not in use yet.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace torneTec.Visualization.Common
{
    [Serializable]
    public class DefaultColorManager
    {
        private static readonly Color[] Palette =
        {
            Color.Lime, Color.Red, Color.Yellow, Color.Blue, Color.Orange, Color.Magenta,
            Color.Cyan, Color.Green, Color.Purple, Color.Brown, Color.Gray, Color.Navy,
        };

        /// <summary>Usage count per colour (ARGB value).</summary>
        private readonly Dictionary<int, int> usage = new Dictionary<int, int>();

        public void AddColor(Color color)
        {
            int key = color.ToArgb();
            this.usage.TryGetValue(key, out int count);
            this.usage[key] = count + 1;
        }

        public void ReleaseColor(Color color)
        {
            int key = color.ToArgb();
            if (this.usage.TryGetValue(key, out int count))
            {
                if (count <= 1)
                {
                    this.usage.Remove(key);
                }
                else
                {
                    this.usage[key] = count - 1;
                }
            }
        }

        /// <summary>The first palette colour in least use (an unused one when there is any).</summary>
        public Color GetDefaultColor()
        {
            Color best = Palette[0];
            int bestCount = int.MaxValue;
            foreach (Color color in Palette)
            {
                this.usage.TryGetValue(color.ToArgb(), out int count);
                if (count < bestCount)
                {
                    best = color;
                    bestCount = count;
                }
            }
            return best;
        }
    }
}
