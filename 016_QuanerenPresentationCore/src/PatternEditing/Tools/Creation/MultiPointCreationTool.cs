using System.Collections.Generic;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation
{
    /// <summary>
    /// Provides an abstract base class allowing multiple points to be added.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class MultiPointCreationTool : CreationTool
    {
        /// <summary>
        /// The Id of the undo profile, which removes the last added point.
        /// </summary>
        public static readonly string UndoAddId = "UndoAdd";

        /// <summary>
        /// Called when the last point should be removed.
        /// </summary>
        protected abstract void RemoveLastPoint();

        /// <summary>
        /// Initializes a new instance of the Quaneren.Presentation.Core.PatternEditing.Tools.Creation.MultiPointCreationTool
        /// class with the specified host and branch.
        /// </summary>
        /// <param name="host">
        /// The tool's host.
        /// </param>
        /// <param name="branch">
        /// The branch that will handle the tool's inputs.
        /// </param>
        protected MultiPointCreationTool(IToolHost host, Branch branch) : base(host, branch)
        {
        }

        /// <summary>
        /// Undos the last point.
        /// </summary>
        /// <param name="state">
        /// The profile state.
        /// </param>
        protected virtual void UndoAdd(object state)
        {
            // Check if the sequence was cancelled.
            if (!IsCreating) return;

            // Last point
            RemoveLastPoint();

            // Replace the snapping handles if handle snapping is used.
            if (SnappingScheme == SnappingScheme.Handle)
            {
                // Handle snapping offers the points already placed as snap targets, so the removed
                // point must leave that set.
                ResetSnappingHandles();
            }
        }

        /// <summary>
        /// Gets the profiles associated with the specified identity.
        /// </summary>
        /// <param name="id">
        /// The identity of the profile(s) to retrieve.
        /// </param>
        /// <returns>
        /// An Quaneren.Presentation.Core.Inputs.Profile associated with the
        /// specified identity, if any.
        /// </returns>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Send the rest to the base class.  Yield to create a single enumeration.
            foreach (var p in base.GetProfiles(id))
            {
                // Base profiles come first, so a caller taking only the first match for an id gets
                // the base class's binding.
                yield return p;
            }

            // Undo.
            if (id == UndoAddId)
            {
                // Backspace
                yield return new KeyProfile(UndoAddId, Key.Back, KeyState.Down);
            }
        }

        /// <summary>
        /// Gets the action associated with the specified identity.
        /// </summary>
        /// <param name="id">
        /// The action to retrieve.
        /// </param>
        /// <returns>
        /// The action associated with the specified identity, if any.
        /// </returns>
        public override System.Action<ProfileData> GetAction(string id)
        {
            // Only the undo id is handled here; every other id falls through to the base class
            // unchanged.
            if (id == UndoAddId)
            {
                // UndoAdd takes an object, and a method group with an object parameter converts to
                // Action<ProfileData> through parameter contravariance.
                return UndoAdd;
            }
            return base.GetAction(id);
        }

        /// <summary>
        /// Gets the action identities.
        /// </summary>
        /// <returns>
        /// The action identities.
        /// </returns>
        public override IEnumerable<string> ActionIds
        {
            // Base ids are listed first and the undo id is appended once, giving a single combined
            // enumeration across the class chain.
            get
            {
                // Send the rest to the base class.  Yield to create a single enumeration.
                foreach (var id in base.ActionIds)
                {
                    yield return id;
                }

                // Undo Last Point
                yield return UndoAddId;
            }
        }
    }
}
