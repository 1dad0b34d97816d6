using System;
using System.Collections.Generic;

using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;

using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Tools
{
  /// <summary>
  /// Represents a common base for profile-based editor tools.
  /// </summary>
  public abstract class ProfileTool : EditorTool
  {
    /// <summary>
    /// Gets the tool profiles.
    /// </summary>
    /// <returns>The profiles.</returns>
    protected abstract IEnumerable<Profile> GetProfiles();

    /// <summary>
    /// Gets the profile action for the specified identifier.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <returns>The profile action.</returns>
    protected abstract Action<ProfileData> GetAction(String id);

    private readonly InputEventManager _inputEventManager = new InputEventManager();

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileTool"/> class.
    /// </summary>
    /// <param name="editor">The editor.</param>
    protected ProfileTool(IEditor editor)
      : base(editor)
    {
      // The input manager must be bound to the view and canvas before profiles are added to it.
      _inputEventManager.Initialize(Editor.View, Editor.Canvas);
      // This runs in the base constructor, so GetProfiles and GetAction are called before any
      // derived constructor body has run.
      InitializeProfiles();
    }

    private void InitializeProfiles()
    {
      foreach (var profile in GetProfiles())
      {
        // Each profile is paired with the action returned for its ID.
        _inputEventManager.ProfileManager.AddProfile(profile, GetAction(profile.ID));
      }
    }

    /// <inheritdoc/>
    public override void Cleanup()
    {
      // Profiles are removed before the base cleanup resets cursor and status.
      _inputEventManager.ProfileManager.Clear();
      base.Cleanup();
    }
  }
}
