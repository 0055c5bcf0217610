// Stand-in for the host framework: shared images of the host (variable type icons). The stand-in
// draws plain 16x16 icons with a letter, once, and hands out the same image afterwards.
using System.Drawing;

namespace torneTec.Common.ManagedResources
{
    public static class Resource
    {
        private static Bitmap calculated;
        private static Bitmap measurement;
        private static Bitmap parameter;
        private static Bitmap @string;

        public static Bitmap Calculated_Type
        {
            get { return calculated ?? (calculated = CreateIcon("C", Color.DarkOrange)); }
        }

        public static Bitmap Measurement_Type
        {
            get { return measurement ?? (measurement = CreateIcon("M", Color.SeaGreen)); }
        }

        public static Bitmap Parameter_Type
        {
            get { return parameter ?? (parameter = CreateIcon("P", Color.RoyalBlue)); }
        }

        public static Bitmap String_Type
        {
            get { return @string ?? (@string = CreateIcon("S", Color.SlateGray)); }
        }

        private static Bitmap CreateIcon(string letter, Color color)
        {
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(color))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.Clear(Color.Transparent);
                g.FillRectangle(brush, 1, 1, 14, 14);
                g.DrawString(letter, font, Brushes.White, new RectangleF(0, 0, 16, 16), format);
            }
            return bitmap;
        }
    }
}
