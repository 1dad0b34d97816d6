/*
 * Holds a template's patterns, hidden-pattern ids, and global and basic variable collections.
 * ApplyVariables evaluates clones of the given patterns in parallel against one variable set and
 * returns the results keyed by persistent id, leaving the stored patterns unchanged.
 * ReplacePattern and ReplacePatterns swap entries in the stored pattern list.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Templates.Engine.Controls;
using Templates.Engine.Groups;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Templates.Engine
{
    public class Template
    {
        private readonly List<TemplatePattern> _templatePatterns;
        private readonly VariableCollection _globalVariables;
        private readonly VariableCollection _basicData;

        /// <summary>
        /// Stores the given lists and collections by reference, so later changes made through this
        /// object affect the caller's instances.
        /// </summary>
        internal Template(List<TemplatePattern> templatePatterns, List<Guid> hiddenPatterns, VariableCollection variables, VariableCollection basicData, String name, Boolean exposeInteriorPoints)
        {
            _templatePatterns = templatePatterns;
            HiddenPatterns = hiddenPatterns;
            _globalVariables = variables;
            _basicData = basicData;
            Name = name;
            ExposeInteriorPoints = exposeInteriorPoints;
        }

        public Boolean ExposeInteriorPoints
        {
            get;set;
        }


        public List<Guid> HiddenPatterns { get; }

        public List<TemplatePattern> TemplatePatterns => _templatePatterns;

        public VariableCollection GlobalVariables => _globalVariables;

        public VariableCollection BasicData => _basicData;

        public String Name { get; }

        public bool IsPatternHidden(TemplatePattern patterns)
        {
            return HiddenPatterns.Contains(patterns.PersistentId);
        }
        
        /// <summary>
        /// With no manager given, the template combines its basic and global variables and builds a
        /// new manager from them. With a manager given, its Variables are used and this template's
        /// own collections are not consulted.
        /// </summary>
        public Dictionary<Guid, TemplatePattern> ApplyVariables(IEnumerable<TemplatePattern> patterns, EngineSettings settings, ToolMap toolMap, MeasuredLengthManager measuredLengths = null)
        {
            VariableCollection vars;
            if (measuredLengths == null)
            {
                vars = VariableCollection.GetCombinedVariables(_basicData, _globalVariables);
                measuredLengths = new MeasuredLengthManager(vars);
            }
            else
                vars = measuredLengths.Variables;
                
            var watch = Stopwatch.StartNew();  

            var patternDictionary = new ConcurrentDictionary<Guid, TemplatePattern>();
          
            // Each pattern is cloned first, so evaluation never changes the patterns passed in. A
            // concurrent dictionary is needed because results are added from several threads. If
            // two patterns share a persistent id, TryAdd keeps only whichever result arrives
            // first.
            Parallel.ForEach(patterns, (p, loopState) =>
            {
                var cloned = p.CloneTemplatePattern();
                patternDictionary.TryAdd(cloned.PersistentId, cloned.ApplyVariables(vars, settings, measuredLengths, toolMap));
            });

            watch.Stop();

            // Copies the results into an ordinary dictionary. Entry order does not follow the
            // input order.
            return patternDictionary.ToDictionary(p => p.Key, p => p.Value); ;
        }

        /// <summary>
        /// The change record is built before the list is changed. The new pattern is appended at
        /// the end rather than at the old pattern's position.
        /// </summary>
        public ReplacePatternChanges ReplacePattern(TemplatePattern oldPattern, TemplatePattern newPattern)
        {
            if (!_templatePatterns.Contains(oldPattern))
                throw new InvalidOperationException("Pattern does not exist in pattern collection.");
            var changes = new ReplacePatternChanges(oldPattern, newPattern);

            _templatePatterns.Remove(oldPattern);
            _templatePatterns.Add(newPattern);
            
            return changes;
        }

        /// <summary>
        /// Works through the keys one at a time. If a key is not in the list, it throws after the
        /// earlier replacements have already been applied. When a debugger is attached, it breaks
        /// before throwing.
        /// </summary>
        public void ReplacePatterns(Dictionary<TemplatePattern,TemplatePattern> patterns)
        {
            foreach(var oldPattern in patterns.Keys)
            {
                if (!_templatePatterns.Contains(oldPattern))
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                    throw new InvalidOperationException("Pattern does not exist in pattern collection.");
                }
                var newPattern = patterns[oldPattern];
                _templatePatterns.Remove(oldPattern);
                _templatePatterns.Add(newPattern);
            }
        }
    }
}
