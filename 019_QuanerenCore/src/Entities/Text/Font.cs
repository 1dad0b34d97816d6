/*
 * Keeps a font's character definitions in a set and looks them up by character. A shared default
 * font is deserialized from an embedded resource on first request and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace Quaneren.Core.Entities.Text
{
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "Font", Namespace = "http://quaneren.com/xml/fonts", IsReference = true)]
    public sealed class Font
    {
        /// <summary>
        /// The data contract serializer fills this private field directly without running the
        /// constructor, so the deserialized default font skips the duplicate check below.
        /// </summary>
        [DataMember(Name = "Characters")]
        private HashSet<FontCharacter> _characters;
        public IEnumerable<FontCharacter> Characters { get { return _characters; } }

        private static Font _defaultFont;
        /// <summary>
        /// This returns the simple font used for adding mold text.
        /// This font is built by an application and packed into the bin
        /// directory as a resource. 
        /// </summary>
        public static Font GetDefault()
        {
            if (_defaultFont is null)
            {
                var serializer = new DataContractSerializer(typeof(Font));

                // The resource bytes are wrapped in a memory stream because ReadObject takes a
                // stream.
                using (var stream = new MemoryStream(Resources.DefaultFont))
                {
                    _defaultFont = (Font)serializer.ReadObject(stream);
                }
            }
            return _defaultFont;
        }

        public Font(ISet<FontCharacter> characters)
        {
            _characters = new HashSet<FontCharacter>();
            foreach (var character in characters)
            {
                // Add returns false when an equal character is already present, so duplicates
                // throw instead of being silently dropped.
                if (!_characters.Add(character))
                {
                    Debugger.Break();
                    throw new ArgumentException("Duplicate character definition found in character set", nameof(characters));
                }
            }
        }

        public FontCharacter GetCharacter(char c)
        {
            // Scans the set linearly and returns the default value when nothing matches.
            return _characters.FirstOrDefault(entry => entry.Character == c);
        }
    }
}
