/*
 * Holds a workspace's identity, client connection, drop descriptions and material templates for
 * display. Only the name and the template list change after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Represents a workspace load by the server
    /// </summary>
    public class Workspace : ObservableObject
    {
        public Workspace(NamedPipeClientServerInformation clientInformation, string workspaceId, string workspaceName, string dropOnAllDescription, string dropOnSelectedDescription, IEnumerable<MaterialTemplate> templates)
        {
            ClientInformation = clientInformation;
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;
            DropOnAllDescription = dropOnAllDescription;
            DropOnSelectedDescription = dropOnSelectedDescription;
            // The templates are copied into a new collection, so later changes to the caller's
            // sequence do not show here; a null sequence throws.
            Templates = new ObservableCollection<MaterialTemplate>(templates);
        }

        public NamedPipeClientServerInformation ClientInformation { get; }

        public string WorkspaceId { get; }

        private string _workspaceName;
        public string WorkspaceName
        {
            get => _workspaceName;
            set => Set(() => WorkspaceName, ref _workspaceName, value);
        }

        public string DropOnAllDescription { get; }
        public string DropOnSelectedDescription { get; }
        public ObservableCollection<MaterialTemplate> Templates { get; }

        public void UpdateTemplates(IEnumerable<MaterialTemplate> templates)
        {
            // The same collection is cleared and refilled rather than replaced, so anything bound
            // to Templates keeps seeing updates: one Reset notification, then one Add per
            // template.
            Templates.Clear();
            foreach (var template in templates)
            {
                Templates.Add(template);
            }
        }
    }
}
