/*
 * Provides an expression editor whose key handlers drive a popup of function and variable
 * suggestions matched by a typed prefix. It raises bubbling Submitted, Accepted and Cancelled
 * routed events. Key-down handles navigation in the open popup, Enter to submit, Escape to cancel
 * and deleting an empty parenthesis pair. Key-up builds the search prefix, closes a typed '(' and
 * shows or hides suggestions. Shift and modifier state, the prefix and a search-enabled flag
 * persist in fields between keystrokes. Settings must be assigned before typing begins, because
 * both handlers read it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Templates.Engine;
using Templates.Engine.Variables;
using Plugin.Templates.UI.Extensions;

namespace Plugin.Templates.UI.TemplateEditing.VariableEditing
{
    public partial class EditVariableExpressionView
    {
        /// <summary>
        /// Assigned once in the static constructor. They serve as keys for the event accessors and
        /// for RaiseEvent.
        /// </summary>
        public static RoutedEvent SubmittedEvent;
        public static RoutedEvent CancelledEvent;
        public static RoutedEvent AcceptedEvent;

        public static readonly DependencyProperty VariablesProperty = DependencyProperty.Register(
            nameof(Variables), typeof(ReadOnlyCollection<Variable>), typeof(EditVariableExpressionView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty BasicDataProperty = DependencyProperty.Register(
            nameof(BasicData), typeof(ReadOnlyCollection<Variable>), typeof(EditVariableExpressionView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty VariableTypeProperty = DependencyProperty.Register(
            nameof(VariableType), typeof(ValueType?), typeof(EditVariableExpressionView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty VariableNameProperty = DependencyProperty.Register(
            nameof(VariableName), typeof(string), typeof(EditVariableExpressionView), new PropertyMetadata(null));

        /// <summary>
        /// On change, the auto-suggestion handler is moved from the old settings object to the new
        /// one, so only the current settings can close the popup.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            nameof(Settings), typeof(TemplatesSettings), typeof(EditVariableExpressionView),
            new PropertyMetadata(null, OnSettingsChanged));

        public event RoutedEventHandler Cancelled
        {
            add => AddHandler(CancelledEvent, value);
            remove => RemoveHandler(CancelledEvent, value);
        }

        public event RoutedEventHandler Submitted
        {
            add => AddHandler(SubmittedEvent, value);
            remove => RemoveHandler(SubmittedEvent, value);
        }

        public event RoutedEventHandler Accepted
        {
            add => AddHandler(AcceptedEvent, value);
            remove => RemoveHandler(AcceptedEvent, value);
        }

        public EditVariableExpressionView()
        {
            InitializeComponent();
            // Preview key-down runs before the text box acts, so Tab, Enter, arrows and Escape can
            // be taken over while the popup is open. Key-up runs once the typed character is
            // already in the text.
            PreviewKeyDown += ExpressionBoxOnKeyDown;
            KeyUp += ExpressionBoxOnKeyUp;
            SuggestionBox.MouseDoubleClick += SuggestionBoxOnMouseDoubleClick;
        }

        static EditVariableExpressionView()
        {
            SubmittedEvent = EventManager.RegisterRoutedEvent("Submitted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(EditVariableExpressionView));
            CancelledEvent = EventManager.RegisterRoutedEvent("Cancelled", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(EditVariableExpressionView));
            AcceptedEvent = EventManager.RegisterRoutedEvent("Accepted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(EditVariableExpressionView));
        }

        public ReadOnlyCollection<Variable> Variables
        {
            get => (ReadOnlyCollection<Variable>)GetValue(VariablesProperty);
            set => SetValue(VariablesProperty, value);
        }

        public ReadOnlyCollection<Variable> BasicData
        {
            get => (ReadOnlyCollection<Variable>)GetValue(BasicDataProperty);
            set => SetValue(BasicDataProperty, value);
        }

        public ValueType? VariableType
        {
            get => (ValueType?)GetValue(VariableTypeProperty);
            set => SetValue(VariableTypeProperty, value);
        }

        public string VariableName
        {
            get => (string)GetValue(VariableNameProperty);
            set => SetValue(VariableNameProperty, value);
        }

        private static void OnSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (EditVariableExpressionView) d;
            // Detaching from the replaced settings object stops it from calling back into this
            // view.
            if (e.OldValue is TemplatesSettings oldSettings)
            {
                oldSettings.EnableAutoSuggestionChanged -= view.Settings_EnableAutoSuggestionChanged;
            }
            if (e.NewValue is TemplatesSettings newSettings)
            {
                newSettings.EnableAutoSuggestionChanged += view.Settings_EnableAutoSuggestionChanged;
            }
        }

        private void Settings_EnableAutoSuggestionChanged(object sender, System.EventArgs e)
        {
            // Only turning suggestions off needs action here; turning them on takes effect with
            // the next typed letter.
            if (!Settings.EnableAutoSuggestion)
            {
                HideSuggestions();
            }
        }

        public TemplatesSettings Settings
        {
            get => (TemplatesSettings)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        private void OnSubmitted()
        {
            RaiseEvent(new RoutedEventArgs(SubmittedEvent, this));
        }

        private void OnCancelled()
        {
            RaiseEvent(new RoutedEventArgs(CancelledEvent, this));
        }
        private void OnAccepted()
        {
            RaiseEvent(new RoutedEventArgs(AcceptedEvent, this));
        }
        private bool _canSearch = true;
        private string _search = "";

        /// <summary>
        /// Suggestions are off only for text-typed variables; a null VariableType still allows
        /// them, since null is not equal to Text.
        /// </summary>
        private bool CanAutoSuggest => Settings.EnableAutoSuggestion && VariableType != ValueType.Text;

        private void SuggestionBoxOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!CanAutoSuggest)
            {
                return;
            }

            TryInsertSelectedItem();
        }

        private void ExpressionBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            // Shift is tracked for key-up, where it separates '(' and ')' from 9 and 0 and sets
            // the case of search letters.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            { 
                _shift = true;
                return; 
            }
            // While another modifier is held, key-up does not treat letters as search input.
            if (e.Key.IsModifier())
            {
                _modified = true;
                return;
            }
            if (SuggestionBoxContainer.IsOpen)
            {
                // If suggestions were switched off while the popup was open, the next key closes
                // it and is passed on unhandled.
                if (!CanAutoSuggest)
                {
                    HideSuggestions();
                    return;
                }
                switch (e.Key)
                {
                    case Key.Tab:
                    case Key.Return:
                        TryInsertSelectedItem();
                        // Marked handled so the text box does not also act on Tab or Enter.
                        e.Handled = true;
                        break;
                    case Key.Down:
                        // Down wraps from the last item to the first: with 3 items, index 2 goes
                        // to 0. The count is taken from ItemsSource on each press.
                        if (SuggestionBox.SelectedIndex < SuggestionBox.ItemsSource.Cast<Suggestion>().Count() - 1)
                        {
                            SuggestionBox.SelectedIndex++;
                        }
                        else
                        {
                            SuggestionBox.SelectedIndex = 0;
                        }
                        e.Handled = true;
                        break;
                    case Key.Up:
                        // Up wraps from the first item to the last: with 3 items, index 0 goes to
                        // 2. An index of -1 (no selection) is left as it is.
                        if (SuggestionBox.SelectedIndex > 0)
                        {
                            SuggestionBox.SelectedIndex--;
                        }
                        else if (SuggestionBox.SelectedIndex == 0)
                        {
                            SuggestionBox.SelectedIndex = SuggestionBox.ItemsSource.Cast<Suggestion>().Count() - 1;
                        }
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        HideSuggestions();
                        e.Handled = true;
                        break;
                }
            }
            else
            {
                // Empty or whitespace-only text does not submit. Submitted is raised before
                // Accepted.
                if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(ExpressionBox.Text))
                {
                    OnSubmitted();
                    OnAccepted();
                }
                else if (e.Key == Key.Escape)
                {
                    OnCancelled();
                }
                else if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    if (!CanAutoSuggest)
                    {
                        HideSuggestions();
                        return;
                    }
                    int position = ExpressionBox.CaretIndex;
                    // Deleting with the caret between an empty '(' and ')' removes both
                    // characters. For example, in "sin()" with caret 4, the characters at 3 and 4
                    // go and the caret lands at 3. Marking the key handled stops the box from
                    // deleting one more character.
                    if (position > 0 && position < ExpressionBox.Text.Length &&
                        ExpressionBox.Text[position] == ')' && ExpressionBox.Text[position - 1] == '(')
                    {
                        ExpressionBox.Text = ExpressionBox.Text.Remove(position - 1, 2);
                        ExpressionBox.CaretIndex = position - 1;
                        e.Handled = true;
                    }
                }
            }
        }

        private void ExpressionBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            // With continuous checking on, every key release raises Submitted, ahead of the
            // suggestion logic and even when suggestions are off.
            if (Settings.ContinuousCheck)
            {
                OnSubmitted();
            }
            if (!CanAutoSuggest)
            {
                return;
            }
            // Shift+D9 inserts a ')' at the caret unless the text after the caret starts with a
            // letter or has more ')' than '('. Empty remaining text gives 0 <= 0, so ')' is added
            // and the caret stays before it. Remaining text ")" gives close 1 > open 0, so nothing
            // is added.
            if (_shift && e.Key == Key.D9)
            {
                string aftertext = ExpressionBox.Text.Substring(ExpressionBox.CaretIndex);
                int open = aftertext.Count(c => c == '(');
                int close = aftertext.Count(c => c == ')');
                bool letter = aftertext.Length > 0 && char.IsLetter(aftertext[0]);
                if (close <= open && !letter)
                {
                    InsertText(")");
                }
            }
            // Shift+D0 re-enables search and closes an open popup.
            if (_shift && e.Key == Key.D0)
            {
                if (SuggestionBoxContainer.IsOpen)
                {
                    _canSearch = true;
                    HideSuggestions();
                }
            }
            else if (!_modified && e.Key.IsLetter())
            {
                if (_canSearch)
                {
                    _search += e.Key.GetCharacter(_shift).ToString();
                    TryShowSuggestions();
                }
                else
                {
                    _canSearch = true;
                }
            }
            else if (e.Key == Key.Back && SuggestionBoxContainer.IsOpen)
            {
                if (_canSearch)
                {
                    _search = _search.Substring(0, _search.Length - 1);
                }
                if (_search.Length == 0)
                {
                    _canSearch = false;
                }
                TryShowSuggestions();
            }
            else if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.LeftShift && e.Key != Key.RightShift)
            {
                _canSearch = true;
                HideSuggestions();
            }
            // Shift and modifier flags clear only when that key itself is released, after the
            // checks above have used them.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                _shift = false;
            }
            if (e.Key.IsModifier())
            {
                _modified = false;
            }
        }

        private void TryInsertSelectedItem()
        {
            if (SuggestionBox.SelectedItem != null)
            {
                Suggestion suggestion = (Suggestion)SuggestionBox.SelectedItem;
                // Functions are inserted with "()" and an offset one past the name, so the caret
                // lands between the parentheses.
                InsertText(string.Format("{0}{1}", suggestion.Name, suggestion.IsFunction ? "()" : ""), suggestion.IsFunction ? suggestion.Name.Length + 1 : suggestion.Name.Length, false);
            }
            HideSuggestions();
        }

        /// <summary>
        /// With insert true, text goes in at the caret and the caret stays in front of it.
        /// Otherwise the typed prefix is replaced: the longest leading part of the search text
        /// found anywhere in the text is taken to sit just before the caret and is cut out, then
        /// the caret moves by cursorOffset minus that length.
        /// </summary>
        private void InsertText(string text, int cursorOffset = 0, bool insert = true)
        {
            int index = ExpressionBox.CaretIndex;
            void InsertOnly()
            {
                ExpressionBox.Text = ExpressionBox.Text.Insert(index, text);
                ExpressionBox.CaretIndex = index;
            }
            if (insert)
            {
                InsertOnly();
                return;
            }
            string text0 = ExpressionBox.Text;
            string substring = _search;
            // The search text is shortened from the end until the text contains it; if nothing is
            // left, this falls back to a plain insert.
            while (substring.Length > 0 && !text0.Contains(substring))
            {
                substring = substring.Substring(0, substring.Length - 1);
            }
            if (string.IsNullOrEmpty(substring))
            {
                InsertOnly();
                return;
            }
            // For example, text "si" with caret 2 and search "si" gives textBefore "" and
            // textAfter "". Inserting "sin()" with offset 4 sets the caret to 2 + 4 - 2 = 4,
            // between the parentheses.
            string textBefore = index > 0 ? text0.Substring(0, index - substring.Length) : "";
            string textAfter = index < text0.Length ? text0.Substring(index, text0.Length - textBefore.Length - substring.Length) : "";
            ExpressionBox.Text = string.Format("{0}{1}{2}", textBefore, text, textAfter);
            ExpressionBox.CaretIndex = index + cursorOffset - substring.Length;
        }

        private void TryShowSuggestions()
        {
            // VariableName is needed for the dependency check below, so without it nothing is
            // suggested.
            if (!_canSearch || VariableName == null)
            {
                HideSuggestions();
                return;
            }
            var suggestions = new System.Collections.Generic.List<Suggestion>();
            if (Settings.SuggestFunctions)
            {
                // Function names are matched by prefix, ignoring case, and all share one resource
                // description.
                suggestions.AddRange(Constants.Functions.Where(f => f.StartsWith(_search, System.StringComparison.OrdinalIgnoreCase)).Select(f => new Suggestion(f, Properties.Resources.FunctionDescription, true)));
            }

            if (Settings.SuggestVariables)
            {
                // Entries for which Variable.CheckDependency(VariableName, v) is true are left
                // out, and basic data also skips text-typed entries. Both collections must be set
                // when variable suggestions are on.
                suggestions.AddRange(Variables.Where(v => v.Name.StartsWith(_search, System.StringComparison.OrdinalIgnoreCase) && !Variable.CheckDependency(VariableName, v)).Select(v => new Suggestion(v.Name, v.Expression, false)));
                suggestions.AddRange(BasicData.Where(v => v.Type != ValueType.Text && v.Name.StartsWith(_search, System.StringComparison.OrdinalIgnoreCase) && !Variable.CheckDependency(VariableName, v)).Select(v => new Suggestion(v.Name, v.Expression, false)));
            }
            // An empty result turns search off, so the next letter only re-enables it instead of
            // searching a prefix with no match.
            if (!suggestions.Any())
            {
                _canSearch = false;
                HideSuggestions();
                return;
            }
            SuggestionBox.ItemsSource = suggestions;
            // The first item is preselected so Tab or Enter inserts it at once.
            SuggestionBox.SelectedIndex = 0;
            SuggestionBoxContainer.IsOpen = true;
        }

        private void HideSuggestions()
        {
            // Closing always clears the prefix, so the next search starts fresh.
            SuggestionBoxContainer.IsOpen = false;
            _search = "";
        }

        /// <summary>
        /// Set on key-down and cleared on key-up of the matching key; _shift covers either shift
        /// key and _modified covers other modifiers.
        /// </summary>
        private bool _shift;
        private bool _modified;
    }

    /// <summary>
    /// Describes one entry in the suggestion list. Functions carry the shared function description,
    /// while variables carry their expression as the description.
    /// </summary>
    public class Suggestion
    {
        private readonly string _name;
        private readonly string _description;
        private readonly bool _isFunction;

        public Suggestion(string name, string description, bool isFunction)
        {
            _name = name;
            _description = description;
            _isFunction = isFunction;
        }

        public string Name => _name;

        public string Description => _description;

        public bool IsFunction => _isFunction;
    }
}
