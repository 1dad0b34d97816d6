/*
 * Finds commands by reflection and creates one instance of each Command subclass that has a public
 * parameterless constructor, from this assembly and from the given assemblies. Calls are then
 * routed by exact runtime type. The visuals each preview produces are stored per type so that
 * ClearPreview can remove them from the host later.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;

	using Quaneren.Presentation.Core.VisualModel;

	public class CommandManager
	{
		private readonly ReadOnlyCollection<Command> _commands;
		private readonly Dictionary<Type, ReadOnlyCollection<EntityVisual>> _previews = new Dictionary<Type, ReadOnlyCollection<EntityVisual>>();

		public CommandManager(params Assembly[] assemblies)
		{
			var presentationAssembly = Assembly.GetAssembly(typeof(CommandManager));

			// Commands from this assembly come first. GetCommand returns the first match, so if a
			// type is listed twice the earlier instance is used.
			this._commands = GetCommands(presentationAssembly)
				.Concat(assemblies.SelectMany(GetCommands))
				.ToList()
				.AsReadOnly();
		}

		private static bool HasCommandBase(Type type)
		{
			return type.IsSubclassOf(typeof(Command));
		}

		private static IEnumerable<Type> GetCommandTypes(Assembly assembly)
		{
			return assembly.GetTypes().Where(HasCommandBase);
		}

		private static IEnumerable<Command> GetCommands(Assembly assembly)
		{
			foreach (var type in GetCommandTypes(assembly))
			{
				var constructor = type.GetConstructor(Type.EmptyTypes);
				if (constructor != null)
				{
					yield return (Command)constructor.Invoke(null);
				}
			}
		}

		private Command GetCommand(Type type)
		{
			return this._commands.FirstOrDefault(c => c.GetType() == type);
		}

		public bool CanExecute(IToolHost host, Type type)
		{
			var command = this.GetCommand(type);
			return command != null && command.CanExecute(host);
		}

		public object Execute(IToolHost host, Type type)
		{
			var command = this.GetCommand(type);
			return command == null ? null : command.Execute(host);
		}

		/// <summary>
		/// Any earlier preview for this type is removed first, so at most one preview set per type
		/// is held; without this step Dictionary.Add would throw for a type that is already
		/// present. Nothing is stored when the command is missing or cannot execute.
		/// </summary>
		public void Preview(IToolHost host, Type type)
		{
			this.ClearPreview(host, type);

			if (!this.CanExecute(host, type))
			{
				return;
			}

			var command = this.GetCommand(type);
			if (command == null)
			{
				return;
			}

			this._previews.Add(type, command.Preview(host).ToList().AsReadOnly());
		}

		public void ClearPreview(IToolHost host, Type type)
		{
			if (!this._previews.ContainsKey(type))
			{
				return;
			}

			host.RemoveVisuals(this._previews[type]);
			this._previews.Remove(type);
		}
	}
}
