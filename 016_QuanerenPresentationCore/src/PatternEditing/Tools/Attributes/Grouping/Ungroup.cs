using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
	/// Ungroup command.
	/// </summary>
	public class Ungroup : Command
	{
		#region Methods



		/// <summary>
		/// Checks if the command can execute given a host.
		/// </summary>
		/// <param name="host"><see cref="IToolHost"/> to inspect.</param>
		/// <returns>'true' if the command can execute, 'false' if otherwise.</returns>
		public override bool CanExecute(IToolHost host)
		{
			// Enabled if any selected item carries a group layer.
			bool value = host.Visuals.SelectedInteractable.Any(v => v.Entity.SecondaryLayers.Any(l => l is Layer));

			if (value != this.CanExecuteStatus)
			{
				this.CanExecuteStatus = value;
				this.OnCanExecuteChanged();
			}

			return value;
		}



		[UsedImplicitly]
		private static bool IsNonGroupLayer(Quaneren.Core.Layer layer)
		{
			return !(layer is Layer);
		}



		private static Entity MakeEntity([NotNull] object state)
		{
			LayerHostSource source = (LayerHostSource)state;
			Entity entity = source.Visual.Entity;

			// Removes every group layer and keeps the rest in their order.
			ReadOnlyCollection<Quaneren.Core.Layer> secondaryLayers = entity.SecondaryLayers.Where(Ungroup.IsNonGroupLayer).ToList().AsReadOnly();

			return entity.With(null, secondaryLayers);
		}



		/// <summary>
		/// Executes the command given a host.
		/// </summary>
		/// <param name="host"><see cref="IToolHost"/> to execute within.</param>
		/// <returns>The result of the command, if any.</returns>
		public override object Execute(IToolHost host)
		{
			// No layer is passed, since ungrouping only removes layers; unselected members of the
			// same group keep their layer.
			LayerHostSource[] sources = host.Visuals.SelectedInteractable.Select(v => new LayerHostSource(v, host, null)).ToArray();

			host.UndoRedo.Record();

			foreach (LayerHostSource source in sources)
				host.PatternManager.Replace(source.Visual.Entity, source, Ungroup.MakeEntity, AddToHost);

			host.UndoRedo.Stop(Resources.UngroupToolUndoHeader);

			return null;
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
				return Resources.UngroupTool;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.UngroupToolDescription;
			}
		}



		#endregion
	}
}
