// Stand-in for the host framework: the colours an instrument paints its controls with. The
// stand-in's provider takes them from the system colours.
using System;
using System.Drawing;

namespace torneTec.Visualization.Common
{
    public interface IControlColorProvider
    {
        Color Background { get; }

        Color BackgroundDisabledSel { get; }

        Color BackgroundDisabledUnsel { get; }

        Color BackgroundLight { get; }

        Color BackgroundPreselectionSelected { get; }

        Color BackgroundPreselectionUnselected { get; }

        Color BackgroundSelected { get; }

        Color ControlDark { get; }

        Color ControlLight { get; }

        Color FocusBorder { get; }

        Color Foreground { get; }

        Color ForegroundDisabledLeftUpSelected { get; }

        Color ForegroundDisabledLeftUpUnSelected { get; }

        Color ForegroundDisabledRightDown { get; }

        Color ForegroundReadonly { get; }

        Color ForegroundSelected { get; }

        Color HighSelected { get; }

        Color HotTracking { get; }

        Color LowSelected { get; }
    }

    public interface IControlColorProviderEvents
    {
        event EventHandler ColorChanged;
    }

    /// <summary>
    /// Colours from <see cref="SystemColors"/>, read at each access. The colour scheme of the
    /// stand-in never changes, so ColorChanged is not raised.
    /// </summary>
    [Serializable]
    public class ControlColorProvider : IControlColorProvider, IControlColorProviderEvents
    {
        [field: NonSerialized]
        public event EventHandler ColorChanged;

        public Color Background => SystemColors.Window;

        public Color BackgroundDisabledSel => SystemColors.ControlDark;

        public Color BackgroundDisabledUnsel => SystemColors.Control;

        public Color BackgroundLight => SystemColors.ControlLightLight;

        public Color BackgroundPreselectionSelected => SystemColors.GradientActiveCaption;

        public Color BackgroundPreselectionUnselected => SystemColors.GradientInactiveCaption;

        public Color BackgroundSelected => SystemColors.Highlight;

        public Color ControlDark => SystemColors.ControlDark;

        public Color ControlLight => SystemColors.ControlLight;

        public Color FocusBorder => SystemColors.ControlDarkDark;

        public Color Foreground => SystemColors.WindowText;

        public Color ForegroundDisabledLeftUpSelected => SystemColors.ControlLight;

        public Color ForegroundDisabledLeftUpUnSelected => SystemColors.ControlLightLight;

        public Color ForegroundDisabledRightDown => SystemColors.GrayText;

        public Color ForegroundReadonly => SystemColors.GrayText;

        public Color ForegroundSelected => SystemColors.HighlightText;

        public Color HighSelected => SystemColors.HotTrack;

        public Color HotTracking => SystemColors.HotTrack;

        public Color LowSelected => SystemColors.ControlDark;
    }
}
