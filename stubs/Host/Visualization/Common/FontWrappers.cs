// Stand-in for the host framework: the instrument's own fonts (text font, numeric output font),
// wrapped so that a change is reported and automation clients can reach them.
using System;
using System.Drawing;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.Common
{
    /// <summary>The font kept by a wrapper, as it is to be saved with the layout.</summary>
    public interface ICustomFontAccessOnlyForSerialization
    {
        Font Font { get; }
    }

    public abstract class InstrumentFontWrapper : IFontWrapper, ICustomFontAccessOnlyForSerialization
    {
        private Font font;

        protected InstrumentFontWrapper(InstrumentRoot instrument, Font font)
        {
            this.Instrument = instrument;
            this.font = font;

            if (instrument is not null)
            {
                instrument.PropertyChanged += this.Instrument_PropertyChanged;
            }

            if (instrument is InstrumentCore core)
            {
                core.GlobalProperties.GlobalFontsChanged += this.GlobalProperties_GlobalFontsChanged;
            }
        }

        public event EventHandler FontChanged;

        public InstrumentRoot Instrument { get; }

        /// <summary>Setting another font raises FontChanged.</summary>
        public Font Font
        {
            get
            {
                return this.font;
            }
            set
            {
                if (!Equals(this.font, value))
                {
                    this.font = value;
                    this.FontChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>While the instrument uses the layout's fonts, a change of them changes the font in use.</summary>
        private void GlobalProperties_GlobalFontsChanged(object sender, EventArgs e)
        {
            if (this.Instrument is InstrumentCore core && !core.UseCustomFonts)
            {
                this.FontChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Switching between the global and the instrument's own fonts changes the font in use.</summary>
        private void Instrument_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UseCustomFonts")
            {
                this.FontChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class TextFontWrapper : InstrumentFontWrapper
    {
        public TextFontWrapper(InstrumentRoot instrument, Font font)
            : base(instrument, font)
        {
        }
    }

    public class NumericOutputFontWrapper : InstrumentFontWrapper
    {
        public NumericOutputFontWrapper(InstrumentRoot instrument, Font font)
            : base(instrument, font)
        {
        }
    }
}
