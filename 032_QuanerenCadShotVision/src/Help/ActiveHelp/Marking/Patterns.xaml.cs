/*
 * Code-behind for the active-help page on marking patterns. After loading its XAML, it supplies
 * the title and text from the PatternsTitle and PatternsText resources and a 32-by-32
 * "MarkPatterns" image, with an empty manager name.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
	/// <summary>
	/// Interaction logic for Patterns.xaml
	/// </summary>
	public partial class Patterns
	{
		public Patterns()
		{
			InitializeComponent();
		}
        public override string ManagerName => "";
        public override string Title => Properties.ActiveHelp.PatternsTitle;
        public override string Description => Properties.ActiveHelp.PatternsText;
        public override object Image => BindImageExtension.Get("MarkPatterns", 32, 32, (IServiceProvider)this);
    }
}
