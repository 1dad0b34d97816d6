using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements
{
	/// <summary>
	/// Consolidated properties for multiple discrete elements.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ConsolidatedDiscreteProperties : ConsolidatedElementProperties
	{
		#region constructors ============================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="ConsolidatedDiscreteProperties"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="entities">The entities to consolidate.</param>
		public ConsolidatedDiscreteProperties(IEditor editor, List<Entity> entities)
			: base(editor, entities)
		{
			// The same list goes to the base and to the geometry; the geometry casts every entry
			// to DiscreteEntity, so a list holding any other entity type throws here.
			Geometry = new ConsolidatedDiscreteGeometry(editor, entities);
		}

		#endregion ======================================================================

		#region properties ==============================================================

		/// <summary>
		/// Gets the header text for the property collection.
		/// </summary>
		/// <value>The header text.</value>
		public override string Header => Resources.ElementProperties;

		/// <summary>
		/// Gets the name of the image for the property collection.
		/// </summary>
		/// <value>The name of the image.</value>
		public override string ImageName => "Editor";

		/// <summary>
		/// Gets the consolidated element geometry data.
		/// </summary>
		/// <value>The element geometry.</value>
		public override ConsolidatedElementGeometry Geometry { get; }

		#endregion ======================================================================
	}
}
