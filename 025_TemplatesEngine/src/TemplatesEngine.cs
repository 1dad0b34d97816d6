/*
 * Generates patterns from a template file with new basic-data values. It loads the file as a
 * project, then reads the template in either the legacy or the archive form. New values are
 * written into matching basic variables, and the basic then global variables are evaluated.
 * Finally every template pattern is evaluated and returned as a Pattern.
 */
using Quaneren.Conversion.Project;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Templates.Engine.Controls;
using Templates.Engine.Groups;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Templates.Engine.IO;

namespace Templates.Engine
{
    public static class TemplatesEngine
    {
        public static List<Pattern> GenerateNewPatterns(string filePath,Dictionary<string,string> newBasicData, ToolCollection toolCollection, ToolMap toolMap,double defaultNestLength)
        {
            // The loaded project is used only by the archive branch, which prepares entities from
            // its patterns.
            var loadedFile = ProjectFileUtility.LoadAsProject(filePath, false, toolCollection, defaultNestLength);
            TemplateErrorResult errorResult;

            Template template;
            if (!Quaneren.Core.IO.FileUtilities.IsQuanerenArchive(filePath))
                template = TemplatesEngineFileUtility.LoadLegacyTemplate(filePath, out errorResult);
            else
                template = TemplatesEngineFileUtility.LoadTemplateFromArchive(filePath, loadedFile.Project.Patterns.Select(p => new PreparedTemplatePatternEntities(p)).ToList(),toolCollection,out errorResult);

            // Set new values for basic variables
            PrepareTemplateVariables(template, newBasicData);

            // Evaluates every stored pattern, including hidden ones. The cast throws
            // InvalidCastException for any result that is not a Pattern. List order follows the
            // result dictionary, not the template's pattern order.
            return template.ApplyVariables(template.TemplatePatterns,new EngineSettings(true, true, true),toolMap).Select(p => (Pattern)p.Value).ToList();
        }

        private static void PrepareTemplateVariables(Template template, Dictionary<string, string> newBasicData)
        {
            // Set new variable definitions
            foreach (var v in newBasicData)
            {
                Variable existing;
                // Names are matched ignoring case. Keys with no matching basic variable are
                // skipped without error.
                if (!template.BasicData.TryGetVariableByNameInsensitive(v.Key, out existing))
                {
                    continue;
                }
                // The new value becomes the variable's expression; basic data never uses a
                // measured length.
                template.BasicData.SetVariableByNameInsensitive(v.Key, existing.With(expression: v.Value, usesMeasured: false));
            }

            // Evaluate Basic variables
            template.BasicData.EvaluateVariables(false);

            //Evaluate Template Variables
            template.GlobalVariables.EvaluateVariables(template.BasicData.GetEvaluatedResults());
        }
    }
}
