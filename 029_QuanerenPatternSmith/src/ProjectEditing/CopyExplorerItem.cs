/*
 * Presents one nested copy as a row in a copy explorer list. Its name, brush, count and left-edge
 * position come from the copy and its source pattern. IsSelected follows the visual's virtual
 * selection through an event subscription, which Cleanup removes. Hovering the row shows or hides
 * the copy's centermark on the canvas, but only while the copy is not selected. A left
 * double-click selects that single copy in the nest editor.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Nesting.Actions;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
	public class CopyExplorerItem : ObservableObject, IMouseNotifications, IDataGridSynchronizationItem
	{
		private bool _isSelected;

		public bool EnableMouseEvents { get; set; } = true;

    public CopyExplorerItem(NestEditor editor, CopyVisual visual, int count)
		{
			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
			Visual = visual ?? throw new ArgumentNullException(nameof(visual));
			// This subscription keeps IsSelected in step with the visual; Cleanup must remove it,
			// or the visual keeps updating a discarded item.
			Visual.IsVirtuallySelectedChanged += Visual_IsVirtuallySelectedChanged;
			Count = count;
			// This is read once here, at the left edge of the copy's bounds, and Position never
			// changes later, even if the copy moves.
			Position = visual.Copy.GetBounds().Min.X;
			Brush = visual.Copy.Source.CopyFillColor.Brush;
		}

		public override void Cleanup()
		{
			Visual.IsVirtuallySelectedChanged -= Visual_IsVirtuallySelectedChanged;
			base.Cleanup();
		}

		public NestEditor Editor { get; }

		public CopyVisual Visual { get; }

		public Pattern Pattern => Visual.Copy.Source;

		public Brush Brush { get; }

		public string Name
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Pattern.Name))
					return Pattern.Name;
				// A null, empty or whitespace-only pattern name shows the placeholder text
				// instead.
				return Resources.NoNameInBrackets;
			}
		}

		public int Count { get; }
    public double Position { get; }
    public bool IsSelected
    {
      get { return _isSelected; }
      set { Set(() => IsSelected, ref _isSelected, value); }
    }

    private void Visual_IsVirtuallySelectedChanged(object sender, EventArgs e)
		{
			IsSelected = Visual.IsVirtuallySelected;
		}
		private void ChangeInteractivePointVisibility(bool isVisible)
		{
			Visual.ShowCentermark(isVisible);
			// With no canvas, the centermark flag still changes, but nothing is redrawn until a
			// later render.
			Visual.Editor.Canvas?.Render();
		}

    public void OnMouseEnter(MouseEventArgs e)
    {
	    // A selected or virtually selected copy keeps its centermark state, so leaving the row
	    // cannot hide a mark that selection controls.
	    if (Visual.IsSelected || Visual.IsVirtuallySelected)
		    return;

      ChangeInteractivePointVisibility(true);
    }

    public void OnMouseLeave(MouseEventArgs e)
    {
	    if (Visual.IsSelected || Visual.IsVirtuallySelected)
		    return;

      ChangeInteractivePointVisibility(false);
    }

    public void OnDoubleClick(MouseButtonEventArgs e)
    {
	    if (e.ChangedButton != MouseButton.Left)
		    return;

	    // The same one-element array feeds both the report and the editor, so the undo text
	    // matches exactly what was selected.
	    var copies = new[] {Visual.Copy};

      var report = SelectCopiesReport.SelectCopies(copies);
      Editor.SelectCopies(copies, report);
    }
  }
}
