/*
 * Builds a font from a presentation project's patterns and writes it to a file with
 * DataContractSerializer. WriteFont walks every pattern, skips the ones named "ignore", and has
 * GetChar turn each name, split on spaces, into its character. The non-Reference continuous
 * entities of each kept pattern are cloned in Order and shifted by half the pattern's width and
 * height. They are then stored with that size as a FontCharacter, and all of these form the Font
 * that is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Text;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.TextFont
{
    public class FontExport
    {
        /// <summary>
        /// GetChar accepts codes from 32 to 511 inclusive, and 32 is also the only code allowed
        /// with a short character part.
        /// </summary>
        private const int AsciiTableBegin = 32;

        private const int Space = 32;

        private const int UnicodeTableEnd = 511;

        private string _filePath;

        private PresentationProject _projectExport;

        public FontExport(string filePath, PresentationProject project)
        {
            _filePath = filePath;

            _projectExport = project;
        }

        /// <summary>
        /// Parse the pattern into a list of font characters.
        /// </summary>
        public void WriteFont()
        {
            HashSet<FontCharacter> fontChars = new HashSet<FontCharacter>();

            foreach (var pattern in _projectExport.Patterns)
            {
                string strPattern = pattern.Name;
                if (strPattern.Equals("ignore"))
                {
                    continue;
                }

                string[] strPatternSplit = strPattern.Split(' ');

                // GetChar throws on a malformed name, so one bad pattern stops the whole export
                // before anything is written.
                char asciiChar = GetChar(strPatternSplit);

                //if there was no ascii character, this can't be a font
                if (asciiChar == 0)
                {
                    continue;
                }

                double height = pattern.GetBounds().Height;
                double width = pattern.GetBounds().Width;

                var entities = pattern.Entities;
                List<Entity> createdEntities = new List<Entity>();
                Point2d translatePoint = new Point2d(width / 2, height / 2);
                Transform2d trans = new Transform2d();
                trans.Translate(translatePoint);

                foreach (ContinuousEntity currEnt in entities.ContinuousEntities.Where(e => e.Layer.Name != "Reference").OrderBy(e => e.Order))
                {
                    var clone = currEnt.Clone();
                    clone.Transform(trans);

                    createdEntities.Add(clone);
                }

                // Adding to a HashSet ignores a character equal to one already held.
                fontChars.Add(new FontCharacter(asciiChar, width, height, createdEntities));
            }

            Font font = new Font(fontChars);

            // FileMode.Create creates the file or truncates an existing one, and FileShare.None
            // keeps others from opening it during the write.
            var outResult = FileUtilities.CallabexOpenStream(_filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);

            using (var outStream = outResult.Stream)
            {
                DataContractSerializer ser = new DataContractSerializer(font.GetType());

                ser.WriteObject(outStream, font);
            }
        }

        /// <summary>
        /// Given a pattern name, finds the character to represent the given pattern.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private char GetChar(string[] str)
        {
            int hex;

            // Substring(2) skips the first two characters of the first token and parses the rest
            // as hex; for the name "0x41 'A'" the tokens are "0x41" and "'A'", so hex is 65.
            if (!Int32.TryParse(str[0].Substring(2), System.Globalization.NumberStyles.HexNumber, new System.Globalization.NumberFormatInfo(), out hex))
            {
                throw new ArgumentException("Hex number part of pattern string invalid in str[0]", "str");
            }
            else if (str[1].Length < 3)
            {
                //if the character is a space, return one, if not throw an exception.
                if (Space == hex)
                {
                    // A space name such as "0x20 ' '" splits into "0x20", "'" and "'", which
                    // leaves a second token of length 1; only hex 32 gets through this branch.
                    return ' ';
                }
                else
                {
                    throw new ArgumentException("character part of pattern string invalid in str[1]", "str");
                }
            }
            else if (hex >= AsciiTableBegin && hex <= UnicodeTableEnd)
            {
                // The character is read from index 1, between the quotes, so "'A'" yields 'A'.
                return str[1].ToCharArray()[1];
            }
            else
            {
                throw new ArgumentException("Hex number part of pattern string is outside of legal range in str[0]", "str");
            }
        }
    }
}
