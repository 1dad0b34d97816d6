/*
 * Abstract command that a tool host can test, execute or preview, and that raises
 * CanExecuteChanged through OnCanExecuteChanged.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Collections.Generic;

	using Quaneren.Core.Entities;
	using Quaneren.Presentation.Core.PatternEditing.DataSources;
	using Quaneren.Presentation.Core.VisualModel;

	public abstract class Command
	{
		protected bool CanExecuteStatus;

		public abstract bool CanExecute(IToolHost host);
		public abstract object Execute(IToolHost host);
		public abstract IEnumerable<EntityVisual> Preview(IToolHost host);

		public abstract string Name { get; }
		public abstract string Description { get; }

		/// <summary>
		/// The state must be a HostSource. The entity replaces that source's visual in its host.
		/// </summary>
		protected virtual void AddToHost(object state, Entity entity)
		{
			var hostSource = (HostSource)state;
			hostSource.Host.ReplaceVisual(hostSource.Visual, entity, true);
		}

		public event EventHandler CanExecuteChanged;

		protected virtual void OnCanExecuteChanged()
		{
			var handler = this.CanExecuteChanged;

			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}
	}
}
