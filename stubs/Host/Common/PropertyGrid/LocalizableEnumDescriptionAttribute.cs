// Stand-in for the host framework: enum member descriptions read from a resource table.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace torneTec.Common.PropertyGrid
{
    /// <summary>
    /// The description is the text stored under <c>key</c> in the resources with the base name
    /// <c>resourceBaseName</c> (looked up in the loaded assemblies); the key itself when there is none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LocalizableEnumDescriptionAttribute : DescriptionAttribute
    {
        private readonly string key;
        private readonly string resourceBaseName;
        private string text;

        public LocalizableEnumDescriptionAttribute(string key, string resourceBaseName, string category)
        {
            this.key = key;
            this.resourceBaseName = resourceBaseName;
            this.Category = category;
        }

        public string Category { get; }

        public override string Description
        {
            get
            {
                if (this.text == null)
                {
                    this.text = Lookup(this.key, this.resourceBaseName) ?? this.key;
                }
                return this.text;
            }
        }

        private static string Lookup(string key, string baseName)
        {
            string resourceName = baseName + ".resources";
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !assembly.GetManifestResourceNames().Contains(resourceName))
                {
                    continue;
                }
                try
                {
                    return new ResourceManager(baseName, assembly).GetString(key);
                }
                catch (MissingManifestResourceException)
                {
                    return null;
                }
            }
            return null;
        }
    }
}
