/*
 * Base for commands on a plotting view: subclasses supply an Id and an Execute body, input
 * profiles default to the standard ones for that Id, and the view is set once at construction.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;

using System.Collections.Generic;

namespace Quaneren.Presentation.Plotting
{
  public abstract class Action
  {
    protected IPlottingView Editor
    {
      get;
    }

    public abstract string Id
    {
      get;
    }

    public virtual IEnumerable<Profile> Profiles => StandardActionInputs.GetProfiles(Id);

    public abstract void Execute(ProfileData data);

    protected Action(IPlottingView editor)
    {
      Editor = editor;
    }
  }
}
