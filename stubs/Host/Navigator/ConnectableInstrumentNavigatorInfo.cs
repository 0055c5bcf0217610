// Stand-in for the host framework: the navigator entry of a connectable instrument.
using torneTec.Visualization.Layouter;
using torneTec.Visualization.Navigator;

namespace torneTec.Visualization.Instruments.Navigator
{
    /// <summary>Shows the instrument's name; selecting the entry selects the instrument.</summary>
    public class ConnectableInstrumentNavigatorInfo : NavigatorInfoBase
    {
        public ConnectableInstrumentNavigatorInfo(ConnectableInstrument instrument)
        {
            Instrument = instrument;
            ElementsInternal.Add(new InstrumentNameElement(instrument));
        }

        public ConnectableInstrument Instrument { get; }

        public override bool IsSelected => Instrument != null && Instrument.IsSelected();

        public override void Select()
        {
            Instrument?.Select(multiSelection: false);
        }

        public override void AddToSelection()
        {
            Instrument?.Select(multiSelection: true);
        }

        /// <summary>The instrument's name, re-read on UpdateContent.</summary>
        private sealed class InstrumentNameElement : NavigatorItemTextElement
        {
            private readonly ConnectableInstrument instrument;

            public InstrumentNameElement(ConnectableInstrument instrument)
                : base(instrument?.Name, instrument?.Name)
            {
                this.instrument = instrument;
            }

            public override void UpdateContent()
            {
                Text = instrument?.Name ?? string.Empty;
                ToolTipText = Text;
            }
        }
    }
}
