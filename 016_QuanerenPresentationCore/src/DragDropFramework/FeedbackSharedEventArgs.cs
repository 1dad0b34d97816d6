/*
 * Event data for a pending drop: the payload, its runtime type, the allowed effects and an
 * optional group name; a null payload throws.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.DragDropFramework
{
	public class FeedbackSharedEventArgs : DragDropServiceEventArgs
	{
		private readonly object _dropData;

		private readonly Type _dropDataType;

		private readonly DragDropEffects _effects;

		public FeedbackSharedEventArgs(object dropData, DragDropEffects effects, object groupName = null)
			: base(groupName)
		{
			if (dropData == null)
			{
				throw new NullReferenceException("A required dependency was null.");
			}
			_dropData = dropData;
			// Stores the exact runtime type, so an equality test on it treats a derived class as
			// different from its base.
			_dropDataType = dropData.GetType();
			_effects = effects;
		}

		public object DropData
		{
			get { return _dropData; }
		}

		public Type DropDataType
		{
			get { return _dropDataType; }
		}

		public DragDropEffects Effects
		{
			get { return _effects; }
		}
	}
}
