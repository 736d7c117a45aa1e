/*
 * Builds assembly-qualified type names, and indented text dumps of object graphs that walk public
 * properties and collection items recursively until a depth limit.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Fensanix.Foundation.Reflection
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// "Full.Type.Name, AssemblyName", which Type.GetType loads from the program's folder.
        /// </summary>
        public static string GetTypeAndAssemblyName(Type type)
        {
            // Version, culture and key are left out, so the name binds to an assembly by its
            // simple name.
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        /// <summary>
        /// Writes the object's public properties, and the items of a collection, as indented
        /// "name = value" lines down to the given depth.
        /// </summary>
        public static void DumpObject(Type type, string name, object value, string indent, int depth, StringBuilder sb)
        {
            indent = indent ?? string.Empty;
            // Strings are caught here before the collection branch, so they print whole rather
            // than as characters; at depth 0 even complex values print through ToString.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum || value is DateTime || value is decimal || depth <= 0)
            {
                sb.AppendFormat("{0}{1} = {2}", indent, name, value ?? "<null>").AppendLine();
                return;
            }

            sb.AppendFormat("{0}{1} ({2})", indent, name, type.Name).AppendLine();
            var items = value as IEnumerable;
            if (items != null)
            {
                int index = 0;
                foreach (object item in items)
                {
                    // Items use their runtime type, null items typeof(object); depth 2 on a list
                    // shows each item's properties as plain values.
                    DumpObject(item == null ? typeof(object) : item.GetType(), "[" + index++ + "]", item, indent + "  ", depth - 1, sb);
                }
                return;
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers need arguments that GetValue is not given, so they are skipped.
                if (property.GetIndexParameters().Length > 0) continue;
                DumpObject(property.PropertyType, property.Name, property.GetValue(value, null), indent + "  ", depth - 1, sb);
            }
        }
    }
}
