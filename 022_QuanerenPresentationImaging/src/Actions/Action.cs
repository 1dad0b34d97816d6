using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Actions
{
    /// <summary>
    /// A collection of supported edit interactions that correspond to inputs.
    /// </summary>
    public abstract class Action
    {
        /// <summary>
        /// Editor is not null-checked here even though the property is marked NotNull.
        /// </summary>
        protected Action(IEditor editor)
        {
            Editor = editor;
        }
        #region Public Properties
        /// <summary>
        /// Gets the identifier for this <see cref="Action"/>.
        /// </summary>
        [NotNull]
        public abstract string Id { get; }
        /// <summary>
        /// Gets the associated <see cref="IEditor"/>.
        /// </summary>
        [NotNull]
        protected IEditor Editor { get; }
        #endregion
        /// <summary>
        /// Executes this action.
        /// </summary>
        /// <param name="data">Additional <see cref="ProfileData"/> about the action.</param>
        public abstract void Execute(ProfileData data);
        /// <summary>
        /// Gets any <see cref="Profile"/> objects that are associated with this <see cref="Action"/>.
        /// </summary>
        [NotNull]
        public virtual IEnumerable<Profile> GetProfiles()
        {
            // The default profiles are looked up by Id, so changing an Id changes which inputs
            // trigger the action.
            return StandardActionInputs.GetProfiles(Id);
        }
    }
}
