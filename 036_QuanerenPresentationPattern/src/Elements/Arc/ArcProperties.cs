using System.Reflection;
using Quaneren.Core.Entities;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	/// <summary>
	/// Presents access to the properties of an arc within a graphical viewport.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ArcProperties : ElementProperties
	{
		//==========================================================================================
		// Constructors
		//==========================================================================================

		/// <summary>
		/// Initializes an instance of the <see cref="ArcProperties"/> class with the specified
		/// <paramref name="editor">editor</paramref> and <paramref name="entity">arc</paramref>.
		/// </summary>
		/// <param name="editor">
		/// The model or object that contains the viewports to which the object specified by
		/// <paramref name="entity"/> is to be rendered.
		/// </param>
		/// <param name="entity">The arc entity to be rendered.</param>
		public ArcProperties(IEditor editor, Entity entity)
			: base(editor, entity)
		{
			// The geometry editor is created for the same editor and entity as the base
			// properties, so it throws unless the entity is an arc.
			Geometry = new ArcGeometry(editor, entity);
		}

		//==========================================================================================
		// Properties
		//==========================================================================================

		/// <inheritdoc />
		public override string Header => Resources.ArcPropertiesLabel;

		/// <inheritdoc />
		public override string ImageName => "Arc";

		/// <inheritdoc />
		public override ElementGeometry Geometry { get; }
	}
}
