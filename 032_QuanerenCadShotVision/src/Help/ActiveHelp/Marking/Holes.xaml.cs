/*
 * Code-behind for the active-help page on marking holes. After loading its XAML, it supplies the
 * title and text from the HolesTitle and HolesText resources and a 32-by-32 "MarkHoles" image,
 * with an empty manager name.
 */
using System;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.CadShotVision.Help.ActiveHelp.Marking
{
	/// <summary>
	/// Interaction logic for Holes.xaml
	/// </summary>
	public partial class Holes
	{
		public Holes()
		{
            InitializeComponent();
		}

        public override string ManagerName => "";
        public override string Title => Properties.ActiveHelp.HolesTitle;
        public override string Description => Properties.ActiveHelp.HolesText;
        public override object Image => BindImageExtension.Get("MarkHoles", 32, 32, (IServiceProvider)this);
    }
}
