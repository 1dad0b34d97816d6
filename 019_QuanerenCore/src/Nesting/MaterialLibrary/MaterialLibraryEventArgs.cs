using System;
using System.Collections.Generic;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	public class MaterialTemplateCloningEventArgs : EventArgs
	{
		private readonly MaterialTemplate _originalTemplate;
		private readonly MaterialTemplate _clonedTemplate;

		public MaterialTemplateCloningEventArgs(MaterialTemplate originalTemplate, MaterialTemplate clonedTemplate)
		{
			// Both templates are required. The debugger break runs only when a debugger is
			// attached.
			if (originalTemplate == null || clonedTemplate == null)
			{
				System.Diagnostics.Debugger.Break();
				// Throws NullReferenceException, not ArgumentNullException, so callers catching
				// either type will see this one.
				throw new NullReferenceException("A required dependency was null.");
			}

			_originalTemplate = originalTemplate;
			_clonedTemplate = clonedTemplate;
		}

		public MaterialTemplate OriginalTemplate => _originalTemplate;
		public MaterialTemplate ClonedTemplate => _clonedTemplate;
	}

	/// <summary>
	/// Either library may be null, for example when a reload fails to load.
	/// </summary>
	public class LibraryChangedEventArgs : EventArgs
	{
		private readonly Library _oldLibrary;
		private readonly Library _newLibrary;

		public LibraryChangedEventArgs(Library oldLibrary, Library newLibrary)
		{
			_oldLibrary = oldLibrary;
			_newLibrary = newLibrary;
		}

		public Library OldLibrary => _oldLibrary;
		public Library NewLibrary => _newLibrary;
	}

	public class MaterialGroupEventArgs : EventArgs
	{
		private readonly MaterialGroup _group;
		private readonly int _index;

		/// <summary>
		/// Constructs a new <see cref="MaterialGroupEventArgs"/> object.
		/// </summary>
		public MaterialGroupEventArgs(MaterialGroup group, int index = -1)
		{
			if (group == null)
				throw new NullReferenceException("A required dependency was null.");

			_group = group;
			_index = index;
		}

		public MaterialGroup Group => _group;
		public int Index => _index;
	}

	public class MaterialTemplateEventArgs : EventArgs
	{
		private readonly MaterialTemplate _template;

		/// <summary>
		/// Constructs a new <see cref="MaterialTemplateEventArgs"/> object.
		/// </summary>
		public MaterialTemplateEventArgs(MaterialTemplate template)
		{
			if (template == null)
			{
				System.Diagnostics.Debugger.Break();
				throw new NullReferenceException("A required dependency was null.");
			}

			_template = template;
		}

		public MaterialTemplate Template => _template;
	}

	public class MaterialTemplateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Constructs a new <see cref="MaterialTemplateChangedEventArgs"/> object.
		/// </summary>
		/// <param name="templates">A dictionary of templates. 
		/// <para>Key --> The original material template.</para>
		/// <para>Value --> The updated material template.</para></param>
		/// <param name="updateTextures"></param>
		public MaterialTemplateChangedEventArgs(IReadOnlyDictionary<MaterialTemplate, MaterialTemplate> templates, bool updateTextures)
		{
			Templates = templates;
			UpdateTextures = updateTextures;
		}

		/// <summary>A dictionary of templates. 
		/// <para>Key --> The original material template.</para>
		/// <para>Value --> The updated material template.</para></summary>
		public IReadOnlyDictionary<MaterialTemplate, MaterialTemplate> Templates { get; }

		/// <summary>Gets whether or not we need to update our textures.</summary>
		public bool UpdateTextures { get; }
	}
}
