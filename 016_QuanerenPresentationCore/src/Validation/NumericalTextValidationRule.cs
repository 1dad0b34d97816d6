using Quaneren.Core.Mathematics;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Validation
{
	/// <summary>
	/// Accepts strings that parse as numbers and raises ValidationSuccess or ValidationFailed on
	/// every call, so listeners can react to each check.
	/// </summary>
	public class NumericalTextValidationRule : ValidationRule
	{
		private readonly bool _emptyOrNullValue;
		public event EventHandler ValidationSuccess;

		public event EventHandler ValidationFailed;

		public NumericalTextValidationRule(bool emptyOrNullValue = false)
		{
			_emptyOrNullValue = emptyOrNullValue;
		}

		#region Overrides of ValidationRule

		/// <summary>
		/// Performs validation checks on a value.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Windows.Controls.ValidationResult"/> object.
		/// </returns>
		/// <param name="value">The value from the binding target to check.</param><param name="cultureInfo">The culture to use in this rule.</param>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Parsing uses the current thread's number format. Any value that is not a string
			// fails.
			if (value is string stringValue && stringValue.TryParse(NumberFormatInfo.CurrentInfo,
				out var result))
			{
				ValidationSuccess?.Invoke(this, EventArgs.Empty);
				return ValidationResult.ValidResult;
			}

			// When enabled, empty or whitespace-only text also passes, so a field can be left
			// blank.
			if (_emptyOrNullValue)
			{
				if (value is string nullOrEmptyStringValue && string.IsNullOrWhiteSpace(nullOrEmptyStringValue))
				{
					ValidationSuccess?.Invoke(this, EventArgs.Empty);
					return ValidationResult.ValidResult;
				}
			}

			ValidationFailed?.Invoke(this, EventArgs.Empty);
			return new ValidationResult(false, null);
		}

		#endregion
	}
}
