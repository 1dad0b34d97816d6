/*
 * Restricts what a WPF TextBox accepts by checking each typed or pasted insertion against a length
 * cap and a regular expression before the text reaches the box. OnAttached hooks PreviewTextInput
 * and the pasting event. Both handlers build the text the box would hold after the insertion,
 * compare its length with MaxLength, and then match it against the pattern from GetPattern.
 * RegularExpression holds either a literal pattern or one of five key strings. For a key,
 * GetPattern builds the pattern once from the current culture and keeps it in a static dictionary
 * that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// Rejected input is dropped in one of two ways: typed text is marked handled, and a paste is
	/// cancelled.
	/// </summary>
	public class RegexTextBoxBehavior : Behavior<TextBox>

	{
		/// <summary>
		/// Defaults to ".*", which matches any text, so a behavior with no pattern set restricts
		/// input only by MaxLength.
		/// </summary>
		public static readonly DependencyProperty RegularExpressionProperty =
			DependencyProperty.Register(
				"RegularExpression",
				typeof(string),
				typeof(RegexTextBoxBehavior),
				new FrameworkPropertyMetadata(".*"));

		/// <summary>
		/// Defaults to int.MinValue. The handlers apply the limit only when it is above zero, so
		/// zero or any negative value means no length cap.
		/// </summary>
		public static readonly DependencyProperty MaxLengthProperty =
			DependencyProperty.Register(
				"MaxLength",
				typeof(int),
				typeof(RegexTextBoxBehavior),
				new FrameworkPropertyMetadata(int.MinValue));

    /// <summary>
    /// Setting RegularExpression to one of these five key strings selects a generated or built-in
    /// pattern instead of using the value itself as a regex.
    /// </summary>
    public static readonly string GeneratedDoubleRegexFromCulture   = "GeneratedDoubleRegexFromCulture";
    public static readonly string GeneratedPositiveDoubleRegexFromCulture = "GeneratedPositiveDoubleRegexFromCulture";
    public static readonly string GeneratedPositiveIntegerRegexFromCulture = "GeneratedPositiveIntegerRegexFromCulture";
    public static readonly string GeneratedCurrencyRegexFromCulture = "GeneratedCurrencyRegexFromCulture";
    public static readonly string GeneratedIpAddressRegex = "GeneratedIpAddressRegex";

    /// <summary>
    /// Shared by all instances and keyed by the five key strings, where an empty value means the
    /// pattern is not yet built. Once filled, a pattern keeps the culture that was current when it
    /// was first requested.
    /// </summary>
    private static readonly Dictionary<string, string> _generatedRegularExpressions = new Dictionary<string, string> { { GeneratedDoubleRegexFromCulture, "" }, { GeneratedPositiveDoubleRegexFromCulture, "" }, { GeneratedPositiveIntegerRegexFromCulture, "" }, { GeneratedCurrencyRegexFromCulture, "" }, { GeneratedIpAddressRegex, "" } };

	  public string RegularExpression
		{
			get { return (string)this.GetValue(RegularExpressionProperty); }
			set { this.SetValue(RegularExpressionProperty, value); }
		}

		public int MaxLength
		{
			get { return (int)this.GetValue(MaxLengthProperty); }
			set { this.SetValue(MaxLengthProperty, value); }
		}

    /// <summary>
    /// Accepts partial addresses while they are being typed: up to three "octet." groups and then
    /// an optional final octet, each octet from 0 to 255. For example "192.168." and the empty
    /// string match. "256" does not, because 25[0-5], 2[0-4][0-9] and [01]?[0-9][0-9]? all stop
    /// below 256.
    /// </summary>
    private static string BuildIpAddressRegex()
    {
      const string pattern =
        "^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){0,3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)?$";
      return pattern;
    }

    /// <summary>
    /// Puts the digits, the culture's decimal separator and its negative sign into one character
    /// class, so it checks which characters appear but not their order or count. With "." and "-"
    /// the pattern is ^[0-9.-]+$, which accepts "-1.5".
    /// </summary>
    private static string BuildDoubleRegexFromCulture()
    {
      CultureInfo currentCulture = CultureInfo.CurrentCulture;
      StringBuilder pattern = new StringBuilder();
      pattern.Append("^[0-9");
      pattern.Append(currentCulture.NumberFormat.NumberDecimalSeparator);
      pattern.Append(currentCulture.NumberFormat.NegativeSign);
      pattern.Append("]+$");
      return pattern.ToString();
    }

    /// <summary>
    /// Uses the same character-class approach as BuildDoubleRegexFromCulture but leaves out the
    /// negative sign. With "." as the separator it yields ^[0-9.]+$.
    /// </summary>
    private static string BuildPositiveDoubleRegexFromCulture()
    {
      CultureInfo currentCulture = CultureInfo.CurrentCulture;
      StringBuilder pattern = new StringBuilder();
      pattern.Append("^[0-9");
      pattern.Append(currentCulture.NumberFormat.NumberDecimalSeparator);
      pattern.Append("]+$");
      return pattern.ToString();
    }

    private static string BuildPositiveIntegerRegexFromCulture()
    {
      // integers have the same format everywhere
      const string pattern = "^[0-9]+$";
      return pattern;
    }

    /// <summary>
    /// Allows digits, whitespace and the culture's currency decimal separator, group separator and
    /// symbol, in any order. With ".", "," and "$" it yields ^[0-9.,$\s]+$, so "$1,250.00" matches.
    /// </summary>
    private static string BuildCurrencyRegexFromCulture()
    {
      CultureInfo currentCulture = CultureInfo.CurrentCulture;
      StringBuilder pattern = new StringBuilder();
      pattern.Append("^[0-9");
      pattern.Append(currentCulture.NumberFormat.CurrencyDecimalSeparator);
      pattern.Append(currentCulture.NumberFormat.CurrencyGroupSeparator);
      pattern.Append(currentCulture.NumberFormat.CurrencySymbol);
      pattern.Append("\\s]+$");
      return pattern.ToString();
    }

 
    /// <summary>
    /// Called only from GetPattern, after it has confirmed that RegularExpression is a dictionary
    /// key. The switch names the same five strings, so the exception is reached only if a key is
    /// added to the dictionary without a matching case here.
    /// </summary>
    private string GenerateRegularExpressionFromCulture()
    {
      switch (this.RegularExpression)
      {
        case "GeneratedDoubleRegexFromCulture":
          return BuildDoubleRegexFromCulture();
        case "GeneratedPositiveDoubleRegexFromCulture":
          return BuildPositiveDoubleRegexFromCulture();
        case "GeneratedPositiveIntegerRegexFromCulture":
          return BuildPositiveIntegerRegexFromCulture();
        case "GeneratedCurrencyRegexFromCulture":
          return BuildCurrencyRegexFromCulture();
        case "GeneratedIpAddressRegex":
          return BuildIpAddressRegex();
        default:
          throw new NotSupportedException(this.RegularExpression + " not supported.");
      }
    }

    /// <summary>
    /// Turns RegularExpression into the pattern text that both handlers compile. A value that is
    /// not a key is returned unchanged as a literal pattern. A key is built on its first request
    /// and served from the cache after that.
    /// </summary>
    private string GetPattern()
    {
      // this will see if it knows about a specific property
      if (!_generatedRegularExpressions.ContainsKey(this.RegularExpression)) return this.RegularExpression;

      //  see if the expression is cached
      if (String.IsNullOrWhiteSpace(_generatedRegularExpressions[this.RegularExpression]))
      {
        // if ont yet cached, determine it
        _generatedRegularExpressions[this.RegularExpression] = GenerateRegularExpressionFromCulture();
      }
      //return cached value
      return _generatedRegularExpressions[this.RegularExpression];
    }

    

		/// <summary>
		/// Non-text clipboard data is cancelled at once. Text that would push the box past
		/// MaxLength is also cancelled, even if it matches the pattern.
		/// </summary>
		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			if (!e.DataObject.GetDataPresent(DataFormats.Text))
			{
				e.CancelCommand();
				return;
			}

			var text = Convert.ToString(e.DataObject.GetData(DataFormats.Text));
			// A paste is checked combined with the box's current text, replacing any selection,
			// as typed input is.
			var box = this.AssociatedObject;
			// Example: with Text "12.5", SelectionStart 2 and SelectionLength 1, pasting "0" gives
			// "12" + "0" + "5" = "1205".
			var combined = box.Text.Substring(0, box.SelectionStart) + text + box.Text.Substring(box.SelectionStart + box.SelectionLength);
			var isTooLong = this.MaxLength > 0 && combined.Length > this.MaxLength;
			var regex = new Regex(GetPattern());
			if (!isTooLong && regex.IsMatch(combined)) return;

		  // Text within the length limit that fails the pattern check is still accepted when
		  // IsDouble or IsInteger holds for it.
		  if (!isTooLong && (combined.IsDouble() || combined.IsInteger())) return; //redemption

          // Reached when the combined text exceeds MaxLength, or fails both the pattern and the
          // IsDouble/IsInteger checks. Cancelling the command leaves the box text unchanged.
          e.CancelCommand();
		}

		/// <summary>
		///     Called when a text is being entered.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="TextCompositionEventArgs" /> instance containing the event data.</param>
		private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Backspace and Delete do not raise PreviewTextInput, so only insertions are checked
			// here and removing text always goes through. Example: Text "12" with the caret at 1
			// and input "5" gives "152".
			string currentText;
			if (this.AssociatedObject.SelectionLength == 0)
			{
                // No text selected
                currentText = this.AssociatedObject.Text.Insert(this.AssociatedObject.CaretIndex, e.Text);
			}
			else
			{
				// Replace selected text:
				var withoutSelected = this.AssociatedObject.SelectionStart != 0 ? this.AssociatedObject.Text.Substring(0, this.AssociatedObject.SelectionStart) : String.Empty;
				// Example: with Text "1234", SelectionStart 1 and SelectionLength 2, the candidate
				// is "1" + e.Text + "4".
				var after = this.AssociatedObject.Text.Substring(this.AssociatedObject.SelectionStart + this.AssociatedObject.SelectionLength);
				currentText = withoutSelected + e.Text + after;
			}


            // The length is checked before the pattern, so text that is too long is refused even
            // when it matches.
            if (this.MaxLength > 0 && currentText.Length > this.MaxLength)
			{
				// Marking the event handled keeps the typed text from reaching the TextBox.
				e.Handled = true;
				return;
			}

			// The pattern is read and compiled on every keystroke, so a change to
			// RegularExpression takes effect on the next input.
			var regex = new Regex(GetPattern());
			if (!regex.IsMatch(currentText))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Subscribes both handlers. OnDetaching removes the same two, so any handler added here
		/// needs a matching removal there or it stays on the box after detach.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.PreviewTextInput += this.OnPreviewTextInput;
			DataObject.AddPastingHandler(this.AssociatedObject, this.OnPaste);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			this.AssociatedObject.PreviewTextInput -= this.OnPreviewTextInput;
			DataObject.RemovePastingHandler(this.AssociatedObject, this.OnPaste);
		}
	}
}
