/*
 * Abstract base for a focusable tool that supplies a view, a name and an image name, uses a 32 by
 * 32 image and a header equal to the name by default, and raises CloseRequested when a subclass
 * calls OnCloseRequested.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Core;
using Quaneren.Presentation.Core.PatternEditing;

namespace Plugin.Templates.UI.Tools
{
    public abstract class ContentTool : FocusableObject, IContextWithBindImage
    {
        public abstract object View { get; }

        public abstract string Name { get; }

        public virtual string Header
        {
            get { return Name; }
        }

        public abstract string ImageName { get; }
        public virtual int ImageWidth => 32;
        public virtual int ImageHeight => 32;

        public event EventHandler CloseRequested;

        protected void OnCloseRequested()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
