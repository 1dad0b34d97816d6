/*
 * Builds the undo/redo report for a placement group change, setting out each item's old and new
 * group in the details text. The constructor registers the old groups as the report items and
 * pairs the two lists by index, so entry i of each list describes the same item.
 */
using System.Collections.Generic;
using System.Text;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ChangePlacementGroupReport : OperationReport
    {
        public ChangePlacementGroupReport(IReadOnlyList<Group> oldGroups, IReadOnlyList<Group> newGroups)
        {
            SetItems(oldGroups);

            var builder = new StringBuilder();
            // The loop runs over oldGroups, so newGroups needs at least as many entries and any
            // extra new entries are ignored; a blank line separates each old/new pair.
            for (var i = 0; i < oldGroups.Count; i++)
            {
                builder.AppendLine("Old: " + GetGroupString(oldGroups[i]));
                builder.AppendLine("New: " + GetGroupString(newGroups[i]));
                builder.AppendLine();
            }
            Details = builder.ToString();
        }

        private static string GetGroupString(Group group)
        {
            // A null entry means no group on that side of the change, for example a group that was
            // added or removed.
            if (group == null)
                return "No Group.";
            return $"Name: {group.Name}, Color: {group.Color.Color.GetHexCode()}, Items: {group.Items.Count}";
        }

        public override string Title => GetTitle(Properties.Resources.ChangePlacementGroup, Properties.Resources.ChangePlacementGroups);
        public override string Description => Properties.Resources.PlacementGroupChanged;
        public override string ImageName => "PlacementGroup";
        public override string Details { get; }
    }
}
