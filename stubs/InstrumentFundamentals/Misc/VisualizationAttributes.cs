// Stand-in of the host framework: help-id and property-descriptor attributes.
using System;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int id)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AssignPropertiesDescriptorAttribute : Attribute
    {
        public AssignPropertiesDescriptorAttribute(Type descriptorType)
        {
        }
    }

    public class AssignPropertiesDescriptor
    {
    }
}
