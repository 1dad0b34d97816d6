using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// Shows Message in an information box on every click. The click is not marked handled, so
	/// other Click handlers and the button's Command still run.
	/// </summary>
	public class MessageBoxOnButtonClick : Behavior<ButtonBase>
	{
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message", typeof(string), typeof(MessageBoxOnButtonClick), new PropertyMetadata(default(string)));

		private void AssociatedObject_Click(object sender, RoutedEventArgs e)
		{
			UniformMessageBox.ShowInformation(Message);
		}

		/// <summary>Called after the behavior is attached to an AssociatedObject.</summary>
		/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Click += AssociatedObject_Click;
		}

		/// <summary>Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.</summary>
		/// <remarks>Override this to unhook functionality from the AssociatedObject.</remarks>
		protected override void OnDetaching()
		{
			// Unhooked before base detaching, while AssociatedObject is still set.
			AssociatedObject.Click -= AssociatedObject_Click;
			base.OnDetaching();
		}

		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}
	}
}
