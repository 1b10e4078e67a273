/*
 * Attribute marking which properties a property is computed from, plus a reflection helper. The
 * helper inverts those marks into a map from each named source property to the properties that
 * must be re-notified when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velmezo.SD7.App.Maui.Utils
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NotifyPropertyDependsOnAttribute : Attribute
    {
        public readonly IReadOnlyList<string> Dependencies;
        
        public NotifyPropertyDependsOnAttribute(params string[] d) { Dependencies = d;  }
        
        /// <summary>
        /// Example: Total marked with ("A", "B") and Avg marked with ("A") yield A → Total and Avg,
        /// and B → Total. Names are not checked against real properties.
        /// </summary>
        public static IReadOnlyDictionary<string, IReadOnlyList<string>> DiscoverPropertiesDependents(Type t, BindingFlags propertyFlags = BindingFlags.Instance | BindingFlags.Public)
        {
            var result = new Dictionary<string, List<string>>();

            foreach (var p in t.GetProperties(propertyFlags))
            {
                if (Attribute.GetCustomAttribute(p, typeof(NotifyPropertyDependsOnAttribute)) is NotifyPropertyDependsOnAttribute attr)
                {
                    foreach (var dep in attr.Dependencies)
                    {
                        if (!result.TryGetValue(dep, out var list))
                        {
                            list = new List<string>();
                            result.Add(dep, list);
                        }
                        list.Add(p.Name);
                    }
                }
            }

            return result.ToDictionary<KeyValuePair<string, List<string>>, string, IReadOnlyList<string>>(k => k.Key, v => v.Value);

        }
    }
}
