/*
 * Group header object for the extension list. It carries the group's display name and converts it
 * to an image key through the supplied function each time ImageName is read, shown at 16 by 16.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using Quaneren.Core;
    using System;

    public class FileExtensionPropertyGroup : Quaneren.Core.ObservableObject, IContextWithBindImage
    {
        public FileExtensionPropertyGroup(string groupName, Func<string, string> resolveFunction)
        {
            GroupName = groupName;
            ResolveFunction = resolveFunction;
        }

        public string GroupName { get; }

        public Func<string, string> ResolveFunction { get; }

        public string ImageName => ResolveFunction(GroupName);

        public int ImageWidth => 16;

        public int ImageHeight => 16;
    }
}
