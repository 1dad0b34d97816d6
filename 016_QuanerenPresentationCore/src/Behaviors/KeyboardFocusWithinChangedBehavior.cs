/*
 * Runs a bound command whenever keyboard focus enters or leaves the attached element, passing the
 * change arguments as the command parameter.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class KeyboardFocusWithinChangedBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(KeyboardFocusWithinChangedBehavior), new PropertyMetadata(default(ICommand)));

		private void AssociatedObject_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The same DependencyPropertyChangedEventArgs goes to CanExecute and Execute, so a
			// command can read NewValue to tell focus arriving (true) from leaving (false).
			if (Command == null || !Command.CanExecute(e))
			{
				return;
			}

			Command.Execute(e);
		}

		/// <summary>Called after the behavior is attached to an AssociatedObject.</summary>
		/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.IsKeyboardFocusWithinChanged += AssociatedObject_IsKeyboardFocusWithinChanged;
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
	}
}
