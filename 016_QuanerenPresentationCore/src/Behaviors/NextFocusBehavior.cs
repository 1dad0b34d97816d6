using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// Replaces Tab navigation for the element with explicit targets: Tab moves to NextElement and
	/// Shift+Tab moves to PreviousElement.
	/// </summary>
	public class NextFocusBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty NextElementProperty =
			DependencyProperty.Register("NextElement", typeof(FrameworkElement), typeof(NextFocusBehavior), new PropertyMetadata(default(FrameworkElement)));

		public static readonly DependencyProperty PreviousElementProperty =
			DependencyProperty.Register("PreviousElement", typeof(FrameworkElement), typeof(NextFocusBehavior), new PropertyMetadata(default(FrameworkElement)));

		public static readonly DependencyProperty IsStartElementProperty =
			DependencyProperty.Register("IsStartElement", typeof(bool), typeof(NextFocusBehavior), new PropertyMetadata(default(bool)));

		private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Tab)
			{
				return;
			}

			// Marked handled so WPF's own Tab traversal does not also move focus.
			e.Handled = true;

			// Deferred so focus moves after the key event has finished routing. The Shift state is
			// read at that later time, not taken from the event.
			Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
				{
					// A null target leaves focus where it is, so an unset end of the chain stops
					// Tab there.
					PreviousElement?.Focus();
				}
				else
				{
					NextElement?.Focus();
				}
			}));
		}

		/// <summary>
		///     Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <remarks> Override this to hook up functionality to the AssociatedObject. </remarks>
		protected override void OnAttached()
		{
			base.OnAttached();

			// Only the start element stays a tab stop, so ordinary Tab enters the chain there.
			// IsStartElement is read once here, and changing it later does not alter IsTabStop.
			if (AssociatedObject is Control associatedControl &&
				(!IsStartElement))
			{
				associatedControl.IsTabStop = false;
			}

			AssociatedObject.KeyDown += AssociatedObject_KeyDown;
		}

		/// <summary>
		///     Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
		/// </summary>
		/// <remarks> Override this to unhook functionality from the AssociatedObject. </remarks>
		protected override void OnDetaching()
		{
			AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
			base.OnDetaching();
		}

		public FrameworkElement NextElement
		{
			get { return (FrameworkElement)GetValue(NextElementProperty); }
			set { SetValue(NextElementProperty, value); }
		}

		public FrameworkElement PreviousElement
		{
			get { return (FrameworkElement)GetValue(PreviousElementProperty); }
			set { SetValue(PreviousElementProperty, value); }
		}

		public bool IsStartElement
		{
			get { return (bool)GetValue(IsStartElementProperty); }
			set { SetValue(IsStartElementProperty, value); }
		}
	}
}
