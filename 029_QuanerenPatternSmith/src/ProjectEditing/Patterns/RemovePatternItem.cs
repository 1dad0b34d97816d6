/*
 * View-model for one pattern offered for removal, with Remove starting as true. On construction it
 * gathers every copy in any project nest whose source references the pattern, and asks the
 * templates data source whether the pattern has templates data. Either one makes PromptForRemoval
 * true. GetCopyContainers turns each found copy into a CopyContainer holding its material template
 * and the index of its nest among that template's nests.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class RemovePatternItem : ObservableObject
    {
        private readonly ProjectDefinition _projectDefinition;

        public RemovePatternItem ( ProjectDefinition projectDefinition, Pattern pattern )
        {
            _projectDefinition = projectDefinition;
            Pattern = pattern;
            // A blank or whitespace name is shown with the shared empty-name label.
            Name = string.IsNullOrWhiteSpace ( pattern.Name ) ? Presentation.Core.Properties.Resources.EmptyNameLabel : pattern.Name;
            // Built once into a list here, so HasCopies and GetCopyContainers work on this
            // snapshot.
            Copies = projectDefinition.Project.Nests.SelectMany ( nest => nest.Copies ).Where ( copy => copy.Source.References ( pattern ) ).ToList ( );
            HasTemplatesData = projectDefinition.TemplatesDataSource.PatternHasAnyTemplatesData ( projectDefinition.FileSource, pattern );
        }

        public string Name { get; }
        public bool HasCopies => Copies.Any ( );

        public bool HasTemplatesData { get; }

        private bool _remove = true;

        public bool Remove
        {
            get { return _remove; }
            set { Set ( ( ) => Remove, ref _remove, value ); }
        }

        public List<Core.Nesting.Pattern.Copy> Copies { get; }

        public Pattern Pattern { get; }

        public bool PromptForRemoval => HasCopies || HasTemplatesData;

        public IEnumerable<Presentation.Core.Data.CopyContainer> GetCopyContainers ( )
        {
            // Lazily evaluated when enumerated: the first nest holding the copy supplies the
            // material template, then the copy's nest is found again among GetNests for that
            // template to get its index; e.g. a copy in the second such nest gets nestIndex 1.
            return Copies
                .Select ( ( copy ) => (copy, materialTemplate: _projectDefinition.Project.Nests.First ( n => n.Copies.Contains ( copy ) ).Material.Template) )
                .Select ( ( a ) => (a.copy, a.materialTemplate, nests: _projectDefinition.Project.GetNests ( a.materialTemplate )) )
                .Select ( ( a ) => (a.copy, a.materialTemplate, a.nests, nest: a.nests.First ( n => n.Copies.Contains ( a.copy ) )) )
                .Select ( ( a ) => (a.copy, a.materialTemplate, a.nests, a.nest, nestIndex: a.nests.IndexOf (a.nest)) )
                .Select ( ( a ) => new Presentation.Core.Data.CopyContainer ( a.materialTemplate, a.nestIndex, a.copy ) );
        }
    }
}
