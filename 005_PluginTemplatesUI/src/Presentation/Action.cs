/*
 * Base for editor actions. Each subclass supplies an Id and an Execute body, and GetProfiles looks
 * up the standard input profiles registered under that Id unless a subclass overrides it.
 */
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.TemplateEditing;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors.Actions;

namespace Plugin.Templates.UI.Presentation
{
    public abstract class Action : InterfaceWrapper
    {
        protected Action( IEditor editor )            
            : base( editor )
        {
        }

        public abstract string Id
        {
            get;
        }

        public virtual IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfiles( Id );
        }

        public abstract void Execute( ProfileData data );
    }
}
