using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Validation;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
	public partial class ScalePatternsWindow : UniformWindow
	{
		public ScalePatternsWindow() => InitializeComponent();
	}
}
