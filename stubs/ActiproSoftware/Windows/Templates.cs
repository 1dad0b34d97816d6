// Stand-in helper for the Actipro ribbon and docking controls, which no registry serves: builds the
// plain control templates of the stand-in controls from XAML text.
using System.Windows.Controls;
using System.Windows.Markup;

namespace ActiproSoftware.Windows
{
    internal static class Templates
    {
        private const string Namespaces =
            " xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'" +
            " xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'" +
            " xmlns:r='clr-namespace:ActiproSoftware.Windows.Controls.Ribbon;assembly=ActiproSoftware'" +
            " xmlns:rc='clr-namespace:ActiproSoftware.Windows.Controls.Ribbon.Controls;assembly=ActiproSoftware'" +
            " xmlns:p='clr-namespace:ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;assembly=ActiproSoftware'" +
            " xmlns:d='clr-namespace:ActiproSoftware.Windows.Controls.Docking;assembly=ActiproSoftware'";

        /// <summary>
        /// Parses a ControlTemplate written as "&lt;ControlTemplate TargetType=... &gt;...".
        /// </summary>
        public static ControlTemplate Parse(string template)
        {
            const string start = "<ControlTemplate";
            return (ControlTemplate)XamlReader.Parse(start + Namespaces + template.Substring(start.Length));
        }
    }
}
