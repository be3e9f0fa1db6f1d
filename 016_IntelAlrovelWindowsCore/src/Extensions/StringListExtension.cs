using System;
using System.Collections.Generic;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class StringListExtension
    {
        public static bool ContainsIgnoreCase(this List<string> list, string searchedString)
        {
            // Compares ordinally ignoring case; a null entry in the list throws.
            return list.Exists(s => s.Equals(searchedString, StringComparison.OrdinalIgnoreCase));
        }
    }
}
