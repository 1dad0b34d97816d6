/*
 * Reads an NTV text stream into Pattern objects. After skipping the file preamble, each line that
 * parses as a pattern header starts a pattern. ReadPattern then walks the following entity header
 * lines until it reaches a line holding just "0". Each recognised entity type is handed to a
 * converter in NtvToEntityConversionFunctions, which reads that entity's own data lines from the
 * same reader. Because the reader is shared, each step relies on the previous one leaving it right
 * after the lines it consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quaneren.Core;
using Quaneren.Core.Entities;

namespace Quaneren.Conversion.Ntv {
    public class NtvImport {
        // first function that actually starts everything
        public IEnumerable<Pattern> ImportNtv(string fileName, StreamReader stream,
            NtvImportOptions options = null) {
            // A null options argument is replaced with a fresh default instance before parsing, so
            // the converters receive an instance.
            return Parse(stream, options ?? new NtvImportOptions());
        }

        // Start processing from the header
        // The header of the .NTV file has five entries which we are not interested in
        private IEnumerable<Pattern> Parse(StreamReader stream, NtvImportOptions options) {
            ConsumeHeader(stream);
            List<Pattern> patterns = new List<Pattern>();

            // Lines that do not parse as a pattern header are read and ignored, so stray lines
            // between patterns are skipped.
            while (!stream.EndOfStream) {
                // We have found a pattern header
                PatternHeader patternHeader = PatternHeader.ParsePatternHeader(stream.ReadLine().Trim());
                if (patternHeader != null) {
                    Pattern pattern = ReadPattern(patternHeader, stream, options);
                    if (pattern != null) patterns.Add(pattern);
                }
            }

            return patterns;
        }

        private static void ConsumeHeader(TextReader stream) {
            string readLine = stream.ReadLine();
            readLine = readLine.Trim();
            // Stops on the first line that starts with "A " or ends with "0 0 0 0"; that line is
            // consumed too, so the pattern scan begins on the line after it.
            while (!readLine.StartsWith("A ") && !readLine.EndsWith("0 0 0 0")) {
                readLine = stream.ReadLine();
                readLine = readLine.Trim();
            }
        }

        // reads data from stream and marks information with processors held by
        // the entity dictionary
        private Pattern ReadPattern(PatternHeader patternHeader, StreamReader stream, NtvImportOptions options) {
            string readLine = stream.ReadLine().Trim();
            EntityCollection entities = new EntityCollection();

            while (!stream.EndOfStream && readLine != "0") {
                // if the pattern end marker 0 is reached, we will break from while loop
                EntityHeader entityHeader = EntityHeader.ParseEntityHeader(readLine);

                if (entityHeader != null) {
                    if (_entityDictionary.TryGetValue(entityHeader.EntityType, out EntityAction action)) {
                        // The converter reads its data lines from the same reader, so the ReadLine
                        // below resumes after that entity's data.
                        action.Invoke(entityHeader, stream, entities, options);
                    }
                }

                readLine = stream.ReadLine().Trim();
            }

            // Perimeter type, position, rotation and name come from the pattern header, and the
            // pattern is then put into counterclockwise perimeter form before it is returned.
            Pattern pattern = new Pattern(entities,
                    patternHeader.PerimeterType,
                    patternHeader.Position,
                    patternHeader.Rotation,
                    patternHeader.PatternName)
                .WithCounterClockwisePerimeter();

            return pattern;
        }

        private delegate void
            EntityAction(EntityHeader header, StreamReader reader, EntityCollection entities, NtvImportOptions options);

        /// <summary>
        /// ReadPattern looks entity types up here, and a header whose type has no entry is passed
        /// over without calling any converter.
        /// </summary>
        private readonly Dictionary<EntityType, EntityAction> _entityDictionary = new Dictionary<EntityType, EntityAction>
        {
            {EntityType.Arc, NtvToEntityConversionFunctions.ConvertArc},
            {EntityType.Bezier, NtvToEntityConversionFunctions.ConvertBezier},
            {EntityType.Circle, NtvToEntityConversionFunctions.ConvertCircle},
            {EntityType.Line, NtvToEntityConversionFunctions.ConvertLine},
            {EntityType.Point, NtvToEntityConversionFunctions.ConvertPoint},
            {EntityType.Rectangle, NtvToEntityConversionFunctions.ConvertRectangle},
            {EntityType.Polyline, NtvToEntityConversionFunctions.ConvertPolyline},
            {EntityType.Spline, NtvToEntityConversionFunctions.ConvertSpline},
            {EntityType.Text, NtvToEntityConversionFunctions.ConvertText}
        };
    }
}
