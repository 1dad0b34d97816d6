using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Templates.Engine.Controls;
using Templates.Engine.IO.Serialization;
using Templates.Engine.Properties;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Templates.Engine.IO
{
    /// <summary>
    ///     The templates engine file utility.
    /// </summary>
    public static class TemplatesEngineFileUtility
    {
        private const string TemplatesFolderName = "Templates";
        private const string BasicDataEntryName = "BasicData";
        private const string VariablesEntryName = "Variables";
        private const string TemplatesSettingsEntryName = "Settings";

        /// <summary>
        /// Path.Combine joins with the platform separator, so these entry paths use a backslash on
        /// Windows, for example "Templates\Variables", and a slash elsewhere; entries are looked up
        /// with either separator (see GetEntry).
        /// </summary>
        private static readonly string VariablesEntryPath = Path.Combine(TemplatesFolderName, VariablesEntryName);
        private static readonly string BasicDataEntryPath = Path.Combine(TemplatesFolderName, BasicDataEntryName);
        private static readonly string TemplatesSettingsEntryPath = Path.Combine(TemplatesFolderName, TemplatesSettingsEntryName);

        /// <summary>
        ///     Whether this is a template file
        /// </summary>
        public static bool HasTemplateData(string filePath)
        {
            if (!File.Exists(filePath)) return false;
            if (!FileUtilities.HasZipHeader(filePath)) return false;
            try
            {
                using (var streamResult = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
                using (var zip = new ZipArchive(streamResult.Stream))
                {
                    // This is a prefix test on the full name, so any entry beginning with
                    // "Templates", even outside that folder, counts as template data.
                    return zip.Entries.Any(e => e.FullName.StartsWith(TemplatesFolderName));
                }
            }

            // legit that this is a failure case, the file is probably not an archive (or doesn't exist)
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Loads just the variables that are in this file
        /// </summary>
        /// <param name="filePath">
        ///     File to load information from. Exceptions are not thrown, but an empty pair is returned
        ///     should something go wrong.
        /// </param>
        /// <param name="preserveTextVariables">
        ///     Whether or not to preserve duplicated variables that only contain text.
        /// </param>
        /// <returns>The variables and basic data in the template</returns>
        public static VariableCollectionPair ExtractVariables(string filePath, bool preserveTextVariables = false)
        {
            try
            {
                var fileType = FileUtilities.GetLcExtension(filePath);
                switch (fileType)
                {
                    case ".var":
                        return new VariableCollectionPair(ImportFromVarFile(filePath),
                            new VariableCollection());
                    case ".tpl":
                        var template = LoadLegacyTemplate(filePath, out var _);
                        return new VariableCollectionPair(template.GlobalVariables, template.BasicData);
                    case ".project":
                    case ".templates":
                        return LoadVariablesFromArchive(filePath, preserveTextVariables);
                    default:
                        return new VariableCollectionPair();
                }
            }
            catch
            {
                return new VariableCollectionPair();
            }
        }

        /// <summary>
        ///     Creates the file and saves the template to the specified file path, overwriting if needed
        /// </summary>
        /// <param name="template">Template to save</param>
        /// <param name="filePath">Path to save the new file</param>
        /// <param name="createFile">Whether or not to create the file if it doesn't exist. If false and the file doesn't exist nothing is saved.</param>
        public static void SaveTemplate(Template template, string filePath, bool createFile)
        {
            if (!createFile && !File.Exists(filePath)) return;

            // OpenOrCreate with Update mode keeps unrelated entries of an existing archive and
            // changes only the entries written here.
            using (var streamResult = filePath.CallabexOpenStream(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            using (var zip = new ZipArchive(streamResult.Stream, ZipArchiveMode.Update))
            {
                // save each pattern to its own file
                foreach (var pattern in template.TemplatePatterns)
                {
                    // Each pattern is stored under its PersistentId, and the loaders match it by
                    // comparing the entry name with that id as text.
                    var entryName = Path.Combine(TemplatesFolderName, pattern.PersistentId.ToString());
                    ReplaceEntry(zip, entryName, new SerializableTemplatePattern(pattern));
                }

                // add the variables
                ReplaceEntry(zip, BasicDataEntryPath, template.BasicData);
                ReplaceEntry(zip, VariablesEntryPath, template.GlobalVariables);
                ReplaceEntry(zip, TemplatesSettingsEntryPath, new TemplateSettings(template.ExposeInteriorPoints));
            }
        }

        /// <summary>
        ///     Moves the template data from an older archive to a new one without introducing any templates errors or modifications
        /// </summary>
        /// <param name="oldFilePath">The old file path</param>
        /// <param name="newFilePath">The new file path</param>
        /// <param name="deleteOldFile">Whether to delete the old file after the move completes sucessfully</param>
        public static void MoveTemplateData(string oldFilePath, string newFilePath, bool deleteOldFile = false)
        {
            using (var newArchive = ZipFile.Open(newFilePath, ZipArchiveMode.Update))
            {
                MoveTemplateData(oldFilePath, newArchive, deleteOldFile);
            }
        }

        /// <summary>
        ///     Moves the template data from an older archive to a new one without introducing any templates errors or modifications
        /// </summary>
        /// <param name="oldFilePath">The old file path</param>
        /// <param name="newArchive">The new archive</param>
        /// <param name="deleteOldFile">Whether to delete the old file after the move completes sucessfully</param>
        public static void MoveTemplateData(string oldFilePath, ZipArchive newArchive, bool deleteOldFile = false)
        {
            // Everything is read into memory and the old archive is closed before anything is
            // written, so the old file is released before it is deleted and before the new archive
            // is written.
            var moveJobs = new Dictionary<string, object>();

            // read from old archive
            using (var streamResult = oldFilePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
            using (var oldArchive = new ZipArchive(streamResult.Stream))
            {
                // for each file, read it into memory (not a huge deal, these files are tiny)
                foreach (var entry in oldArchive.Entries.Where(e => e.FullName.StartsWith(TemplatesFolderName)))
                {
                    // Entries are matched on the bare entry name. Any name other than the three
                    // fixed ones is read as a pattern, so an unexpected entry in the folder fails
                    // deserialization.
                    switch (GetEntryName(entry))
                    {
                        case BasicDataEntryName:
                        case VariablesEntryName:
                            // Dictionary.Add throws on a duplicate full name, so an archive
                            // holding the same path twice aborts the move before anything is
                            // written.
                            moveJobs.Add(entry.FullName, ReadVariableCollection(entry));
                            break;
                        case TemplatesSettingsEntryName:
                            using (var stream = entry.Open())
                            {
                                moveJobs.Add(entry.FullName, Operations.Read<TemplateSettings>(stream));
                            }

                            break;
                        default:
                            using (var stream = entry.Open())
                            {
                                moveJobs.Add(entry.FullName, Operations.Read<SerializableTemplatePattern>(stream));
                            }

                            break;
                    }
                }
            }

            // write to new archive
            foreach (var job in moveJobs)
            {
                // raw copy should not blow up on redundant files but just in case we're in update mode, remove the file if it exists first
                if (newArchive.Mode != ZipArchiveMode.Create) GetEntry(newArchive, job.Key)?.Delete();

                using (var stream = newArchive.CreateEntry(job.Key).Open())
                {
                    Operations.Write(job.Value, stream);
                }
            }

            // The old file is deleted only after every entry is written; an exception earlier
            // leaves it in place.
            if (deleteOldFile) FileUtilities.DeleteFile(oldFilePath);
        }

        /// <summary>
        /// Finds an entry whatever separator the archive it was written to used.
        /// </summary>
        private static ZipArchiveEntry GetEntry(ZipArchive archive, string entryPath)
        {
            return archive.GetEntry(entryPath) ?? archive.Entries.FirstOrDefault(e => e.FullName.Replace('\\', '/') == entryPath.Replace('\\', '/'));
        }

        /// <summary>
        /// The name of an entry after its last separator, either one.
        /// </summary>
        private static string GetEntryName(ZipArchiveEntry entry)
        {
            return entry.FullName.Substring(entry.FullName.Replace('\\', '/').LastIndexOf('/') + 1);
        }

        private static void ReplaceEntry(ZipArchive archive, string name, object value)
        {
            // Deleting before creating keeps a single entry per name; CreateEntry alone would add
            // a second entry with the same path.
            GetEntry(archive, name)?.Delete();
            using (var stream = archive.CreateEntry(name).Open())
            {
                Operations.Write(value, stream);
            }
        }

        private static VariableCollection ImportFromVarFile(string filePath)
        {
            var variables = new VariableCollection();
            using (var streamResult = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
            using (var reader = new StreamReader(streamResult.Stream))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    // Each line is "name value", split at the first space; a blank line or one
                    // with no space is skipped. For example "W 12.5 mm" gives name "W" and value
                    // "12.5 mm".
                    if (string.IsNullOrEmpty(line)) continue;
                    var idx = line.IndexOf(' ');
                    if (idx < 0) continue;
                    var name = line.Substring(0, idx);
                    var value = line.Substring(idx + 1);

                    // Every imported variable is a length in millimetres, whatever the file held.
                    variables.Add(new Variable(name, value, false, ValueType.Length, LengthUnits.Millimeters));
                }
            }

            return variables;
        }

        private static VariableCollectionPair LoadVariablesFromArchive(string filePath, bool preserveTextVariables)
        {
            if (!FileUtilities.HasZipHeader(filePath)) return new VariableCollectionPair();

            VariableCollection variables, basicData;
            using (var streamResult = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
            using (var zip = new ZipArchive(streamResult.Stream))
            {
                var basicDataEntry = GetEntry(zip, BasicDataEntryPath);
                var variablesEntry = GetEntry(zip, VariablesEntryPath);
                basicData = basicDataEntry != null ? ReadVariableCollection(basicDataEntry) : new VariableCollection();
                variables = variablesEntry != null ? ReadVariableCollection(variablesEntry) : new VariableCollection();
            }

            // fetch a list of variables that rely on measured variables as well might be included in basic data (find recursively)
            var includedVariable =
                variables.Where(v => v.Type == ValueType.Measured).GetAffectedVariables(variables);
            if (preserveTextVariables)
            {
                var names = new List<string>();
                // With preservation on, the first text variable of each name is kept and every
                // later one with the same name, compared case-insensitively, is removed. For
                // example "Title", "TITLE", "title" keeps only the first "Title".
                foreach (var v in basicData.Where(v => v.Type == ValueType.Text))
                {
                    if (names.Any(n => n.Equals(v.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        includedVariable.Add(v);
                    }
                    else
                    {
                        names.Add(v.Name);
                    }
                }
            }
            else
            {
                // Without preservation every text variable in basic data is dropped;
                // LoadTemplateFromArchive recreates text variables from the pattern text entities
                // instead.
                includedVariable.AddRange(basicData.Where(v => v.Type == ValueType.Text));
            }

            includedVariable.ForEach(v =>
            {
                // remove from the main collection, then basic data. This will prevent an orphaned text variable from being deleted.
                if (!variables.Remove(v)) basicData.Remove(v);
            });

            return new VariableCollectionPair(variables, basicData);
        }

        /// <summary>
        ///     Checks if the patterns in a project have data
        /// </summary>
        /// <param name="project">The project</param>
        /// <param name="patterns">Patterns to check</param>
        /// <param name="fileName">The file name to check against. The presence of this file will determine if data exists</param>
        /// <param name="patternData">The pattern data result</param>
        /// <returns>Whether or not patterns have data</returns>
        public static bool PatternsHaveData(IProjectFileSource project, IEnumerable<Pattern> patterns, string fileName, out Dictionary<Guid, bool> patternData)
        {
            patternData = new Dictionary<Guid, bool>();
            if (!File.Exists(fileName)) return false;

            // For the project's own file its IsZipFile flag is trusted instead of reading the
            // header again.
            if (fileName == project.FileName)
            {
                if (!project.IsZipFile) return false;
            }
            else
            {
                if (!FileUtilities.HasZipHeader(fileName)) return false;
            }

            try
            {
                using (var streamResult = fileName.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
                using (var zip = new ZipArchive(streamResult.Stream))
                {
                    foreach (var pattern in patterns)
                    {
                        var entry = GetEntry(zip, Path.Combine(TemplatesFolderName, pattern.PersistentId.ToString()));

                        // if we've found the pattern, we can check its groups and controls
                        // and we'll know whether this pattern had a template or not.
                        if (entry == null)
                        {
                            patternData.Add(pattern.PersistentId, false);
                        }
                        else
                        {
                            using (var stream = entry.Open())
                            {
                                // read the serializable template pattern's groups and controls
                                var tplPattern = Operations.Read<SerializableTemplatePattern>(stream);
                                // A pattern counts as having data only when its entry deserializes
                                // and holds at least one group or control.
                                var hasData = tplPattern != null && (tplPattern.Groups.Any() || tplPattern.Controls.AnyControls);
                                patternData.Add(pattern.PersistentId, hasData);
                            }
                        }
                    }
                }
            }

            catch (IOException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Loads the template from the archive for the given prepared patterns. This should be used to
        ///     load template data that was already "prepared".
        /// </summary>
        /// <param name="filePath">File to load information from.</param>
        /// <param name="patterns">The set of prepared patterns to use. Should already be a merged set from the old and new files.</param>
        /// <param name="tools">The set of tools in this project</param>
        /// <param name="templateErrors">Errors that went into reading the template.</param>
        /// <param name="hiddenPatterns">The ids of patterns that are hidden and should not have templates</param>
        /// <returns>The Template</returns>
        public static Template LoadTemplateFromArchive(string filePath, IReadOnlyList<PreparedTemplatePatternEntities> patterns, ToolCollection tools, out TemplateErrorResult templateErrors, List<Guid> hiddenPatterns = null)
        {
            var templatePatterns = new List<TemplatePattern>();
            var serialPatterns = new Dictionary<PreparedTemplatePatternEntities, SerializableTemplatePattern>();
            var basicData = new VariableCollection();
            var variables = new VariableCollection();
            var settings = TemplateSettings.GetDefaultSettings();

            // read the template pattern entries, variables and settings from the zip archive.
            if (FileUtilities.HasZipHeader(filePath))
            {
                using (var streamResult = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
                using (var zip = new ZipArchive(streamResult.Stream))
                {
                    foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith(TemplatesFolderName)))
                    {
                        // Entries that match none of the prepared patterns, including the
                        // variables, basic data and settings entries, are skipped here.
                        var newPattern =
                            patterns.FirstOrDefault(p =>
                                p.NewPattern.PersistentId.ToString() == GetEntryName(entry));
                        if (newPattern != null)
                        {
                            // open and populate a template pattern from the base file name serialization
                            using (var stream = entry.Open())
                            {
                                serialPatterns.Add(newPattern, Operations.Read<SerializableTemplatePattern>(stream));
                            }
                        }
                    }

                    var basicDataEntry = GetEntry(zip, BasicDataEntryPath);
                    if (basicDataEntry != null)
                    {
                        basicData = ReadVariableCollection(basicDataEntry);
                    }

                    var variablesEntry = GetEntry(zip, VariablesEntryPath);
                    if (variablesEntry != null)
                    {
                        variables = ReadVariableCollection(variablesEntry);
                    }

                    var settingsEntry = GetEntry(zip, TemplatesSettingsEntryPath);
                    if (settingsEntry != null)
                    {
                        using (var stream = settingsEntry.Open())
                        {
                            settings = Operations.Read<TemplateSettings>(stream);
                        }
                    }
                }
            }

            templateErrors = new TemplateErrorResult();
            foreach (var newGuid in serialPatterns)
            {
                // deserialize the template pattern and make sure the template pattern chooses from the existing entities.
                // the entity map relates the serialized entities to the entities of the pattern it is being applied to.
                templatePatterns.Add(new TemplatePattern(newGuid.Key.NewPattern, newGuid.Value, settings, newGuid.Key.EntityMap, out var errorResult));

                // keep track of any template pattern's process errors.
                if (errorResult.AnyDataRemoved) templateErrors.PatternErrors.Add(errorResult);
            }

            // add in a dummy template for any template patterns (alternative designs) that don't already have templates.
            templatePatterns.AddRange(
                from p in patterns
                where !templatePatterns.Exists(pat => pat.PersistentId == p.NewPattern.PersistentId)
                select new TemplatePattern(p.NewPattern, settings));

            // Invalid variables are removed before their mentions are stripped from the patterns,
            // and measure adjusters whose variable is gone are then dropped.
            templateErrors.RemovedVariables = RemoveInvalidTemplateVariables(basicData, variables, templatePatterns, tools);

            foreach (var p in templatePatterns)
            {
                foreach (var error in templateErrors.RemovedVariables)
                {
                    p.RemoveVariableMentions(error.Variable.Name);
                }

                p.RemoveControls(p.Controls.Adjusters.Where(a =>
                    a.ControlType == ControlPositionerType.Measure && !variables.ContainsVariable(a.VariableName)).ToList());
            }

            // create the text variables now
            basicData.AddRange(templatePatterns.CreateTextVariables(basicData));

            return new Template(templatePatterns, hiddenPatterns ?? new List<Guid>(), variables, basicData, Path.GetFileName(filePath), settings.ExposeInteriorPoints);
        }

        /// <summary>
        ///     Loads and cleans supplied maps
        /// </summary>
        /// <param name="basicData">Loaded basic data map</param>
        /// <param name="variables">Loaded global variable map</param>
        /// <param name="templatePatterns">The template patterns</param>
        /// <param name="tools">The project tool collection</param>
        /// <returns>An array of errors</returns>
        private static IReadOnlyList<VariableErrorResult> RemoveInvalidTemplateVariables(
            VariableCollection basicData, VariableCollection variables, IReadOnlyCollection<TemplatePattern> templatePatterns, ToolCollection tools)
        {
            var errorSource = new List<VariableErrorResult>();

            // now the variables for name validity since it will generate a ton of cryptic arithmetic errors if the variable names are wrong
            for (var i = variables.Count - 1; i >= 0; i--)
            {
                var v = variables[i];
                // The name is checked against an empty collection, so only its form is judged;
                // duplicate names are not caught here.
                var result = v.Name.CheckVariableName(new VariableCollection());
                var wrongName = result != VariableNameValidityResult.Valid;

                // variable is measured but no elements in any pattern have the appropriate info for measuring the given variable
                var noEntityToPerformMeasurement = v.Type == ValueType.Measured && (!templatePatterns.Any(p => p.HasElement(Guid.Parse(v.Expression))) ||
                                                                                    !templatePatterns.Any(p => p.Controls.AnyControlsUseVariable(v.Name)));
                var noMatchingTool = v.HasToolSet && (!tools.Any(t => t.Id == v.ToolSet.TrueTool) || !tools.Any(t => t.Id == v.ToolSet.FalseTool));

                if (wrongName || noEntityToPerformMeasurement || noMatchingTool)
                {
                    variables.RemoveAt(i);

                    VariableRemovedReason reason;
                    // When more than one check fails, the reason follows this order: name first,
                    // then measurement, then tool.
                    if (wrongName)
                        reason = VariableRemovedReason.InvalidName;
                    else if (noEntityToPerformMeasurement)
                        reason = VariableRemovedReason.NoPatternElementToMeasure;
                    else
                        reason = VariableRemovedReason.NoTool;
                    errorSource.Add(new VariableErrorResult(v, reason, result));

                    // search all variables to see if any variables use a variable we've just removed
                    foreach (var affected in v.GetAffectedVariables(variables, new List<Variable>()))
                    {
                        variables.Remove(affected);
                        // Setting i to Count restarts the backward scan from the end after a
                        // dependant is removed, because the removal can shift indexes below i; a
                        // variable already reported is not reported twice.
                        i = variables.Count;
                        if (!errorSource.Any(r => r.Variable == affected))
                            errorSource.Add(
                                new VariableErrorResult(affected, VariableRemovedReason.AffectedByRemovedVariable, VariableNameValidityResult.Valid));
                    }
                }
            }

            // Basic data is checked after the global variables, and only an invalid name here
            // cascades removal into dependent global variables.
            for (var i = basicData.Count - 1; i >= 0; i--)
            {
                var v = basicData[i];
                var result = v.Name.CheckVariableName(new VariableCollection());
                var wrongName = result != VariableNameValidityResult.Valid;
                // A text variable survives only if some modifiable text entity reads exactly its
                // name or its name in angle brackets. The bracket form ignores case; the bare name
                // must match exactly.
                if (wrongName || (v.Type == ValueType.Text && !templatePatterns.Any(p =>
                                      p.ModifiableTextEntities.Any(e =>
                                          e.Text.Equals("<" + v.Name + ">", StringComparison.InvariantCultureIgnoreCase) ||
                                          e.Text.Equals(v.Name)))))
                {
                    basicData.RemoveAt(i);

                    if (wrongName)
                    {
                        errorSource.Add(new VariableErrorResult(v, VariableRemovedReason.InvalidName, result));

                        // search all variables to see if any variables use a variable we've just removed
                        foreach (var affected in v.GetAffectedVariables(variables, new List<Variable>()))
                        {
                            variables.Remove(affected);
                            if (!errorSource.Any(r => r.Variable == affected))
                                errorSource.Add(new VariableErrorResult(affected, VariableRemovedReason.AffectedByRemovedVariable,
                                    VariableNameValidityResult.Valid));
                        }
                    }
                    else
                    {
                        errorSource.Add(new VariableErrorResult(v, VariableRemovedReason.NoTextElement,
                            VariableNameValidityResult.Valid));
                    }
                }
            }

            // check against type conflicts now
            var pair = new VariableCollectionPair(variables, basicData);

            var allVars = pair.GetCombinedCollection();
            var variableChain = allVars.FindVariableTypeConflicts();
            if (variableChain.Any())
            {
                // Every variable touched by a type conflict is removed from whichever collection
                // holds it; one found in neither throws, so the two collections must stay in step
                // with the combined collection.
                foreach (var affected in variableChain.GetAffectedVariables(variables))
                {
                    if (!variables.Remove(affected) && !basicData.Remove(affected))
                        throw new KeyNotFoundException(string.Format(Resources.VariableNotFoundError, affected));

                    errorSource.Add(new VariableErrorResult(affected, VariableRemovedReason.TypeConflict, VariableNameValidityResult.Valid));
                }
            }

            return errorSource;
        }

        /// <summary>
        ///     Loads the legacy template (.tpl) file into a maps object
        /// </summary>
        /// <param name="filePath">Path to tpl file</param>
        /// <param name="errorResult">Errors that were encountered as we processed the template</param>
        /// <returns>The loaded template</returns>
        public static Template LoadLegacyTemplate(string filePath, out TemplateErrorResult errorResult)
        {
            errorResult = new TemplateErrorResult();
            try
            {
                using (var streamResult = filePath.CallabexOpenStream(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    var importer = new TplImporter(streamResult.Stream);

                    var template = importer.ProcessTplFile(Path.GetFileName(filePath));

                    // remove invalid variables, then any mentions of them in the template patterns
                    errorResult.RemovedVariables =
                        RemoveInvalidTemplateVariables(template.BasicData, template.GlobalVariables, template.TemplatePatterns, new ToolCollection());

                    foreach (var p in template.TemplatePatterns)
                    {
                        foreach (var v in errorResult.RemovedVariables)
                            p.RemoveVariableMentions(v.Variable.Name);
                    }

                    // evaluate the basic data first, then the global variables from its results
                    template.BasicData.EvaluateVariables(true);
                    template.GlobalVariables.EvaluateVariables(template.BasicData.GetEvaluatedResults());

                    return template;
                }
            }
            catch
            {
                // the file could not be read; return an empty template
                return new Template(new List<TemplatePattern>(), new List<Guid>(), new VariableCollection(), new VariableCollection(), Path.GetFileName(filePath), TemplateSettings.GetDefaultSettings().ExposeInteriorPoints);
            }
        }

        /// <summary>
        ///     Load the variables from an entry, first as a serializable variable array and next as a legacy variable dictionary
        /// </summary>
        private static VariableCollection ReadVariableCollection(ZipArchiveEntry entry)
        {
            try
            {
                using (var stream = entry.Open())
                {
                    return Operations.Read<VariableCollection>(stream);
                }
            }
            catch (SerializationException)
            {
                using (var stream = entry.Open())
                {
                    return Operations.Read<LegacySerializableVariableCollection>(stream).ToVariableCollection();
                }
            }
        }
    }
}
