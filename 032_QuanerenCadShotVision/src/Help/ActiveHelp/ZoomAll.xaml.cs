/*
 * Defines the zoom all help entry, reading its title and text from the ActiveHelp resources and
 * requesting the ZoomAll icon at 32 by 32 pixels.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp
{
    public partial class ZoomAll
    {
        public ZoomAll()
        {
            // Loads the companion XAML definition of this control.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.ZoomAllTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.ZoomAllText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("ZoomAll", 32, 32, (IServiceProvider)this); }
        }
    }
}
