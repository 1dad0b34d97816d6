/*
 * Defines two method attributes, repeatable on one method, that each carry a name.
 * UISetBindingAttribute also resolves an ICommand by reading a static property through reflection
 * on every access. UISetCommandAttribute holds only the name.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace Quaneren.UI.Wpf
{
	[AttributeUsage (AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	public sealed class UISetBindingAttribute : Attribute
	{
		private Type _commandSource;
		private string _sourceName;
		
		/// <summary>
		/// The property looked up on commandSource has the same name as Name.
		/// </summary>
		public UISetBindingAttribute (string name, Type commandSource) 
			: this (name, commandSource, name)
		{
		}
		
		public UISetBindingAttribute (string name, Type commandSource, string sourceName)
		{
			Name = name;
			_commandSource = commandSource;
			_sourceName = sourceName;
		}
		
		public string Name {
			get;
			private set;
		}
		
		public ICommand Command {
			get {
				// GetProperty(string) finds only public properties. A null target in GetValue
				// reads a static property. If no such property exists, info is null and the next
				// line throws.
				PropertyInfo info = _commandSource.GetProperty (_sourceName);
				
				return (ICommand)info.GetValue (null, null);
			}
		}
	}

	[AttributeUsage (AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	public sealed class UISetCommandAttribute : Attribute
	{		
		public UISetCommandAttribute (string name)
		{
			Name = name;
		}
		
		public string Name {
			get;
			private set;
		}
	}
}
