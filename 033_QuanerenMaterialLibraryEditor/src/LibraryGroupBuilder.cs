namespace Quaneren.MaterialLibrary.Editor
{
    using System;
    using Quaneren.MaterialLibrary.Editor.Grouping;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.ExtensionMethods;


    public static class LibraryGroupBuilder { 
        public static MaterialGroupItem BuildRootGroupItem(string data, Action<MaterialGroupItem> eventRegistrationAction) {
            var lines = data.Split('\n');

            var rootLibGroupItem = new MaterialGroupItem("Root", null, false, false);

            var current = 0;
            var parentLibGroupItem = rootLibGroupItem;
            var lastGroupItem = rootLibGroupItem;

            foreach (var line in lines) {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                var values = line.Split('\t');
                if (values.Length != 2) {
                    UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.FailedParsingMaterailGroupData);
                    continue;
                }

                var indent = values[0].AsInteger();
                var text = values[1].Trim();

                if (indent == current) {
                    var libTreeItem = new MaterialGroupItem(text, parentLibGroupItem, false, false);
                    eventRegistrationAction?.Invoke(libTreeItem);
                    parentLibGroupItem.Groups.Add(libTreeItem);
                    lastGroupItem = libTreeItem;
                }
                else if (indent == current + 1) { 
                    var libTreeItem = new MaterialGroupItem(text, lastGroupItem, false, false);
                    eventRegistrationAction?.Invoke(libTreeItem);
                    current = indent;
                    parentLibGroupItem = lastGroupItem;
                    lastGroupItem.Groups.Add(libTreeItem);
                    lastGroupItem = libTreeItem;
                }
                else {
                    var indention = current - indent;
                    if (indention > 0) {
                        for (var ii = 0; ii < indention; ii++) {
                            parentLibGroupItem = parentLibGroupItem.Parent;
                        }

                        var libTreeItem = new MaterialGroupItem(text, parentLibGroupItem, false, false);
                        eventRegistrationAction?.Invoke(libTreeItem);
                        parentLibGroupItem.Groups.Add(libTreeItem);
                        current -= indention;
                        lastGroupItem = libTreeItem;
                    }
                }
            }

            eventRegistrationAction?.Invoke(rootLibGroupItem);
            return rootLibGroupItem;
        }
    }
}
