// Stand-in of the host framework: the object shown in the host's quick access panel for an instrument.
using System.ComponentModel;

namespace torneTec.Visualization.Instruments
{
    public abstract class QuickAccessBase
    {
        public virtual void Dispose()
        {
        }
    }

    public class QuickAccessCommonProperties : QuickAccessBase, INotifyPropertyChanged
    {
        private readonly InstrumentRoot m_Instrument;

        public event PropertyChangedEventHandler PropertyChanged;

        public QuickAccessCommonProperties(InstrumentRoot owner)
        {
            m_Instrument = owner;
        }

        protected InstrumentRoot Instrument
        {
            get { return m_Instrument; }
        }

        protected void OnNotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override void Dispose()
        {
            base.Dispose();
            PropertyChanged = null;
        }
    }
}
