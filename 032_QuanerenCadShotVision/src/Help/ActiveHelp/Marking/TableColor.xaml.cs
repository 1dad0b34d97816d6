/*
 * Describes the table color help entry; its title and text come from the BackgroundColor entries
 * of the ActiveHelp resources, and its 32 by 32 icon uses the UseTableColor key.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
    public partial class TableColor
    {
        public TableColor()
        {
            // Loads the XAML markup that belongs to this partial class.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.BackgroundColorTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.BackgroundColorText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("UseTableColor", 32, 32, (IServiceProvider)this); }
        }
    }
}
