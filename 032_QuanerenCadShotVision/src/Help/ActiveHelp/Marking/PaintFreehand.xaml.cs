/*
 * Code-behind for the active-help page on freehand painting. After its XAML loads, it supplies the
 * PaintFreehandTitle and PaintFreehandText resources, a 32-by-32 "PaintFreehand" image looked up
 * through this page as service provider, and an empty manager name.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
	/// <summary>
	/// Interaction logic for PaintFreehand.xaml
	/// </summary>
	public partial class PaintFreehand
	{
		public PaintFreehand()
		{
            InitializeComponent();
		}

        public override string ManagerName => "";
        public override string Title => Properties.ActiveHelp.PaintFreehandTitle;
        public override string Description => Properties.ActiveHelp.PaintFreehandText;
        public override object Image => BindImageExtension.Get("PaintFreehand", 32, 32, (IServiceProvider)this);
    }
}
