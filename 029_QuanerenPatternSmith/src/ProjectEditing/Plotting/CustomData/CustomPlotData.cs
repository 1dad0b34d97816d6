/*
 * Pairs a custom data template with an editable string Value, which starts at the template's
 * DefaultValue, and a localized Required label in parentheses for display.
 */
using Quaneren.Core.Plotting.CustomData;
using Quaneren.PatternSmith.Properties;
namespace Quaneren.PatternSmith.ProjectEditing.Plotting.CustomData
{
	public class CustomPlotData
	{
		public CustomPlotData(CustomDataTemplate template)
		{
			Template = template;
			Value = template.DefaultValue;
		}

		public CustomDataTemplate Template
		{
			get;
		}

		public string RequiredLabel => "(" + Resources.Required + ")";

		public string Value
		{
			get; set;
		}
	}
}
