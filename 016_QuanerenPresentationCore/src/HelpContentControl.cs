/*
 * Base class for user controls that supply help content. Subclasses must provide a title and a
 * manager name, and may override the description, footer, image and super-tip flag. HotKey is
 * freely settable, and HasHotkey reports whether it is non-empty.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core
{
    [Obfuscation(Exclude = true)]
    public abstract class HelpContentControl : UserControl, IServiceProvider
    {
        public virtual object GetService(System.Type serviceType)
        {
            // Returns null for every service type unless a subclass overrides it.
            return null;
        }
        public abstract string ManagerName { get; }
        public virtual string Description { get { return ""; } }
        public string HotKey { get; set; }
        public bool HasHotkey
        {
            get
            {
                return !string.IsNullOrEmpty(this.HotKey);
            }
        }

        public virtual string Footer
        {
            get { return string.Empty; }
        }
        public abstract string Title { get; }
        public virtual object Image { get { return null; } }

        public virtual bool EnableSuperTip { get { return true; } }
    }
}
