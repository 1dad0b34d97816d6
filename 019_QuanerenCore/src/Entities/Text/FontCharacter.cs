using System.Collections.Generic;

using System.Runtime.Serialization;

namespace Quaneren.Core.Entities.Text
{
	/// <summary>
	/// A single character definition.
	/// </summary>
	[DataContract(Name = "Character", Namespace = "http://quaneren.com/xml/fonts", IsReference = true)]
	[System.Reflection.Obfuscation(Exclude = true)]
	[System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
	public sealed class FontCharacter
	{
		/// <summary>
		/// Fields are readonly and serialized directly, so deserialization restores them without a
		/// constructor or setters.
		/// </summary>
		[DataMember(Name = "Character")]
		private readonly char _character;
		[DataMember(Name = "Height")]
		private readonly double _height;
		[DataMember(Name = "Width")]
		private readonly double _width;

		/// <summary>
		/// The list is owned by this instance; it is filled from a copy of the constructor
		/// argument, so later changes to the caller's collection do not show here.
		/// </summary>
		[DataMember(Name = "Entities")]
		private readonly List<Entity> _entities;

		/// <summary>
		/// Gets the character.
		/// </summary>
		/// <value>The character.</value>
		public char Character
		{
			get { return _character; }
		}

		/// <summary>
		/// Gets the height of this instance.
		/// </summary>
		/// <value>The height.</value>
		public double Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Gets the width of this instance.
		/// </summary>
		/// <value>The width.</value>
		public double Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Gets the entities.
		/// </summary>
		/// <value>The entities.</value>
		public IEnumerable<Entity> Entities
		{
			get { return _entities; }
		}

		/// <summary>Initializes a new instance of the <see cref="FontCharacter"/> class.</summary>
		/// <param name="character">The character.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="entities">The entities.</param>
		public FontCharacter(char character, double width, double height, IEnumerable<Entity> entities)
		{
			_character = character;
			_width = width;
			_height = height;
			// Copies the sequence once; a null sequence throws here rather than producing a
			// character without entities.
			_entities = new List<Entity>(entities);
		}

		/// <summary>
		/// Used by the DebuggerDisplay attribute; for example 'A' of width 0.5 and height 1 shows
		/// as "Character A: width: 0.5, height: 1".
		/// </summary>
		public string DebuggerDisplay
		{
			get { return string.Format("Character {0}: width: {1}, height: {2}", Character, Width, Height); }
		}
	}
}
