using System.Collections.Generic;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Actions;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.Core.IO;
using Quaneren.MaterialLibrary.Server.Properties;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// A container for use when adding materials from a workspace.
    /// </summary>
    public class WorkspaceResolveContainer
    {
        /// <summary>
        /// This collects the results of one add action. ChangeEvents is filled only through
        /// AddChangeEvent.
        /// </summary>
        public List<MaterialTemplate> AddedTemplates { get; } = new List<MaterialTemplate>();
        public List<MaterialTemplate> ConflictingTemplates { get; } = new List<MaterialTemplate>();
        public List<NamedPipeChangeEvent> ChangeEvents { get; } = new List<NamedPipeChangeEvent>();

        private readonly AddWorkspaceMaterialTemplatesAction _action;
        public MaterialGroup DestinationGroup { get; }

        public WorkspaceResolveContainer(AddWorkspaceMaterialTemplatesAction action, MaterialGroup destinationGroup)
        {
            _action = action;
            DestinationGroup = destinationGroup;
        }

        private static string RemoveRootFromGroupPath(string groupPath)
        {
            // "Library\Metals\Steel" becomes "Metals\Steel". A path with no backslash is returned
            // unchanged. A null path throws.
            var index = groupPath.IndexOf('\\');
            if (index != -1)
            {
                return groupPath.Substring(index + 1, groupPath.Length - index - 1);
            }
            return groupPath;
        }

        /// <summary>
        /// Add a change event for the server log
        /// </summary>
        public void AddChangeEvent(MaterialTemplate template, string overrideDestinationGroup = null)
        {
            //If an overrideDestinationGroup is provided, that group path overrides the action's destination group path
            //Used in scenarios where we copy the material to a subgroup under the original destination group path
            var groupPath = string.IsNullOrWhiteSpace(overrideDestinationGroup) ? _action.DestinationGroupPath : overrideDestinationGroup;

            // The material link always uses the action's destination group, even when an override
            // is given. Only the group link uses groupPath. Its text drops the root, but its
            // action keeps the full path.
            var changeEvent = new NamedPipeChangeEvent(new List<NamedPipeEventMessageComponent>
            {
                new NamedPipeEventMessageText(Resources.AddedMaterialEventMessage),
                new NamedPipeEventMessageHyperlink($"{template.MaterialId}: {template.FriendlyName}",
                    new SelectMaterialHyperlinkAction(_action.DestinationGroupPath, template.MaterialId)),
                new NamedPipeEventMessageText(Resources.LowercaseFrom + " \"" + _action.WorkspaceName + "\" " + Resources.LowercaseTo),
                new NamedPipeEventMessageHyperlink(RemoveRootFromGroupPath(groupPath), new SelectGroupHyperlinkAction(groupPath))
            }, "Add");
            ChangeEvents.Add(changeEvent);
        }
    }
}
