/*
 * Pairs four internal events, for start, progress, end and range overflow of a value change, with
 * raising methods; each On method has the EventHandler signature, so it can be subscribed directly
 * to another object's event to pass it on.
 */
using System;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
    internal interface IValueChangeProviderInternal
    {
        event EventHandler EndValueChangeInternal;
        event EventHandler RangeExceededInternal;
        event EventHandler StartValueChangeInternal;
        event EventHandler ValueChangeInternal;

        void OnEndValueChangeInternal(object sender, EventArgs e);
        void OnRangeExceededInternal(object sender, EventArgs e);
        void OnStartValueChangeInternal(object sender, EventArgs e);
        void OnValueChangeInternal(object sender, EventArgs e);
    }
}
