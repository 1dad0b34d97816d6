/*
 * A settings source that also supplies an export title and whether to show settings.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
namespace Quaneren.Conversion.ExportNest
{
	public interface IExportNestFileSettings : ISettingsSource
	{
		string ExportTitle { get; }

		bool ShowSettings { get; }
	}
}
