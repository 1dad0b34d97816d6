using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DragDropFramework;

namespace Workflow.Behaviors
{
	/// <summary>
	/// Helper class to allow dragging multiple ( selected ) items.
	/// </summary>
	abstract class DragDropSelectedItems<T, TItem> : Behavior<T>
		where T : FrameworkElement
		where TItem : FrameworkElement
	{
		/// <summary>
		/// Looked up among the behaviors on the same element. It stays null while no
		/// DragDropStarter is attached.
		/// </summary>
		private DragDropStarter _dragAndDrop;

		/// <summary>
		/// Check if the item is selected.
		/// </summary>
		/// <param name="item">The item.</param>
		protected abstract bool IsItemSelected( TItem item );

		/// <summary>
		/// Gets the selected items.
		/// </summary>
		protected abstract IList GetSelectedItems();

		/// <summary>
		/// Called when behavior is attached.
		/// </summary>
		protected override void OnAttached()
		{
			this.AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
			this.AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
			// The starter behavior may not be attached yet at this point, so
			// CheckDragAndDropAttached tries again when a drag begins.
			TryAttachDragAndDrop();
		}

		/// <summary>
		/// Called when behavior is detatching.
		/// </summary>
		protected override void OnDetaching()
		{
			this.AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
			this.AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
		}

		private void AssociatedObject_PreviewMouseMove( object sender, MouseEventArgs e )
		{
			// This code handles item ENTER control.
			this.AssociatedObject.Focus();

			// Any state other than a plain left press ends here. The starter is enabled only when
			// the button is up over an item; otherwise it is disabled.
			if( IsValidInputStatus( e, MouseButtonState.Pressed ) == false ) {
				// Enable drag-op if mouse button is released and over item.
				bool enableDragAndDrop = false;
				if ( IsValidInputStatus( e, MouseButtonState.Released ) && ( GetItem( e.OriginalSource as FrameworkElement ) != null ) ) {
					enableDragAndDrop = true;
				}

				if ( _dragAndDrop != null ) {
					_dragAndDrop.IsEnabled = enableDragAndDrop;
				}

				return;
			}

			var item = GetItem( e.OriginalSource as FrameworkElement );
			if( item == null ) {
				// Disable drag and drop since mouse moved outside items...
				if( _dragAndDrop != null ) {
					_dragAndDrop.IsEnabled = false;
				}
				return;
			}

			// A drag starts only from an item that is already selected. Pressing on an unselected
			// item leaves normal selection to the control.
			if( IsItemSelected( item ) && CheckDragAndDropAttached() ) {
				_dragAndDrop.IsEnabled = true;
				_dragAndDrop.StartDragAndDrop();
			}
		}

		private void AssociatedObject_PreviewMouseDown( object sender, MouseButtonEventArgs e )
		{
			// This code handles item SELECT.
			if( IsValidInputStatus( e, MouseButtonState.Pressed ) == false ) {
				return;
			}

			var item = GetItem( e.OriginalSource as FrameworkElement );
			if( item == null ) {
				return;
			}

			var items = GetSelectedItems();
			if( items == null ) {
				return;
			}

			if( IsItemSelected( item ) && items.Count > 1 ) {
				// Prevent de-select of other selections if move occurs.
				e.Handled = true;
			}

			// The starter may have been enabled by an earlier hover over an item, so the drag can
			// start on the press itself.
			if( _dragAndDrop != null && _dragAndDrop.IsEnabled ) {
				_dragAndDrop.StartDragAndDrop();
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <param name="source">The source.</param>
		protected TItem GetItem( FrameworkElement source )
		{
			// A null source gives null instead of searching ancestors.
			return source == null ? default( TItem ) : VisualContentHelper.FindAncestor<TItem>( source );
		}

		private bool CheckDragAndDropAttached()
		{
			if( _dragAndDrop != null ) {
				return true;
			} else {
				return TryAttachDragAndDrop();
			}
		}

		private bool TryAttachDragAndDrop()
		{
			// SingleOrDefault throws when more than one DragDropStarter is attached to the
			// element.
			var dragAndDrop =
				Interaction.GetBehaviors( this.AssociatedObject )?.OfType<DragDropStarter>().SingleOrDefault();
			if( dragAndDrop == null ) {
				return false;
			}

			_dragAndDrop = dragAndDrop;
			return true;
		}

		private static bool IsValidInputStatus( MouseEventArgs e, MouseButtonState requiredState )
		{
			// Holding Ctrl or Shift means a multi-select gesture, so both the selection and the
			// drag handling skip the event.
			return ( e.LeftButton == requiredState ) && ( Keyboard.IsKeyDown( Key.LeftCtrl ) == false ) &&
				   ( Keyboard.IsKeyDown( Key.RightCtrl ) == false) && ( Keyboard.IsKeyDown( Key.LeftShift ) == false )
				   && ( Keyboard.IsKeyDown( Key.RightShift ) == false );
		}
	}
}
