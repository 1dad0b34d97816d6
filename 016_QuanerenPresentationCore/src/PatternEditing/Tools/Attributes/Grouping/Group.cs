using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Grouping
{
	/// <summary>
	/// Group command.
	/// </summary>
	public class Group : Command
	{
		#region Methods



		/// <summary>
		/// Checks if the command can execute given a host.
		/// </summary>
		/// <param name="host"><see cref="IToolHost"/> to inspect.</param>
		/// <returns>'true' if the command can execute, 'false' if otherwise.</returns>
		public override bool CanExecute(IToolHost host)
		{
			EntityVisual[] selected = host.Visuals.SelectedInteractable.ToArray();

			// Grouping needs at least two selected items.
			if (selected.Length < 2)
			{
				if (this.CanExecuteStatus)
				{
					this.CanExecuteStatus = false;
					this.OnCanExecuteChanged();
				}

				return false;
			}

			// Only the first item's group layer is checked: if every selected item already shares
			// it, grouping would do nothing, so the command is disabled.
			if (selected[0].Entity.SecondaryLayers.Any(Group.IsGroupLayer))
			{
				Quaneren.Core.Layer layer = selected[0].Entity.SecondaryLayers.First(Group.IsGroupLayer);

				if (selected.All(v => v.Entity.SecondaryLayers.Contains(layer)))
				{
					if (this.CanExecuteStatus)
					{
						this.CanExecuteStatus = false;
						this.OnCanExecuteChanged();
					}

					return false;
				}
			}

			if (!this.CanExecuteStatus)
			{
				this.CanExecuteStatus = true;
				this.OnCanExecuteChanged();
			}

			return true;
		}



		private static bool IsNonGroupLayer([NotNull] Quaneren.Core.Layer layer)
		{
			// An exact type test, so layers of derived types count as non-group layers here;
			// Ungroup uses "is", which also matches subclasses.
			return layer.GetType() != typeof(Layer);
		}



		private static bool IsGroupLayer([NotNull] Quaneren.Core.Layer layer)
		{
			return layer.GetType() == typeof(Layer);
		}



		private static Entity MakeEntity([NotNull] object state)
		{
			LayerHostSource source = (LayerHostSource)state;
			Entity entity = source.Visual.Entity;

			// Any earlier group layer is removed first, so an entity belongs to at most one group
			// after this.
			List<Quaneren.Core.Layer> secondaryLayers = entity.SecondaryLayers.Where(Group.IsNonGroupLayer).ToList();

			secondaryLayers.Add(source.Layer);

			return entity.With(null, secondaryLayers.AsReadOnly());
		}



		/// <summary>
		/// Executes the command given a host.
		/// </summary>
		/// <param name="host"><see cref="IToolHost"/> to execute within.</param>
		/// <returns>The result of the command, if any.</returns>
		public override object Execute(IToolHost host)
		{
			// One new layer is shared by all sources, and that shared layer is what makes the
			// items one group; it is returned to the caller.
			Layer groupLayer = new Layer();
			LayerHostSource[] sources = host.Visuals.SelectedInteractable.Select(v => new LayerHostSource(v, host, groupLayer)).ToArray();

			// All replacements between Record and Stop form one undo step.
			host.UndoRedo.Record();

			foreach (LayerHostSource source in sources)
				host.PatternManager.Replace(source.Visual.Entity, source, Group.MakeEntity, AddToHost);

			host.UndoRedo.Stop(Resources.GroupToolUndoHeader);

			return groupLayer;
		}



		/// <summary>
		/// Creates an entity visual preview.
		/// </summary>
		/// <param name="host"><see cref="IToolHost"/> to preview within.</param>
		/// <returns>The entity visual preview.</returns>
		/// <exception cref="NotImplementedException">Unimplemented method.</exception>
		public override IEnumerable<EntityVisual> Preview(IToolHost host)
		{
			throw new NotImplementedException();
		}



		#endregion
		#region Properties



		/// <summary>
		/// Gets the name.
		/// </summary>
		public override string Name
		{
			get
			{
				return Resources.GroupTool;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.GroupToolDescription;
			}
		}



		#endregion
	}
}
