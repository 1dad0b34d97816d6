/*
 * Defines the next navigation help entry; its title and text come from the Forward entries of the
 * ActiveHelp resources, and its icon is the 32 by 32 RightArrow image.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Navigation
{
    public partial class Next
    {
        public Next()
        {
            // Connects the control to the markup declared in its XAML file.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.ForwardTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.ForwardText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("RightArrow", 32, 32, (IServiceProvider)this); }
        }
    }
}
