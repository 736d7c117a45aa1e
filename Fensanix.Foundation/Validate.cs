/*
 * Argument guards, each throwing the matching ArgumentException type with the parameter name.
 */
using System;

namespace Fensanix.Foundation
{
    /// <summary>
    /// Argument checks that throw the matching argument exception.
    /// </summary>
    public static class Validate
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void IsNotEmpty(Guid value, string name)
        {
            if (value == Guid.Empty) throw new ArgumentException("The value may not be empty.", name);
        }

        public static void IsNotNullOrEmpty(string value, string name)
        {
            // The null check runs first, so null raises ArgumentNullException and Length is never
            // read on null; a string of only spaces passes.
            IsNotNull(value, name);
            if (value.Length == 0) throw new ArgumentException("The value may not be empty.", name);
        }
    }
}
