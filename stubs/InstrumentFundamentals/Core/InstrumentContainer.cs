// Stand-in of the host framework: the panel holding instruments (z-order, selection) and the host's client components.
using System;
using System.Collections.Generic;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization
{
    public class InstrumentContainer
    {
        private readonly List<InstrumentRoot> m_Instruments = new List<InstrumentRoot>();
        private readonly Dictionary<Type, object> m_ClientComponents = new Dictionary<Type, object>();

        // The host object that owns the panel (e.g. its window or document).
        public object Client { get; set; }

        public object GetClient()
        {
            return Client;
        }

        // In paint order: the last one is on top.
        public IList<InstrumentRoot> Instruments
        {
            get { return m_Instruments.AsReadOnly(); }
        }

        public void Add(InstrumentRoot instrument)
        {
            if (!m_Instruments.Contains(instrument))
            {
                m_Instruments.Add(instrument);
            }
            instrument.InstrumentContainer = this;
        }

        public void Remove(InstrumentRoot instrument)
        {
            m_Instruments.Remove(instrument);
            if (instrument.InstrumentContainer == this)
            {
                instrument.InstrumentContainer = null;
            }
        }

        public void RegisterClientComponent<T>(T component)
        {
            m_ClientComponents[typeof(T)] = component;
        }

        public T GetClientComponent<T>()
        {
            object component;
            return m_ClientComponents.TryGetValue(typeof(T), out component) ? (T)component : default(T);
        }

        internal void MoveTo(InstrumentRoot instrument, int index)
        {
            if (m_Instruments.Remove(instrument))
            {
                m_Instruments.Insert(Math.Max(0, Math.Min(index, m_Instruments.Count)), instrument);
            }
        }

        internal int IndexOf(InstrumentRoot instrument)
        {
            return m_Instruments.IndexOf(instrument);
        }
    }
}
