/*
 * Code-behind for the active-help page on painting lines. After its XAML loads, it returns the
 * PaintLineTitle and PaintLineText resources, a 32-by-32 "PaintLine" image resolved through this
 * page, and an empty manager name.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
	/// <summary>
	/// Interaction logic for PaintLine.xaml
	/// </summary>
	public partial class PaintLine
	{
		public PaintLine()
		{
            InitializeComponent();
		}

        public override string ManagerName => "";
        public override string Title => Properties.ActiveHelp.PaintLineTitle;
        public override string Description => Properties.ActiveHelp.PaintLineText;
        public override object Image => BindImageExtension.Get("PaintLine", 32, 32, (IServiceProvider)this);
    }
}
