/*
 * Exposes the shared numeric output and text fonts, plus an event for their change.
 */
using System;
using System.Drawing;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    public interface IGlobalFontAccess
    {
        event EventHandler GlobalFontChanged;

        Font NumericOutputFont { get; }
        Font TextFont { get; }
    }
}
