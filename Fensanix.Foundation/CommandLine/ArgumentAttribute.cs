using System;

namespace Fensanix.Foundation.CommandLine
{
    /// <summary>
    /// How often an argument may or must be given.
    /// </summary>
    [Flags]
    public enum ArgumentTypes
    {
        Required = 1,
        Unique = 2,
        Multiple = 4,
        AtMostOnce = 0,
        LastOccurenceWins = Multiple,
        Optional = AtMostOnce
    }

    /// <summary>
    /// Marks a public field that the command line parser fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(ArgumentTypes type)
        {
            Type = type;
        }

        public ArgumentTypes Type { get; private set; }

        public string ShortName { get; set; }

        /// <summary>
        /// Defaults to the field's name.
        /// </summary>
        public string LongName { get; set; }

        public string HelpText { get; set; }

        public object DefaultValue { get; set; }
    }
}
