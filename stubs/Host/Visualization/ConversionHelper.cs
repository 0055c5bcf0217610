// Stand-in for the host framework: conversion between System.Drawing colours and OLE colours.
using System.Drawing;

namespace torneTec.Visualization
{
    /// <summary>An OLE colour is an int 0x00BBGGRR.</summary>
    public static class ConversionHelper
    {
        public static int ConvertColorToOBGR(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        public static Color ConvertOBGRToColor(int oleColor)
        {
            return Color.FromArgb(oleColor & 0xFF, (oleColor >> 8) & 0xFF, (oleColor >> 16) & 0xFF);
        }
    }
}
