using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace framework_library
{
    /// <summary>
    /// CSS class helpers for web controls: the surface forms show and hide their buttons, labels and
    /// boxes by adding or removing a class such as "noShow" in the control's CssClass list.
    /// </summary>
    public static class controlExtensions
    {
        private static readonly char[] separators = { ' ', '\t', '\r', '\n' };

        /// <summary>Adds the class (one or more names separated by spaces) unless the control has it already.</summary>
        public static void AddCssClass(this WebControl control, string cssClass)
        {
            if (control == null || string.IsNullOrWhiteSpace(cssClass)) return;
            string[] current = (control.CssClass ?? string.Empty).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            string[] added = cssClass.Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Where(name => !current.Contains(name, StringComparer.Ordinal)).Distinct(StringComparer.Ordinal).ToArray();
            if (added.Length > 0)
                control.CssClass = string.Join(" ", current.Concat(added));
        }

        /// <summary>Removes every occurrence of the class (one or more names separated by spaces), keeping the others.</summary>
        public static void RemoveCssClass(this WebControl control, string cssClass)
        {
            if (control == null || string.IsNullOrWhiteSpace(cssClass) || string.IsNullOrEmpty(control.CssClass)) return;
            string[] removed = cssClass.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            control.CssClass = string.Join(" ", control.CssClass.Split(separators, StringSplitOptions.RemoveEmptyEntries)
                .Where(name => !removed.Contains(name, StringComparer.Ordinal)));
        }
    }
}
