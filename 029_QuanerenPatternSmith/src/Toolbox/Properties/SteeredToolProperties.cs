using Quaneren.Core.Plotting;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	/// <summary>
	/// Base class for continuous tools that are steered, which can be held to one of the steered
	/// mount points.
	/// </summary>
	public abstract class SteeredToolProperties : ContinuousToolProperties
	{
		private ToolMountConstraint _selectedToolMountConstraint;

		protected SteeredToolProperties(ContinuousSteeredTool tool)
			: base(tool)
		{
			_selectedToolMountConstraint = tool.ToolMountConstraint;
		}

		public ToolMountConstraint SelectedToolMountConstraint
		{
			get
			{
				return _selectedToolMountConstraint;
			}

			set
			{
				Set(() => SelectedToolMountConstraint, ref _selectedToolMountConstraint, value);
			}
		}
	}
}
