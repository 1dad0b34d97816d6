/*
 * Defines the square brush help entry: a XAML-backed control with localized SquareBrush title and
 * text and the SquareBrush icon requested at 32 by 32 pixels.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
    public partial class SquareBrush
    {
        public SquareBrush()
        {
            // Loads the markup declared in the matching XAML file; without it the panel would
            // render empty.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.SquareBrushTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.SquareBrushText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("SquareBrush", 32, 32, (IServiceProvider)this); }
        }
    }
}
