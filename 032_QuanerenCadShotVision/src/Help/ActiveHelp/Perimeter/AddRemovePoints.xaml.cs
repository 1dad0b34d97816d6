/*
 * Supplies the add and remove points help entry; the text uses the AddPoints entries of the
 * ActiveHelp resources, and the 32 by 32 icon is looked up under the EditPoints key.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Perimeter
{
    public partial class AddRemovePoints
    {
        public AddRemovePoints()
        {
            // Builds the visual content declared in this control's XAML file.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.AddPointsTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.AddPointsText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("EditPoints", 32, 32, (IServiceProvider)this); }
        }
    }
}
