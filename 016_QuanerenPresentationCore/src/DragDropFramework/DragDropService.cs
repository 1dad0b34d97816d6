/*
 * Relays drag-and-drop feedback and preview requests to subscribers as events. Each public method
 * hands its arguments to a private helper, which raises the matching event and does nothing when
 * there are no subscribers. A group name travels with every event so listeners can ignore traffic
 * for other groups. The service keeps no drag state of its own.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.DragDropFramework
{
	public class DragDropService
	{
		private static DragDropService _default;

		public static DragDropService Default
		{
			// Created lazily on first access; later reads return the same instance.
			get { return _default ?? (_default = new DragDropService()); }
		}

		public event EventHandler<FeedbackSharedEventArgs> FeedbackShared;

		public event EventHandler<DragDropServiceEventArgs> FeedbackEnded;

		public event EventHandler<DragDropPreviewEventArgs> PreviewChange;

		public event EventHandler<DragDropServiceEventArgs> PreviewClear;

		public event EventHandler<DragDropServiceEventArgs> PreviewUpdate;

		private void OnFeedbackShared(FeedbackSharedEventArgs e)
		{
			EventHandler<FeedbackSharedEventArgs> handler = FeedbackShared;
			if (handler == null) return;
			handler(this, e);
		}

		public void ShareFeedback(object dropData, DragDropEffects effects, object groupName)
		{
			// The args are built before the subscriber check, so a null dropData throws even when
			// nobody listens.
			OnFeedbackShared(new FeedbackSharedEventArgs(dropData, effects, groupName));
		}

		private void OnEndFeedback(object groupName = null)
		{
			EventHandler<DragDropServiceEventArgs> handler = FeedbackEnded;
			if (handler == null) return;
			handler(this, new DragDropServiceEventArgs(groupName));
		}

		public void EndFeedback(object groupName = null)
		{
			OnEndFeedback(groupName);
		}

		private void OnPreviewChange(FrameworkElement element, Point point, object groupName = null)
		{
			EventHandler<DragDropPreviewEventArgs> handler = PreviewChange;
			if (handler == null) return;
			// Preview args are built only when there is a subscriber, so a null element is
			// rejected only then.
			handler(this, new DragDropPreviewEventArgs(element, point, groupName));
		}

		public void ChangePreview(FrameworkElement element, Point point, object groupName = null)
		{
			OnPreviewChange(element, point, groupName);
		}

		private void OnPreviewClear(object groupName = null)
		{
			EventHandler<DragDropServiceEventArgs> handler = PreviewClear;
			if (handler == null) return;
			handler(this, new DragDropServiceEventArgs(groupName));
		}

		public void ClearPreview(object groupName)
		{
			OnPreviewClear(groupName);
		}

		private void OnPreviewUpdate(object groupName = null)
		{
			EventHandler<DragDropServiceEventArgs> handler = PreviewUpdate;
			if (handler == null) return;
			handler(this, new DragDropServiceEventArgs(groupName));
		}

		public void UpdatePreview(object groupName = null)
		{
			OnPreviewUpdate(groupName);
		}
	}
}
