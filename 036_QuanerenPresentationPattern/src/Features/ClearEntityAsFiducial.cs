/*
 * A command that takes the fiducial marking off selected entities that carry the fiducial layer.
 * It replaces each one with a non-fiducial copy in a single undoable replacement. CanExecute gates
 * Execute and raises CanExecuteChanged only when its result flips, so Execute checks it again
 * before reading the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Features
{
	public class ClearEntityAsFiducial : Feature
	{
		public ClearEntityAsFiducial(IEditor editor)
			: base(editor)
		{
		}

		public IEnumerable<Entity> GetEntities()
		{
			// Both real and virtual selections count; only entities that pass HasFiducialLayer are
			// kept.
			return EntityVisuals.GetRealOrVirtualSelectedInteractive().Where(FiducialLayer.HasFiducialLayer);		
		}

		public override bool CanExecute()
		{
			var canExecute = IsIdle && GetEntities().Any();

			// LastCanExecuteState remembers the previous result, so listeners hear about changes
			// only, not about every poll.
			if (canExecute != LastCanExecuteState)
			{
				LastCanExecuteState = canExecute;
				CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return canExecute;
		}

		public override event EventHandler CanExecuteChanged;

		public override object Execute()
		{
			if (!CanExecute())
				return null;

			var oldEntities = GetEntities().ToList();
			if(oldEntities.Count == 0 && !EntityVisuals.SelectedInteractive.Any())
				oldEntities = EntityVisuals.Interactive.Where(FiducialLayer.HasFiducialLayer).ToList();

			// Passing false to SetEntityAsFiducial gives the non-fiducial replacement; newEntities
			// lines up index for index with oldEntities.
			var newEntities = oldEntities.Select(e => FiducialLayer.SetEntityAsFiducial(e, false)).ToList();

			if (newEntities.Count == 0)
				return null;

			// Old and new lists go in matching order with one report, so one undo restores every
			// entity together.
			ReplaceEntities(oldEntities.AsReadOnly(), newEntities.AsReadOnly(), new ClearEntityAsFiducialReport(oldEntities, newEntities));
			
			return null;
		}
	}
}
