/*
 * Holds one message parameter's name, declared type and value; the constructor stores all three as
 * given, with no check that Value is of Type.
 */
using System;

namespace Fensanix.Foundation.Messages
{
    /// <summary>
    /// A named, typed value of a message.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }
    }
}
