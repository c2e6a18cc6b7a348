// Stand-in of the host framework: the variable manager through which an instrument reads its signal.
using System;
using System.Collections.Generic;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization
{
    public enum ValueConversionMode
    {
        valueConversionModeNone,
        SourceValue,
        Automatic
    }

    [Serializable]
    public abstract class VariableManagerBase
    {
        public delegate void ValueConversionModeChangedEventHandler(ValueConversionMode mode);

        [field: NonSerialized]
        public event ValueConversionModeChangedEventHandler ValueConversionModeChanged;

        private ValueConversionMode m_ValueConversionMode = ValueConversionMode.valueConversionModeNone;

        public ValueConversionMode ValueConversionMode
        {
            get { return m_ValueConversionMode; }
            set
            {
                if (m_ValueConversionMode != value)
                {
                    m_ValueConversionMode = value;
                    ValueConversionModeChanged?.Invoke(value);
                }
            }
        }
    }

    // The host connects a variable (with its conversion) and sets the measured raw value, each set a sample; NaN means no value.
    [Serializable]
    public class VariableManager : VariableManagerBase, IValueAccessAsDouble
    {
        [Serializable]
        private class VariableInfo : IVaVariableInfo
        {
            private readonly string m_UniqueName;

            public VariableInfo(string uniqueName)
            {
                m_UniqueName = uniqueName;
            }

            public string UniqueName
            {
                get { return m_UniqueName; }
            }
        }

        [field: NonSerialized]
        public event EventHandler ValueChanged;

        [field: NonSerialized]
        public event EventHandler VariableChanged;

        private VariableInfo m_Variable;
        private VaVariableConversionTypeConstants m_ConversionType = VaVariableConversionTypeConstants.conversionTypeNone;
        private ValuePairListItem[] m_ValuePairList = new ValuePairListItem[0];
        private double m_RawValue = double.NaN;
        private string m_NoValueString = "---";

        public bool IsConnected
        {
            get { return m_Variable != null; }
        }

        public bool Enabled
        {
            get { return IsConnected; }
        }

        public VaVariableConversionTypeConstants ConversionType
        {
            get { return m_ConversionType; }
        }

        public ValuePairListItem[] ValuePairList
        {
            get { return m_ValuePairList; }
        }

        public string NoValueString
        {
            get { return m_NoValueString; }
            set { m_NoValueString = value; }
        }

        public double RawValue
        {
            get { return m_RawValue; }
            set
            {
                m_RawValue = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // The measured raw value (no conversion has a formula here); null = no value.
        public object Value
        {
            get
            {
                if (!IsConnected || double.IsNaN(m_RawValue))
                {
                    return null;
                }
                return m_RawValue;
            }
        }

        // The same value as a double; NaN = no value.
        double IValueAccessAsDouble.Value
        {
            get
            {
                if (!IsConnected || double.IsNaN(m_RawValue))
                {
                    return double.NaN;
                }
                return m_RawValue;
            }
        }

        public IVaVariableInfo GetVariableInfo()
        {
            return m_Variable;
        }

        public void Connect(string uniqueName)
        {
            SetVariable(uniqueName, VaVariableConversionTypeConstants.conversionTypeNone, new ValuePairListItem[0]);
        }

        // Verbal value table: each source value maps to a text.
        public void ConnectValueTable(string uniqueName, IEnumerable<KeyValuePair<double, string>> table)
        {
            List<ValuePairListItem> pairs = new List<ValuePairListItem>();
            foreach (KeyValuePair<double, string> entry in table)
            {
                pairs.Add(new ValuePairListItem(new ValueListItem(entry.Key, entry.Key.ToString()), new ValueListItem(entry.Value, entry.Value)));
            }
            SetVariable(uniqueName, VaVariableConversionTypeConstants.conversionTypeTabVerb, pairs.ToArray());
        }

        // Verbal ranges: each source range min..max maps to a text.
        public void ConnectValueRanges(string uniqueName, IEnumerable<Tuple<double, double, string>> ranges)
        {
            List<ValuePairListItem> pairs = new List<ValuePairListItem>();
            foreach (Tuple<double, double, string> range in ranges)
            {
                string source = range.Item1 + ".." + range.Item2;
                pairs.Add(new ValuePairListItem(new ValueListItemSourceRange(range.Item1, range.Item2, source), new ValueListItem(range.Item3, range.Item3)));
            }
            SetVariable(uniqueName, VaVariableConversionTypeConstants.conversionTypeTabVerbRanges, pairs.ToArray());
        }

        public void Disconnect()
        {
            SetVariable(null, VaVariableConversionTypeConstants.conversionTypeNone, new ValuePairListItem[0]);
        }

        private void SetVariable(string uniqueName, VaVariableConversionTypeConstants type, ValuePairListItem[] pairs)
        {
            m_Variable = uniqueName == null ? null : new VariableInfo(uniqueName);
            m_ConversionType = type;
            m_ValuePairList = pairs;
            VariableChanged?.Invoke(this, EventArgs.Empty);
        }

        // Only unconverted variables have a formula; it is the identity, so the values stay as they are.
        public bool IsCalculateConvertedValuesPossible
        {
            get { return m_ConversionType == VaVariableConversionTypeConstants.conversionTypeNone; }
        }

        public bool IsCalculateSourceValuesPossible
        {
            get { return IsCalculateConvertedValuesPossible; }
        }

        public void CalculateConvertedValues(double[] values)
        {
        }

        public void CalculateSourceValues(double[] values)
        {
        }
    }
}
