namespace Plugin.Revolver.Presentation
{
    using System.Collections.Generic;
    using Quaneren.Presentation.Core.Editors.Actions;
    using Quaneren.Presentation.Core.Inputs;
    using Editor;

    /// <summary>
    /// Base for editor input actions; subclasses act on the RevolverEditor they were built with.
    /// </summary>
    public abstract class Action
    {
        protected Action(RevolverEditor editor)
        {
            Editor = editor;
        }

        protected RevolverEditor Editor { get; }

        /// <summary>
        /// each action we want to use must have an unique Ids so that multiple actions can be bound to the same key or mouse input etc
        /// </summary>
        public abstract string Id { get; }

        public abstract void Execute(ProfileData data);

        /// <summary>
        /// By default the input bindings are looked up by Id, so Id must match the standard input
        /// profiles.
        /// </summary>
        public virtual IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfiles(Id);
        }
    }
}
