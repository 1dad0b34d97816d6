using Quaneren.PatternSmith.Composition;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using System.Collections.Concurrent;
using Templates.Engine;
using Templates.Engine.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quaneren.PatternSmith.Plugins
{
    /// <summary>
    /// Provides additional methods for Templates to work with PatternSmith and Presentation code.
    /// </summary>
    internal class TemplatesUtilities : ITemplatesDataSource
    {
        private readonly ConcurrentDictionary<Guid, bool> _templatesDataCache = new ConcurrentDictionary<Guid, bool>();

        #region static methods

        /// <summary>
        /// Checks the temporary file first, then the saved project file.
        /// </summary>
        public static bool HasAnyTemplatesData(ProjectDocument document)
        {
            // Either unsaved temporary data or data inside the saved project file counts.
            return HasTemporaryTemplatesData(document) || TemplatesEngineFileUtility.HasTemplateData(document.FileName);
        }

        #endregion

        #region ITemplatesDataSource methods

        public bool PatternHasAnyTemplatesData(IProjectFileSource source, Pattern pattern)
        {
            // Checking and then indexing are two steps; the lookup still succeeds afterwards
            // because entries are set or added here but never removed.
            if (_templatesDataCache.ContainsKey(pattern.PersistentId))
            {
                return _templatesDataCache[pattern.PersistentId];
            }

            // An unknown pattern is recorded as having no data until UpdateCache fills in the real
            // value; TryAdd does nothing if another thread has added the id meanwhile.
            _templatesDataCache.TryAdd(pattern.PersistentId, false);

            return false;
        }

        public void UpdateCache(IProjectFileSource source)
        {
            // Temporary data, when present, is read in place of the project file.
            string fileName = HasTemporaryTemplatesData(source)
                                ? GetTemporaryTemplatesFilePath(source.Project, source.FileName)
                                : source.FileName;

            if (TemplatesEngineFileUtility.PatternsHaveData(
                source, source.Project.Patterns, fileName, out var actualPatterns))
            {
                // update cache
                // if pattern id was released/reused, it was updated on project reload
                foreach (var item in actualPatterns)
                {
                    // The indexer overwrites, so a refresh replaces earlier answers, including the
                    // false placeholders.
                    _templatesDataCache[item.Key] = item.Value;
                }
            }
        }

        #endregion

        public static bool HasTemporaryTemplatesData(IProjectFileSource source)
        {
            // currently used solely for PatternSmith, if started as a standalone application filename will be empty
            return File.Exists(GetTemporaryTemplatesFilePath(source.Project, source.FileName));
        }

        /// <summary>
        /// Paths are kept under the application temp folder and keyed by the project file name
        /// without its extension, so each project maps to one temporary file.
        /// </summary>
        public static string GetTemporaryTemplatesFilePath(PresentationProject project, string projectFileName)
        {
            // empty or non existing filename means the project was never saved, so use id as file name
            string tempFile = string.IsNullOrEmpty(projectFileName) || !File.Exists(projectFileName)
                                  ? project.Id.ToString()
                                  : GetFormattedFileName(projectFileName.Remove(projectFileName.LastIndexOf('.')));

            return Path.Combine(ApplicationContainer.TempPath, tempFile);
        }

        public static void MoveTemplateData(IProjectFileSource source, System.IO.Compression.ZipArchive newArchive, bool deleteOldFile)
        {
            // write temporary Templates data to new zip archive
            TemplatesEngineFileUtility.MoveTemplateData(
                GetTemporaryTemplatesFilePath(source.Project, source.FileName), newArchive, deleteOldFile);
        }

        public static void CleanTemporaryFolder()
        {
            // There should not be any subdirectories
            foreach (var filePath in Directory.EnumerateFiles(ApplicationContainer.TempPath))
            {
                // Files still in use are left behind so that cleanup never throws.
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                    // ignore
                }
            }
        }

        public static Template GetTemplateFromDocument(ProjectDocument document, IReadOnlyList<Pattern> patterns,
                                                       out TemplateErrorResult templateError, List<Guid> hiddenPatterns = null)
        {
            if (PrepareTemplatePatterns(patterns, out var changedPatterns))
            {
                var oldPatterns = new List<Pattern>();
                var newPatterns = new List<Pattern>();
                // Only patterns with renamed entities go to ReplacePatterns; changedPatterns still
                // holds every pattern for loading the template.
                foreach (var p in changedPatterns.Where(p => p.ChangesMade))
                {
                    oldPatterns.Add(p.OldPattern);
                    newPatterns.Add(p.NewPattern);
                }

                // wrap changes with incomplete support from Templates in a job for undo/redo
                var oldPatternsReadOnly = oldPatterns.AsReadOnly();
                var newPatternsReadOnly = newPatterns.AsReadOnly();
                var report = new PrepareTemplatePatternsReport(oldPatternsReadOnly, newPatternsReadOnly);
                // Applied before loading, so the project holds the same ids the loaded template is
                // given through changedPatterns.
                document.ProjectEditor.ReplacePatterns(
                    oldPatternsReadOnly, newPatternsReadOnly,  report, GeometryResourceGeneration.New);
            }

            // load template with modified patterns
            return TemplatesEngineFileUtility.LoadTemplateFromArchive(
                HasTemporaryTemplatesData(document)
                    ? GetTemporaryTemplatesFilePath(document.Project, document.FileName)
                    : document.FileName,
                changedPatterns,
                document.ProjectDefinition.ToolCollection,
                out templateError,
                hiddenPatterns);
        }

        /// <summary>
        /// If patterns contain reused entity ids, these can only be separated by writing new ids to deep copies.
        /// These changes cannot be undone by an undo job, because the Templates-library is an external library.
        /// </summary>
        private static bool PrepareTemplatePatterns(
            IReadOnlyList<Pattern> patterns, out IReadOnlyList<PreparedTemplatePatternEntities> changedPatterns)
        {
            var patternEntityMapList = new List<PreparedTemplatePatternEntities>(patterns.Count);

            var anyChangesMade = false;
            for (int i = 0; i < patterns.Count; i++)
            {
                var oldPattern = patterns[i];
                // Copies the loop index so each lambda skips the right number of patterns.
                int skipCount = i;

                // for each old entity created according to their reused ids, old and new ids are added to this dictionary
                var entityMap = new Dictionary<Guid, Guid>();
                var entityCollection =
                    new EntityCollection(oldPattern.Entities.Select(entity =>
                    {
                        // Counts matches from this pattern onward, so an entity whose id is used
                        // again later in this pattern or in any later pattern gets a fresh id,
                        // while the last holder keeps the original. Example: id X in patterns 0
                        // and 2 is replaced in pattern 0 and kept in pattern 2.
                        if (patterns.Skip(skipCount).SelectMany(p => p.Entities)
                                    .Count(e => e.PersistentId == entity.PersistentId) > 1) // check for reused ids
                        {
                            var newId = Guid.NewGuid();
                            // If the same id appears twice within one pattern, both copies are
                            // renamed and the map keeps the last new id.
                            entityMap[entity.PersistentId] = newId;
                            return entity.With(null, null, null, newId);
                        }

                        return entity;
                    }));

                // Patterns with no renamed entity keep the original instance, so only real changes
                // reach the undo job.
                bool wasPatternChanged = entityMap.Any();
                anyChangesMade |= wasPatternChanged;

                // add generated mapping of old/new template entities, so the patternscache can be informed
                patternEntityMapList.Add(new PreparedTemplatePatternEntities(
                                             oldPattern,
                                             wasPatternChanged
                                                 ? oldPattern.With(entities: entityCollection)
                                                 : oldPattern, entityMap));
            }

            changedPatterns = patternEntityMapList;

            return anyChangesMade;
        }

        /// <summary>
        /// Every character that is invalid in a file name becomes '_', so a full path turns into a
        /// single flat file name. Example: "C:\a\b" becomes "C__a_b".
        /// </summary>
        private static string GetFormattedFileName(string fileName) =>
            Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c, '_'));
    }
}
