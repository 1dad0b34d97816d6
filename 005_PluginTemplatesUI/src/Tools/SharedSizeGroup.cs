/*
 * Single static object instance, shared by reference across all users.
 */
namespace Plugin.Templates.UI.Tools;

public static class SharedSizeGroup
{
    public static readonly object Group = new();
}
