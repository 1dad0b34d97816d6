/*
 * Code-behind for the active-help page on marking the table. Its title and text come from the
 * Background resources rather than Table ones, shown with a 32-by-32 "MarkTable" image and an
 * empty manager name.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
	/// <summary>
	/// Interaction logic for Table.xaml
	/// </summary>
	public partial class Table
	{
		public Table()
		{
            InitializeComponent();
		}

        public override string ManagerName => "";
        public override string Title => Properties.ActiveHelp.BackgroundTitle;
        public override string Description => Properties.ActiveHelp.BackgroundText;
        public override object Image => BindImageExtension.Get("MarkTable", 32, 32, (IServiceProvider)this);
    }
}
