// Stand-in of the host framework: the attributes the extended property grid reads from instrument properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace torneTec.Visualization.PropertyGrid
{
    internal static class LocalizedText
    {
        private static readonly Dictionary<string, ResourceManager> s_Managers = new Dictionary<string, ResourceManager>();

        // Looks the key up in the resources named baseName of the assembly whose simple name is assemblyName.
        internal static string Get(string key, string baseName, string assemblyName)
        {
            try
            {
                ResourceManager manager = GetManager(baseName, assemblyName);
                string text = manager == null ? null : manager.GetString(key, CultureInfo.CurrentUICulture);
                return text ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }

        private static ResourceManager GetManager(string baseName, string assemblyName)
        {
            string id = assemblyName + "|" + baseName;
            lock (s_Managers)
            {
                ResourceManager manager;
                if (!s_Managers.TryGetValue(id, out manager))
                {
                    Assembly assembly = FindAssembly(assemblyName);
                    if (assembly == null)
                    {
                        return null;
                    }
                    manager = new ResourceManager(baseName, assembly);
                    s_Managers[id] = manager;
                }
                return manager;
            }
        }

        private static Assembly FindAssembly(string assemblyName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (String.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                {
                    return assembly;
                }
            }
            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string m_BaseName;
        private readonly string m_AssemblyName;
        private string m_Text;

        public LocalizableDisplayNameAttribute(string key, string baseName, string assemblyName)
            : base(key)
        {
            m_BaseName = baseName;
            m_AssemblyName = assemblyName;
        }

        public override string DisplayName
        {
            get { return m_Text ?? (m_Text = LocalizedText.Get(DisplayNameValue, m_BaseName, m_AssemblyName)); }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string m_BaseName;
        private readonly string m_AssemblyName;
        private string m_Text;

        public LocalizableDescriptionAttribute(string key, string baseName, string assemblyName)
            : base(key)
        {
            m_BaseName = baseName;
            m_AssemblyName = assemblyName;
        }

        public override string Description
        {
            get { return m_Text ?? (m_Text = LocalizedText.Get(DescriptionValue, m_BaseName, m_AssemblyName)); }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableCategoryAttribute : CategoryAttribute
    {
        private readonly string m_BaseName;
        private readonly string m_AssemblyName;

        public LocalizableCategoryAttribute(string key, string baseName, string assemblyName)
            : base(key)
        {
            m_BaseName = baseName;
            m_AssemblyName = assemblyName;
        }

        protected override string GetLocalizedString(string value)
        {
            return LocalizedText.Get(value, m_BaseName, m_AssemblyName);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int sortOrder)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyMasterAttribute : Attribute
    {
        public DependencyMasterAttribute(string guid)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DependencyBindingAttribute : Attribute
    {
        public DependencyBindingAttribute(string guid, object value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string memberName, bool value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExtendedPropertyGridAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlphaChannelSupportedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OwnerDrawCellAttribute : Attribute
    {
        public OwnerDrawCellAttribute(Type cellType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EditControlCellAttribute : Attribute
    {
        public EditControlCellAttribute(Type controlType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TableCellDefaultWidthAttribute : Attribute
    {
        public TableCellDefaultWidthAttribute(int width)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UseGlobalSettingsAttribute : Attribute
    {
        public UseGlobalSettingsAttribute(string propertyName)
        {
        }
    }
}
