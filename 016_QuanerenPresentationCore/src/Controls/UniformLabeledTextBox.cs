/*
 * Text box with a label that can validate numeric input and report the result through IsTextValid.
 * On keyboard focus, when OnlyAllowNumbers is set and Text is bound, it copies the Text binding,
 * adds a NumericalTextValidationRule whose events set IsTextValid, and rebinds. Pressing the key
 * in UpdateTextBindingSourceOnKey, Return by default, pushes Text to its source. Double click or
 * focus can select all text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Presentation.Core.Validation;

namespace Quaneren.Presentation.Core.Controls
{
	public class UniformLabeledTextBox : TextBox, ITextValidTextBox
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(UniformLabeledTextBox), new PropertyMetadata(null));
		/// <summary>
		/// Binds two-way by default, so a bound IsTextValid flows back to its source without an
		/// explicit Mode.
		/// </summary>
		public static readonly DependencyProperty IsTextValidProperty = DependencyProperty.Register("IsTextValid", typeof(bool), typeof(UniformLabeledTextBox), new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });
		public static readonly DependencyProperty SelectAllOnDoubleClickProperty = DependencyProperty.Register("SelectAllOnDoubleClick", typeof(bool), typeof(UniformLabeledTextBox), new PropertyMetadata(true));
		public static readonly DependencyProperty SelectAllOnKeyboardFocusProperty = DependencyProperty.Register("SelectAllOnKeyboardFocus", typeof(bool), typeof(UniformLabeledTextBox), new PropertyMetadata(true));
		public static readonly DependencyProperty UpdateTextBindingSourceOnKeyProperty = DependencyProperty.Register("UpdateTextBindingSourceOnKey", typeof(Key), typeof(UniformLabeledTextBox), new PropertyMetadata(Key.Return));
		public static readonly DependencyProperty OnlyAllowNumbersProperty = DependencyProperty.Register("OnlyAllowNumbers", typeof(bool), typeof(UniformLabeledTextBox), new PropertyMetadata(false));

		static UniformLabeledTextBox()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformLabeledTextBox), new FrameworkPropertyMetadata(typeof(UniformLabeledTextBox)));
		}

		/// <summary>
		/// Set once the numeric rule is installed and never cleared, so the rule stays even if
		/// OnlyAllowNumbers later turns false.
		/// </summary>
		private bool _hasValidationRule;

		public string Label
		{
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public bool IsTextValid
		{
			get
			{
				return (bool)GetValue(IsTextValidProperty);
			}

			set
			{
				SetValue(IsTextValidProperty, value);

				if (this.IsTextValidChanged != null)
				{
					this.IsTextValidChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler? IsTextValidChanged;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Key.None turns this off; otherwise only the configured key triggers the update,
			// after base key handling has already run.
			if (UpdateTextBindingSourceOnKey == Key.None ||
				UpdateTextBindingSourceOnKey != e.Key)
				return;

			var bindingExpression = BindingOperations
				.GetBindingExpression(this, TextProperty);

			// Null when Text has no binding, so nothing happens; otherwise the current text is
			// sent to the source whatever its UpdateSourceTrigger.
			bindingExpression?.UpdateSource();
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);

			if (this.SelectAllOnDoubleClick)
				this.SelectAll();
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);

			if (SelectAllOnKeyboardFocus) { this.SelectAll(); }

			// Runs at most once per control because _hasValidationRule blocks repeats; an unbound
			// Text returns early without setting the flag, so the install is tried again on the
			// next focus.
			if (OnlyAllowNumbers & !_hasValidationRule)
			{
				var be = this.GetBindingExpression(TextProperty);
				if (be == null) { return; }

				// A Binding already in use can't be changed (WPF throws), so the rule goes onto a
				// fresh copy instead of be.ParentBinding; SetBinding below then replaces the old
				// binding.
				Binding b = CopyBinding(be.ParentBinding);

				var valRule = new NumericalTextValidationRule();
				valRule.ValidationFailed += this.Rule_ValidationFailed;
				valRule.ValidationSuccess += this.Rule_ValidationSuccess;

				// The rule is added to a copy of the Binding object that only this element uses.
				b.ValidationRules.Add(valRule);
				this.SetBinding(TextProperty, b);

				_hasValidationRule = true;
			}
		}

		/// <summary>
		/// Builds a new Binding with the same settings, source and validation rules as source, so
		/// rules can be added without touching the original.
		/// </summary>
		private static Binding CopyBinding(Binding source)
		{
			var copy = new Binding
			{
				Path = source.Path,
				XPath = source.XPath,
				Mode = source.Mode,
				UpdateSourceTrigger = source.UpdateSourceTrigger,
				Converter = source.Converter,
				ConverterParameter = source.ConverterParameter,
				ConverterCulture = source.ConverterCulture,
				StringFormat = source.StringFormat,
				FallbackValue = source.FallbackValue,
				TargetNullValue = source.TargetNullValue,
				Delay = source.Delay,
				BindingGroupName = source.BindingGroupName,
				BindsDirectlyToSource = source.BindsDirectlyToSource,
				IsAsync = source.IsAsync,
				AsyncState = source.AsyncState,
				NotifyOnSourceUpdated = source.NotifyOnSourceUpdated,
				NotifyOnTargetUpdated = source.NotifyOnTargetUpdated,
				NotifyOnValidationError = source.NotifyOnValidationError,
				ValidatesOnDataErrors = source.ValidatesOnDataErrors,
				ValidatesOnExceptions = source.ValidatesOnExceptions,
				ValidatesOnNotifyDataErrors = source.ValidatesOnNotifyDataErrors,
				UpdateSourceExceptionFilter = source.UpdateSourceExceptionFilter
			};

			// A Binding throws if more than one of ElementName, RelativeSource and Source is set,
			// so only the first non-null one is copied, checked in this order.
			if (source.ElementName != null) { copy.ElementName = source.ElementName; }
			else if (source.RelativeSource != null) { copy.RelativeSource = source.RelativeSource; }
			else if (source.Source != null) { copy.Source = source.Source; }

			// Rules are added by reference, so the copy and the original share the same rule
			// objects.
			foreach (var rule in source.ValidationRules)
			{
				copy.ValidationRules.Add(rule);
			}

			return copy;
		}

		/// <summary>
		/// Both handlers go through the IsTextValid setter, so each validation result raises
		/// IsTextValidChanged, even when the value doesn't change.
		/// </summary>
		private void Rule_ValidationFailed(object? sender, EventArgs e)
		{
			IsTextValid = false;
		}

		private void Rule_ValidationSuccess(object? sender, EventArgs e)
		{
			IsTextValid = true;
		}

		public bool SelectAllOnDoubleClick
		{
			get
			{
				return (bool)GetValue(SelectAllOnDoubleClickProperty);
			}
			set
			{
				SetValue(SelectAllOnDoubleClickProperty, value);
			}
		}

		public bool SelectAllOnKeyboardFocus
		{
			get
			{
				return (bool)GetValue(SelectAllOnKeyboardFocusProperty);
			}
			set
			{
				SetValue(SelectAllOnKeyboardFocusProperty, value);
			}
		}

		public Key UpdateTextBindingSourceOnKey
		{
			get
			{
				return (Key)GetValue(UpdateTextBindingSourceOnKeyProperty);
			}
			set
			{
				SetValue(UpdateTextBindingSourceOnKeyProperty, value);
			}
		}

		public bool OnlyAllowNumbers
		{
			get { return (bool)GetValue(OnlyAllowNumbersProperty); }
			set { SetValue(OnlyAllowNumbersProperty, value); }
		}

		/// <summary>
		/// Explicit interface event that forwards to the element's own Unloaded event, so handlers
		/// added through ITextValidTextBox attach there.
		/// </summary>
		event RoutedEventHandler ITextValidTextBox.Unloaded
		{
			add { this.Unloaded += value; }
			remove { this.Unloaded -= value; }
		}
	}
}
