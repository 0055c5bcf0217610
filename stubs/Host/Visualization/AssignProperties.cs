// Stand-in for the host framework: "assign properties" copies the settings of one instrument to
// another; an instrument class names its descriptor with AssignPropertiesDescriptorAttribute.
using System;
using System.ComponentModel;
using System.Drawing;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class AssignPropertiesDescriptorAttribute : Attribute
    {
        public AssignPropertiesDescriptorAttribute(Type descriptorType)
        {
            this.DescriptorType = descriptorType;
        }

        public Type DescriptorType { get; }
    }

    public class AssignPropertyInfo
    {
        public AssignPropertyInfo(object sourceObject, object targetObject)
        {
            this.SourceObject = sourceObject;
            this.TargetObject = targetObject;
        }

        public object SourceObject { get; }

        public object TargetObject { get; }
    }

    public class ConnectableInstrumentAssignPropertiesDescriptor
    {
        /// <summary>
        /// Copies the browsable, writable simple settings (numbers, enums, text, colours, fonts) from
        /// the source to the target when both are of the same type. The name stays the target's.
        /// </summary>
        public virtual void AssignProperty(AssignPropertyInfo assignPropertyInfo)
        {
            if (assignPropertyInfo == null)
            {
                throw new ArgumentNullException(nameof(assignPropertyInfo));
            }

            object source = assignPropertyInfo.SourceObject;
            object target = assignPropertyInfo.TargetObject;
            if (source == null || target == null || source.GetType() != target.GetType())
            {
                return;
            }

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source, new Attribute[] { BrowsableAttribute.Yes }))
            {
                if (property.IsReadOnly || property.Name == "Name" || !IsSimple(property.PropertyType))
                {
                    continue;
                }
                property.SetValue(target, property.GetValue(source));
            }
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(Color) || type == typeof(Font);
        }
    }
}
