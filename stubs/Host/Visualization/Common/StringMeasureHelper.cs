// Stand-in for the host framework: text measuring.
using System.Drawing;

namespace torneTec.Visualization.Common
{
    public static class StringMeasureHelper
    {
        /// <summary>The width in pixels the text takes when drawn with DrawString (without padding).</summary>
        public static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                format.SetMeasurableCharacterRanges(new[] { new CharacterRange(0, text.Length) });
                RectangleF layout = new RectangleF(0, 0, 10000, 10000);
                Region[] regions = graphics.MeasureCharacterRanges(text, font, layout, format);
                RectangleF bounds = regions[0].GetBounds(graphics);
                regions[0].Dispose();
                return (int)(bounds.Right + 1.0f);
            }
        }
    }
}
