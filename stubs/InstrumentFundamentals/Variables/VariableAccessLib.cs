// Stand-in of the host framework: variable access types (characteristics, conversion kinds, value tables).
using System;

namespace torneTec.Common.VariableAccessLib
{
    public enum VaVariableCharacteristicsConstants
    {
        monitoringVariable,
        calibrationVariable,
        monitoringAndCalibrationVariable
    }

    public enum VaVariableConversionTypeConstants
    {
        conversionTypeNone,
        conversionTypeComputationFormulaLinear,
        conversionTypeComputationFormula,
        conversionTypeTabVerb,
        conversionTypeTabVerbRanges
    }

    public interface IVaVariableInfo
    {
        string UniqueName { get; }
    }

    public interface IValueAccessAsDouble
    {
        double Value { get; }
    }

    [Serializable]
    public class ValueListItem
    {
        private object m_Value;
        private string m_DisplayString;

        public ValueListItem(object value, string displayString)
        {
            m_Value = value;
            m_DisplayString = displayString;
        }

        public object Value
        {
            get { return m_Value; }
        }

        public string DisplayString
        {
            get { return m_DisplayString; }
        }

        public override string ToString()
        {
            return m_DisplayString ?? Convert.ToString(m_Value);
        }
    }

    [Serializable]
    public class ValueListItemSourceRange : ValueListItem
    {
        private object m_MinValue;
        private object m_MaxValue;

        public ValueListItemSourceRange(object minValue, object maxValue, string displayString)
            : base(minValue, displayString)
        {
            m_MinValue = minValue;
            m_MaxValue = maxValue;
        }

        public object MinValue
        {
            get { return m_MinValue; }
        }

        public object MaxValue
        {
            get { return m_MaxValue; }
        }
    }

    [Serializable]
    public class ValuePairListItem
    {
        private ValueListItem m_SourceItem;
        private ValueListItem m_ConvertedItem;

        public ValuePairListItem(ValueListItem sourceItem, ValueListItem convertedItem)
        {
            m_SourceItem = sourceItem;
            m_ConvertedItem = convertedItem;
        }

        public ValueListItem SourceItem
        {
            get { return m_SourceItem; }
        }

        public ValueListItem ConvertedItem
        {
            get { return m_ConvertedItem; }
        }
    }
}
