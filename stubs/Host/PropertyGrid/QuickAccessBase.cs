// Stand-in for the host framework: the base of an instrument's quick-access object, which the
// host's property grid shows beside the instrument's own properties.
using System;
using System.ComponentModel;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.PropertyGrid
{
    public abstract class QuickAccessBase : INotifyPropertyChanged, IDisposable
    {
        protected QuickAccessBase(InstrumentRoot owner)
        {
            Instrument = owner;
        }

        /// <summary>The instrument whose quick-access properties this object shows.</summary>
        [Browsable(false)]
        public InstrumentRoot Instrument { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnNotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
