/*
 * Holds editable browsing preferences made of text term lists, flags and a count, and shows them
 * in a modal window. ShowDialog binds the window to a copy of the given preferences rather than
 * the original. The copy is returned only when the window's dialog result is true; otherwise the
 * caller gets null and keeps its own object unchanged. The field initializers supply the defaults
 * for a new instance.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.ThemeEditor.Preferences
{
    [Obfuscation(Exclude = true)]
    public class BrowsingPreferencesDialog : ObservableObject
    {
        /// <summary>
        /// Leaves every field at its initializer value.
        /// </summary>
        public BrowsingPreferencesDialog()
        {
        }

        /// <summary>
        /// Copies all seven fields one by one; a null argument throws NullReferenceException. The
        /// strings are shared references, which is harmless because strings are immutable.
        /// </summary>
        public BrowsingPreferencesDialog(BrowsingPreferencesDialog preferences)
        {
            _removeTerms = preferences.RemoveTerms;
            _detectCamelCaseAndAddSeparator = preferences.DetectCamelCaseAndAddSeparator;
            _separatorCharacters = preferences.SeparatorCharacters;
            _showResourceType = preferences.ShowResourceType;
            _searchNamePropertyTerms = preferences.SearchNamePropertyTerms;
            _removeSearchNamePropertyTerms = preferences.RemoveSearchNamePropertyTerms;
            _removeSearchNamePropertyTermCount = preferences.RemoveSearchNamePropertyTermCount;
        }

        /// <summary>
        /// Editing a copy is what makes cancelling safe: changes made in the window never reach the
        /// object passed in.
        /// </summary>
        public static BrowsingPreferencesDialog ShowDialog(BrowsingPreferencesDialog preferences)
        {
            var newPreferences = new BrowsingPreferencesDialog(preferences);
            // Owner is the first open ThemeEditorWindow, or null when none is open, in which case
            // the window has no owner.
            var window = new BrowsingPreferencesWindow
            {
                DataContext = newPreferences,
                Owner = Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault(),
            };

            // ShowDialog blocks until the window closes and returns a nullable bool.
            var result = window.ShowDialog();
            // Null or false from the window both mean cancellation and give null; only true
            // returns the edited copy.
            return result.HasValue && result.GetValueOrDefault() ? newPreferences : null;
        }

        public string RemoveTerms
        {
            get { return _removeTerms; }
            set { Set(() => RemoveTerms, ref _removeTerms, value); }
        }


        public bool DetectCamelCaseAndAddSeparator
        {
            get { return _detectCamelCaseAndAddSeparator; }
            set { Set(() => DetectCamelCaseAndAddSeparator, ref _detectCamelCaseAndAddSeparator, value); }
        }

        public string SeparatorCharacters
        {
            get { return _separatorCharacters; }
            set { Set(() => SeparatorCharacters, ref _separatorCharacters, value); }
        }

        public bool ShowResourceType
        {
            get { return _showResourceType; }
            set { Set(() => ShowResourceType, ref _showResourceType, value); }
        }

        public bool RemoveSearchNamePropertyTerms
        {
            get { return _removeSearchNamePropertyTerms; }
            set { Set(() => RemoveSearchNamePropertyTerms, ref _removeSearchNamePropertyTerms, value); }
        }

        public string SearchNamePropertyTerms
        {
            get { return _searchNamePropertyTerms; }
            set { Set(() => SearchNamePropertyTerms, ref _searchNamePropertyTerms, value); }
        }

        public int RemoveSearchNamePropertyTermCount
        {
            get { return _removeSearchNamePropertyTermCount; }
            set { Set(() => RemoveSearchNamePropertyTermCount, ref _removeSearchNamePropertyTermCount, value); }
        }

        /// <summary>
        /// Defaults used by the parameterless constructor; the term lists are comma-separated
        /// strings.
        /// </summary>
        private string _removeTerms                         = "Brush,Key,Radius";
        private bool _detectCamelCaseAndAddSeparator        = true;
        private string _separatorCharacters                 = " - ";
        private bool   _showResourceType = true;
        private bool _removeSearchNamePropertyTerms         = true;
        private string _searchNamePropertyTerms             = "Normal,Hover,Pressed,Brush,Key,Foreground,Background,Border,BorderBrush,Fill,Stroke,StrokeThickness,CornerRadius";
        private int    _removeSearchNamePropertyTermCount = 3;
    }
}
