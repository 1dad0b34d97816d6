using System;
using System.ComponentModel;

namespace Quaneren.UI
{
    /// <summary>The settings of an editing tool, shown in a property grid; Changed tells when one changes.</summary>
    public abstract class ToolSettings
    {
        protected ToolSettings()
        {
        }

        protected ToolSettings(ToolSettings value)
        {
        }

        public abstract ToolSettings Clone();

        public event EventHandler Changed;

        protected void OnChanged(EventArgs e)
        {
            EventHandler handler = Changed;
            if (handler != null)
                handler(this, e);
        }
    }

    /// <summary>The settings of a tool that creates entities.</summary>
    public abstract class NewEntityToolSettings : ToolSettings
    {
        protected NewEntityToolSettings()
        {
        }

        protected NewEntityToolSettings(NewEntityToolSettings value)
            : base(value)
        {
        }
    }
}
