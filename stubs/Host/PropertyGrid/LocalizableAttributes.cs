// Stand-in for the host framework: property grid category, description and display name whose
// text is read by key from a resource table.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Reads a text by key from the resource table with the given base name. The table is looked
    /// for in the attribute's own assembly first, then in every loaded assembly whose manifest
    /// holds "&lt;baseName&gt;.resources". A key that is not found gives the key itself.
    /// </summary>
    public static class LocalizableResourceReader
    {
        public static string GetString(Type attributeType, string resourceBaseName, string resourceKey)
        {
            if (string.IsNullOrEmpty(resourceBaseName) || string.IsNullOrEmpty(resourceKey))
            {
                return resourceKey;
            }

            var assembly = FindAssembly(attributeType?.Assembly, resourceBaseName + ".resources");
            if (assembly == null)
            {
                return resourceKey;
            }

            try
            {
                return new ResourceManager(resourceBaseName, assembly).GetString(resourceKey) ?? resourceKey;
            }
            catch (MissingManifestResourceException)
            {
                return resourceKey;
            }
        }

        private static Assembly FindAssembly(Assembly first, string manifestName)
        {
            if (first != null && HasResource(first, manifestName))
            {
                return first;
            }
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => HasResource(a, manifestName));
        }

        private static bool HasResource(Assembly assembly, string manifestName)
        {
            try
            {
                return !assembly.IsDynamic && assembly.GetManifestResourceNames().Contains(manifestName);
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }
    }

    /// <summary>Category read from a resource table; SortOrder places the category.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableCategoryAttribute : CategoryAttribute
    {
        public LocalizableCategoryAttribute(string resourceKey, string resourceBaseName, string moduleName, int sortOrder)
            : base(resourceKey)
        {
            ResourceKey = resourceKey;
            ResourceBaseName = resourceBaseName;
            ModuleName = moduleName;
            SortOrder = sortOrder;
        }

        public string ResourceKey { get; }

        public string ResourceBaseName { get; }

        public string ModuleName { get; }

        public int SortOrder { get; }

        protected override string GetLocalizedString(string value)
        {
            return LocalizableResourceReader.GetString(GetType(), ResourceBaseName, value);
        }
    }

    /// <summary>Description read from a resource table.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private string text;

        public LocalizableDescriptionAttribute(string resourceKey, string resourceBaseName, string moduleName)
            : base(resourceKey)
        {
            ResourceKey = resourceKey;
            ResourceBaseName = resourceBaseName;
            ModuleName = moduleName;
        }

        public string ResourceKey { get; }

        public string ResourceBaseName { get; }

        public string ModuleName { get; }

        public override string Description => text ??= LocalizableResourceReader.GetString(GetType(), ResourceBaseName, ResourceKey);
    }

    /// <summary>Display name read from a resource table.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        private string text;

        public LocalizableDisplayNameAttribute(string resourceKey, string resourceBaseName, string moduleName)
            : base(resourceKey)
        {
            ResourceKey = resourceKey;
            ResourceBaseName = resourceBaseName;
            ModuleName = moduleName;
        }

        public string ResourceKey { get; }

        public string ResourceBaseName { get; }

        public string ModuleName { get; }

        public override string DisplayName => text ??= LocalizableResourceReader.GetString(GetType(), ResourceBaseName, ResourceKey);
    }
}
