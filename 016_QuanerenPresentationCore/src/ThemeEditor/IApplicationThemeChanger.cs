/*
 * Lists the available themes as a read-only collection, reports the current theme, and switches
 * the application theme.
 */
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.ThemeEditor {
	public interface IApplicationThemeChanger {
		ReadOnlyCollection<UniformTheme> AvailableThemes { get; }
		UniformTheme CurrentTheme { get; }
		void ChangeApplicationTheme(UniformTheme theme);
	}
}
