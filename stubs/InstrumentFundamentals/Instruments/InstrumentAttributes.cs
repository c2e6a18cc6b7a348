// Stand-in of the host framework: class attributes that describe an instrument type to the host.
using System;
using torneTec.Common.Automation.Enums;
using torneTec.Common.VariableAccessLib;

namespace torneTec.Visualization.Instruments
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VariableCharacteristicAttribute : Attribute
    {
        public VariableCharacteristicAttribute(params VaVariableCharacteristicsConstants[] characteristics)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedDataTypeAttribute : Attribute
    {
        public SupportedDataTypeAttribute(params DSTEnumSupportedDataType[] dataTypes)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CLRAutomationEventInterfaceAttribute : Attribute
    {
        public CLRAutomationEventInterfaceAttribute(Type eventInterface)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedSearchCriteriaAttribute : Attribute
    {
        public SupportedSearchCriteriaAttribute(params Type[] criteria)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstrumentSupportsConvertedAttribute : Attribute
    {
        public bool SupportsConverted { get; set; }
        public bool SupportsConvertedForVerbalConversion { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SupportedDisplayFormatsAttribute : Attribute
    {
        public bool SupportsDisplayFormats { get; set; }
        public bool SupportsBin { get; set; }
        public bool SupportsDec { get; set; }
        public bool SupportsHex { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConversionTableSupportAttribute : Attribute
    {
        public bool SupportsSortedRepresentation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InstrumentAttributesAttribute : Attribute
    {
        public InstrumentAttributesAttribute(Type instrumentType)
        {
        }

        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool Hidden { get; set; }
        public bool NeedsOwnLayout { get; set; }
        public bool SupportsBitVariables { get; set; }
        public bool SupportsIncrements { get; set; }
        public int DefaultWidth { get; set; }
        public int DefaultHeight { get; set; }
        public int DefaultPositionX { get; set; }
        public int DefaultPositionY { get; set; }
        public int MaxConnections { get; set; }
        public string DisplayNameResourceKey { get; set; }
        public string DescriptionResourceKey { get; set; }
        public string Name { get; set; }
        public string UniqName { get; set; }
        public Type Icon { get; set; }
        public Type RequiredArrayInstrument { get; set; }
    }
}
