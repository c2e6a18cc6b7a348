// Stand-in of the host framework: the captions of an instrument and its variable connection.
using System;
using System.Collections.Generic;
using torneTec.Visualization.Automation;

namespace torneTec.Visualization.Instruments
{
    [Serializable]
    public class Caption
    {
        private string m_Text = string.Empty;

        public string Text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    [Serializable]
    public class CaptionCollection : IViCaptions
    {
        private readonly List<Caption> m_Captions = new List<Caption>();

        public int Count
        {
            get { return m_Captions.Count; }
        }

        public Caption Add()
        {
            Caption caption = new Caption();
            m_Captions.Add(caption);
            return caption;
        }

        public Caption Item(int index)
        {
            return m_Captions[index];
        }
    }

    [Serializable]
    public class InstrumentConnection
    {
        private readonly VariableManager m_VariableManager = new VariableManager();

        public VariableManager[] GetAllVariableManagersInternal()
        {
            return new VariableManager[] { m_VariableManager };
        }
    }
}
