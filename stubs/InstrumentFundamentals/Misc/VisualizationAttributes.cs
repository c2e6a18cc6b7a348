// Stand-in of the host framework: help-id and property-descriptor attributes.
using System;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int id)
        {
            ID = id;
        }

        public int ID { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AssignPropertiesDescriptorAttribute : Attribute
    {
        public AssignPropertiesDescriptorAttribute(Type descriptorType)
        {
            DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }

    public class AssignPropertiesDescriptor
    {
    }
}
