/*
 * A command that either makes the single selected, fiducial-capable entity the master fiducial or
 * demotes the current master to a regular fiducial. Each change is one undoable replacement.
 * Execute finds the current master among all interactive fiducial entities, inspects the
 * selection, and switches on the selection count to demote, transfer, promote or do nothing.
 * CanExecute gates it and raises CanExecuteChanged only on a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Features
{
	public class SetEntityAsMasterFiducial : Feature
	{
		public SetEntityAsMasterFiducial(IEditor editor)
			: base(editor)
		{
		}

		public override bool CanExecute()
		{
			var selectedEntityCount = EntityVisuals.SelectedInteractive.Count();
			// Enabled when idle and either some master exists, so it can be demoted, or exactly
			// one selected entity can be a fiducial.
			var canExecute = IsIdle && (FiducialLayer.GetFiducialEntities(EntityVisuals.Interactive).Any(FiducialLayer.EntityIsMasterFiducial) ||
			                 (selectedEntityCount == 1 && FiducialLayer.EntityCanBeFiducial(EntityVisuals.SelectedInteractive.First())));

			if (canExecute != LastCanExecuteState)
			{
				LastCanExecuteState = canExecute;
				CanExecuteChanged?.Invoke(this, EventArgs.Empty);
			}

			return canExecute;
		}

		public override event EventHandler CanExecuteChanged;

		private void SwapFromMasterToRegularFiducial(Entity entity)
		{
			// The third argument, false, separates this from promotion, which passes true.
			var newEntity = FiducialLayer.SetEntityAsFiducial(entity, true, false);
			ReplaceEntity(entity, newEntity, new SetEntityAsFiducialReport(new[] {entity}, new[] {newEntity}, false),true);
		}
		
		public override object Execute()
		{
			if (!CanExecute())
				return null;

			var master = FiducialLayer.GetFiducialEntities(EntityVisuals.Interactive).FirstOrDefault(FiducialLayer.EntityIsMasterFiducial);
			var selectedEntity = EntityVisuals.SelectedInteractive.FirstOrDefault();
			var numberOfSelectedEntities = EntityVisuals.SelectedInteractive.Count();
			// isMaster is true only when the selected entity is a fiducial and its circle is the
			// master.
			var isMaster = FiducialLayer.EntityIsFiducial(selectedEntity, out var circle) && FiducialLayer.EntityIsMasterFiducial(circle);

			// For example, no selection with a master demotes it; one selected master demotes it;
			// one non-master with a master transfers the role; one non-master with no master
			// promotes it. One selected master with no master found falls to default and does
			// nothing.
			switch (numberOfSelectedEntities)
			{
				case 0 when master != null:
				case 1 when isMaster && master != null:
					SwapFromMasterToRegularFiducial(master);
					break;
				case 1 when !isMaster && master != null:
				{
					var oldEntities = new List<Entity> {master, selectedEntity};
					var newEntities = new List<Entity> {FiducialLayer.SetEntityAsFiducial(master, true), FiducialLayer.SetEntityAsFiducial(selectedEntity, true, true)};

					// Old master and new master are replaced in one call, so undo restores both
					// together.
					ReplaceEntities(oldEntities.AsReadOnly(), newEntities.AsReadOnly(), new SetEntityAsFiducialReport(oldEntities, newEntities, true));

					break;
				}
				case 1 when !isMaster && master == null:
				{
					var newEntity = FiducialLayer.SetEntityAsFiducial(selectedEntity, true, true);
					ReplaceEntity(selectedEntity, newEntity, new SetEntityAsFiducialReport(new[] { selectedEntity }, new[] { newEntity }, true), true);
					break;
				}

				default:
				{
					// With several entities selected, only an existing master is demoted; nothing
					// is promoted.
					if (numberOfSelectedEntities > 1 && master != null)
						SwapFromMasterToRegularFiducial(master);
					break;
				}
			}

			return null;
		}
	}
}
