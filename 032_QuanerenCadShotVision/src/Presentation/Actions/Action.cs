/*
 * Base for this application's keyboard actions; it hands the editor to the imaging base action and
 * also keeps it typed as ICadShotEditor for subclasses.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.Actions;

namespace Quaneren.CadShotVision.Presentation.Actions
{
    /// <summary>
    /// Represents atomic actions for the application
    /// </summary>
    public abstract class Action : Quaneren.Presentation.Imaging.Actions.Action
    {
        protected Action( ICadShotEditor editor ) : base( editor )
        {
            CadShotEditor = editor;
        }

        /// <summary>
        /// This is the same object passed to the base constructor, so subclasses can read Mode and
        /// call EnterTool without casting.
        /// </summary>
        protected ICadShotEditor CadShotEditor { get; }
    }
}
