/*
 * Tells a deserialized JSON object (a dictionary) from an array or a bare value.
 */
namespace bravaTro
{
    using System.Collections.Generic;

    internal static class Extensions
    {
        internal static bool isDictionary(this object value)
        {
            return value is Dictionary<string, object>;
        }
    }
}
