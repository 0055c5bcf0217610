// Stand-in for the host framework: the layout-wide instrument settings (fonts, header visibility) and
// each instrument's view of them.
using System;
using System.Drawing;

namespace torneTec.Visualization.Layouter
{
    /// <summary>The settings that a layout gives all its instruments.</summary>
    public class LayoutGlobalSettings
    {
        private Font textFont = SystemFonts.DefaultFont;
        private Font numericOutputFont = SystemFonts.DefaultFont;
        private Font headerCaptionFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
        private bool instrumentHeaderVisible = true;
        private bool displayVariableInfo = true;

        public event EventHandler FontsChanged;

        public event Action HeaderCaptionFontChanged;

        public event Action<bool> InstrumentHeaderVisibleChanged;

        public event Action<bool> DisplayVariableInfoChanged;

        public Font TextFont
        {
            get => this.textFont;
            set
            {
                this.textFont = value ?? SystemFonts.DefaultFont;
                this.FontsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Font NumericOutputFont
        {
            get => this.numericOutputFont;
            set
            {
                this.numericOutputFont = value ?? SystemFonts.DefaultFont;
                this.FontsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Font HeaderCaptionFont
        {
            get => this.headerCaptionFont;
            set
            {
                this.headerCaptionFont = value ?? SystemFonts.DefaultFont;
                this.HeaderCaptionFontChanged?.Invoke();
            }
        }

        public bool InstrumentHeaderVisible
        {
            get => this.instrumentHeaderVisible;
            set
            {
                if (this.instrumentHeaderVisible != value)
                {
                    this.instrumentHeaderVisible = value;
                    this.InstrumentHeaderVisibleChanged?.Invoke(value);
                }
            }
        }

        public bool DisplayVariableInfo
        {
            get => this.displayVariableInfo;
            set
            {
                if (this.displayVariableInfo != value)
                {
                    this.displayVariableInfo = value;
                    this.DisplayVariableInfoChanged?.Invoke(value);
                }
            }
        }
    }

    /// <summary>
    /// One instrument's view of the layout settings. It passes the layout's changes on while it is
    /// attached, and holds the instrument's own choice to use custom header visibility.
    /// </summary>
    public class InstrumentGlobalProperties
    {
        private LayoutGlobalSettings settings = new LayoutGlobalSettings();

        public event Action GlobalHeaderCaptionFontChanged;

        public event Action<bool> InstrumentHeaderVisibleChanged;

        public event Action<bool> DisplayVariableInfoChanged;

        /// <summary>The layout's text or numeric output font changed.</summary>
        public event EventHandler GlobalFontsChanged;

        public Font TextFont => this.settings.TextFont;

        public Font NumericOutputFont => this.settings.NumericOutputFont;

        public Font HeaderCaptionFont => this.settings.HeaderCaptionFont;

        public bool InstrumentHeaderVisible => this.settings.InstrumentHeaderVisible;

        public bool DisplayVariableInfo => this.settings.DisplayVariableInfo;

        public bool UseCustomHeaderVisibility { get; set; }

        /// <summary>Follows the given layout settings from now on.</summary>
        public void Attach(LayoutGlobalSettings layoutSettings)
        {
            this.Detach();
            this.settings = layoutSettings ?? new LayoutGlobalSettings();
            this.settings.HeaderCaptionFontChanged += this.Settings_HeaderCaptionFontChanged;
            this.settings.InstrumentHeaderVisibleChanged += this.Settings_InstrumentHeaderVisibleChanged;
            this.settings.DisplayVariableInfoChanged += this.Settings_DisplayVariableInfoChanged;
            this.settings.FontsChanged += this.Settings_FontsChanged;
        }

        /// <summary>Stops passing on the layout's changes (the instrument is deleted).</summary>
        public void Detach()
        {
            this.settings.HeaderCaptionFontChanged -= this.Settings_HeaderCaptionFontChanged;
            this.settings.InstrumentHeaderVisibleChanged -= this.Settings_InstrumentHeaderVisibleChanged;
            this.settings.DisplayVariableInfoChanged -= this.Settings_DisplayVariableInfoChanged;
            this.settings.FontsChanged -= this.Settings_FontsChanged;
        }

        private void Settings_HeaderCaptionFontChanged()
        {
            this.GlobalHeaderCaptionFontChanged?.Invoke();
        }

        private void Settings_InstrumentHeaderVisibleChanged(bool value)
        {
            this.InstrumentHeaderVisibleChanged?.Invoke(value);
        }

        private void Settings_DisplayVariableInfoChanged(bool value)
        {
            this.DisplayVariableInfoChanged?.Invoke(value);
        }

        private void Settings_FontsChanged(object sender, EventArgs e)
        {
            this.GlobalFontsChanged?.Invoke(this, e);
        }
    }
}
