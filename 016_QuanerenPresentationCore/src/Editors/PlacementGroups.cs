/*
 * Finds the label shown for a placement group id in the project's pattern groups.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Editors
{
  public class PlacementGroups
  {
    public const string NoGroupDisplayLabel = "*";


    public PlacementGroups(PresentationProject project)
    {
      Project = project ?? throw new ArgumentNullException(nameof(project));
    }


    public PresentationProject Project { get; }


    /// <summary>
    /// The projection label is used if it has text, then the group's name, then "*". An unknown id,
    /// or a group whose label and name are both blank, gives "*".
    /// </summary>
    public string GetGroupDisplayText(Guid groupId)
    {
      if (Project.PatternGroups.TryGetValue(groupId, out Group group))
      {
        if (!string.IsNullOrWhiteSpace(group.ProjectionLabel))
        {
          return group.ProjectionLabel;
        }

        if (!string.IsNullOrWhiteSpace(group.Name))
        {
          return group.Name;
        }
      }
      return NoGroupDisplayLabel;
    }
  }
}
