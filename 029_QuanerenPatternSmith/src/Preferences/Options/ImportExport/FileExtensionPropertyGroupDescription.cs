/*
 * Groups a WPF collection view by a string property and wraps each group name in a
 * FileExtensionPropertyGroup, so group headers can show an image resolved by the given function.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class FileExtensionPropertyGroupDescription : PropertyGroupDescription
    {
        public FileExtensionPropertyGroupDescription(string propertyName, Func<string, string> resolveFunction) : base(propertyName)
        {
            ResolveFunction = resolveFunction;
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            var name = base.GroupNameFromItem(item, level, culture) as string;
            // Items whose property value is null, empty or blank get a null group name instead of
            // a header object.
            return string.IsNullOrWhiteSpace(name) ? null : new FileExtensionPropertyGroup(name, ResolveFunction);
        }

        public override bool NamesMatch(object groupName, object itemName)
        {
            // Both arguments are cast, so this relies on the names coming from GroupNameFromItem.
            // Each call there makes a new object, so groups are matched by their GroupName text,
            // not by reference.
            var groupPropertyGroup = (FileExtensionPropertyGroup)groupName;
            var itemPropertyGroup = (FileExtensionPropertyGroup)itemName;
            return groupPropertyGroup.GroupName == itemPropertyGroup.GroupName;
        }

        public Func<string, string> ResolveFunction { get; }
    }
}
