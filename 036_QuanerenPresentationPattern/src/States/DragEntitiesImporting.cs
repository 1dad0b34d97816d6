/*
 * Cancelable, continuously rendered, mouse-captured state for dragging imported entities. It holds
 * the source file name, the entities and a bitmap description that is drawn at a fixed opacity.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.States
{
	public sealed class DragEntitiesImporting : CancelableState, IContinuousRenderState, IMouseCapturedState
	{
		public DragEntitiesImporting(string fileName, ReadOnlyCollection<Entity> entities, BitmapDescription bitmapDescription, System.Action cancelAction) : base(cancelAction)
		{
			FileName = fileName;
			// Entities and the bitmap description must be non-null; the file name is not checked
			// and may be null.
			Entities = entities ?? throw new ArgumentNullException(nameof(entities));
			BitmapDescription = bitmapDescription ?? throw new ArgumentNullException(nameof(bitmapDescription));
			
            // Sets the caller's bitmap description to 0.75 opacity; the object is not copied, so
            // the change is visible wherever it is shared.
            BitmapDescription.Opacity = Opacity;
        }

		public string FileName { get; }

		public ReadOnlyCollection<Entity> Entities { get; }

		/// <summary>
		/// This property is settable, so a description assigned later does not receive the opacity
		/// that the constructor applied.
		/// </summary>
		public BitmapDescription BitmapDescription { get; set; }

        #region IMouseCapturedState

        /// <summary>
        /// While the mouse is captured, the cursor is the four-way SizeAll arrow.
        /// </summary>
        public object RecaptureCursor => Cursors.SizeAll;

        public float Opacity => 0.75f;

        #endregion
    }
}
