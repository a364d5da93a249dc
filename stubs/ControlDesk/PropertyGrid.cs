// Stand-in for the host program (ControlDesk): property-grid attributes (torneTec.Visualization)
// that resolve their texts from a named resource type, and the table of translated
// meta-information names (torneTec.Common.ManagedResources).
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpId)
        {
            HelpId = helpId;
        }

        public int HelpId { get; private set; }
    }
}

namespace torneTec.Visualization.PropertyGrid
{
    internal static class ResourceText
    {
        /// <summary>Reads a string from the resources of the named type in the named assembly.</summary>
        public static string Get(string key, string resourceType, string assemblyName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            ResourceManager manager = new ResourceManager(resourceType, assembly);
            return manager.GetString(key) ?? key;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizableCategoryAttribute : CategoryAttribute
    {
        private readonly string resourceType;
        private readonly string assemblyName;

        public LocalizableCategoryAttribute(string key, string resourceType, string assemblyName, int order)
            : base(key)
        {
            this.resourceType = resourceType;
            this.assemblyName = assemblyName;
            Order = order;
        }

        public int Order { get; private set; }

        protected override string GetLocalizedString(string value)
        {
            return ResourceText.Get(value, resourceType, assemblyName);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizableDisplayNameAttribute(string key, string resourceType, string assemblyName)
            : base(ResourceText.Get(key, resourceType, assemblyName))
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string key, string resourceType, string assemblyName)
            : base(ResourceText.Get(key, resourceType, assemblyName))
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string propertyName, bool value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }
        public bool Value { get; private set; }
    }
}

namespace torneTec.Common.ManagedResources
{
    /// <summary>
    /// The host's translated meta-information names: X is the text, X__UnmanagedID its ID.
    /// </summary>
    public static class Resource
    {
        public static string MetaInformationAuthor
        {
            get { return "Author"; }
        }

        public static int MetaInformationAuthor__UnmanagedID
        {
            get { return 1001; }
        }

        public static string MetaInformationVersion
        {
            get { return "Version"; }
        }

        public static int MetaInformationVersion__UnmanagedID
        {
            get { return 1002; }
        }
    }
}
