// Stand-in for Actipro namespaces that the product's files import (using directives) but take no
// type from: ActiproSoftware.Windows.Media.Animation and ActiproSoftware.Windows.Controls.Animations.
// A C# using directive needs the namespace to exist, so each holds one internal marker only.
namespace ActiproSoftware.Windows.Media.Animation
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Animations
{
    internal static class NamespaceMarker
    {
    }
}
