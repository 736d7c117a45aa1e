/*
 * Fills an object's public fields that carry an ArgumentAttribute from command line arguments.
 * Arguments finds these fields by reflection and is walked three times: to map names and apply
 * defaults, to check required fields, and to build the usage text. ParseArguments stops at the
 * first problem and returns its message, so fields set before that point keep their values. The
 * public method prints that message and the usage text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Fensanix.Foundation.CommandLine
{
    /// <summary>
    /// Fills the [Argument] fields of an object from arguments of the form /name:value or
    /// -name:value; a bool may be given as a bare /name.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Parses the arguments; on an error prints it with the usage and returns false.
        /// </summary>
        public static bool ParseArgumentsWithUsageWithErrorMessage(string[] args, object destination)
        {
            string error = ParseArguments(args, destination);
            if (error == null) return true;

            Console.WriteLine(error);
            Console.WriteLine(Usage(destination.GetType()));
            return false;
        }

        private static string ParseArguments(string[] args, object destination)
        {
            // Long and short names share one case-insensitive map, so /Out, /out and a short alias
            // all reach the same field.
            var fields = new Dictionary<string, KeyValuePair<FieldInfo, ArgumentAttribute>>(StringComparer.OrdinalIgnoreCase);
            // Tracks fields rather than names, so /name together with its short alias counts as a
            // duplicate.
            var seen = new HashSet<FieldInfo>();
            foreach (var field in Arguments(destination.GetType()))
            {
                fields[field.Value.LongName ?? field.Key.Name] = field;
                if (field.Value.ShortName != null) fields[field.Value.ShortName] = field;
                // Defaults are written before any argument is read, so a given argument overwrites
                // them. A field that only has its default is still not counted as seen by the
                // required check.
                if (field.Value.DefaultValue != null) field.Key.SetValue(destination, field.Value.DefaultValue);
            }

            foreach (string arg in args ?? new string[0])
            {
                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                    return string.Format("Unrecognized command line argument '{0}'.", arg);

                // Only the first colon splits, so /path:C:\temp gives the name path and the value
                // C:\temp.
                int colon = arg.IndexOf(':');
                string name = colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1);
                string value = colon < 0 ? null : arg.Substring(colon + 1);
                KeyValuePair<FieldInfo, ArgumentAttribute> target;
                if (!fields.TryGetValue(name, out target))
                    return string.Format("Unrecognized command line argument '{0}'.", arg);

                FieldInfo field = target.Key;
                // A second occurrence is refused unless the Multiple flag is set; with that flag
                // the later value wins.
                if (!seen.Add(field) && (target.Value.Type & ArgumentTypes.Multiple) == 0)
                    return string.Format("Duplicate '{0}' argument.", name);
                if (value == null)
                {
                    if (field.FieldType != typeof(bool))
                        return string.Format("Missing value for the '{0}' argument.", name);
                    // A bare flag sets a bool to true; to clear it, the value must be written, as
                    // /name:false.
                    value = "true";
                }

                try
                {
                    // Enum names match regardless of case. Other types go through
                    // Convert.ChangeType with the invariant culture, so 1.5 reads as one and a
                    // half on any machine.
                    field.SetValue(destination, field.FieldType.IsEnum
                        ? Enum.Parse(field.FieldType, value, true)
                        : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    return string.Format("'{0}' is not a valid value for the '{1}' argument: {2}", value, name, ex.Message);
                }
            }

            foreach (var field in Arguments(destination.GetType()))
            {
                if ((field.Value.Type & ArgumentTypes.Required) != 0 && !seen.Contains(field.Key))
                    return string.Format("Missing required argument '{0}'.", field.Value.LongName ?? field.Key.Name);
            }
            return null;
        }

        private static string Usage(Type type)
        {
            var usage = new StringBuilder("Command line arguments:");
            foreach (var field in Arguments(type))
            {
                usage.AppendLine();
                // Each line shows the long name, the short alias in brackets and a type
                // placeholder, for example /out (/o):<String>. A bool gets no placeholder because
                // it may be given bare.
                usage.AppendFormat("  /{0}{1}{2}  {3}", field.Value.LongName ?? field.Key.Name,
                    field.Value.ShortName == null ? "" : " (/" + field.Value.ShortName + ")",
                    field.Key.FieldType == typeof(bool) ? "" : ":<" + field.Key.FieldType.Name + ">",
                    field.Value.HelpText);
            }
            return usage.ToString();
        }

        private static IEnumerable<KeyValuePair<FieldInfo, ArgumentAttribute>> Arguments(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = (ArgumentAttribute)Attribute.GetCustomAttribute(field, typeof(ArgumentAttribute));
                if (attribute != null) yield return new KeyValuePair<FieldInfo, ArgumentAttribute>(field, attribute);
            }
        }
    }
}
