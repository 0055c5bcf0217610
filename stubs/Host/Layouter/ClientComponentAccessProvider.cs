// Stand-in for the host framework: the lookup of the host's client components (services) by type.
using System;
using System.Collections.Generic;

namespace torneTec.Visualization.Layouter
{
    public class ClientComponentAccessProvider
    {
        private readonly Dictionary<Type, object> components = new Dictionary<Type, object>();

        /// <summary>Makes a component available under the type T.</summary>
        public void Register<T>(T component)
            where T : class
        {
            if (component is null)
            {
                this.components.Remove(typeof(T));
            }
            else
            {
                this.components[typeof(T)] = component;
            }
        }

        /// <summary>The component registered as T, or one registered under another type that is a T; else null.</summary>
        public T GetClientComponent<T>()
            where T : class
        {
            if (this.components.TryGetValue(typeof(T), out object component))
            {
                return component as T;
            }

            foreach (object candidate in this.components.Values)
            {
                if (candidate is T match)
                {
                    return match;
                }
            }

            return null;
        }
    }
}
