/*
 * Adds a string extension that tests whether one string occurs inside another, ignoring case by
 * default.
 */
using System;
using System.Windows;

namespace Intel.Alrovel.UiControls.Client.Display
{
    public static class Extensions
    {
        public static bool CaseInsensitiveContains(this string text, string value,
            StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // IndexOf gives -1 when absent and 0 for an empty value, which therefore counts as
            // contained.
            return text.IndexOf(value, stringComparison) >= 0;
        }
    }
}
