/*
 * Describes the output file name help entry, whose title and text are localized ActiveHelp strings
 * and whose 32 by 32 icon is looked up with the Text image key.
 */
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using System;
using System.Windows;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
    public partial class OutputFileName
    {
        public OutputFileName()
        {
            // Loads the XAML content declared for this partial class, including anything it binds
            // to the overridden properties.
            InitializeComponent();
        }

        public override string ManagerName
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return Properties.ActiveHelp.OutputFileNameTitle; }
        }

        public override string Description
        {
            get { return Properties.ActiveHelp.OutputFileNameText; }
        }

        public override object Image
        {
            get { return BindImageExtension.Get("Text", 32, 32, (IServiceProvider)this); }
        }
    }
}
