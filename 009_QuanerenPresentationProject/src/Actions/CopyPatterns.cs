/*
 * Copies the selected patterns to the clipboard as XML on Ctrl+C. Execute does nothing while the
 * editor is busy or when the real-or-virtual selection is empty. Otherwise CopyPatternsToClipboard
 * bundles the patterns, their pattern groups, the project's tool references and the project file
 * name into a ClipboardPatternContainer. It serializes the container through an XmlTextWriter into
 * a string and stores the string under a format named after the container type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class CopyPatterns : Action
    {
        public CopyPatterns(IEditor editor)
            : base(editor)
        { }

        public override string Id => "CopyPatterns";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.C, KeyState.Down, false,
                    new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// The container type's full name serves as the clipboard format name, so data is stored
        /// and looked up under that same string.
        /// </summary>
        public static readonly string ClipboardFormat =
            typeof(ClipboardPatternContainer).FullName;

        public static void CopyPatternsToClipboard(
            IReadOnlyList<Pattern> patterns,
            ProjectDefinition projectDefinition)
        {
            using (var ms = new StringWriter())
            using (var xw = new XmlTextWriter(ms))
            {
                // ToList makes a separate list, so the container does not hold the caller's
                // collection.
                var actualPatterns = patterns.ToList().AsReadOnly();

                // Only patterns with a non-empty Group contribute an entry, each looked up by id
                // in the project's PatternGroups.
                var groups = actualPatterns
                    .Where(p => p.Group != Guid.Empty)
                    .Select(p => projectDefinition.Project.PatternGroups[p.Group])
                    .ToList().AsReadOnly();

                var container = new ClipboardPatternContainer(
                    projectDefinition.Project.ToolReferences,
                    actualPatterns,
                    groups,
                    projectDefinition.FileSource.FileName);

                Operations.Write(container, xw);

                // The serialized XML is read back from the StringWriter's buffer as one string and
                // placed on the clipboard.
                ClipboardEx.SetData(ClipboardFormat, ms.GetStringBuilder().ToString());
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            // The selection may include virtual patterns; an empty result returns early and leaves
            // the clipboard untouched.
            var patterns = Patterns.GetRealOrVirtualSelected();

            if (!patterns.Any())
            {
                return;
            }

            CopyPatternsToClipboard(patterns, ProjectDefinition);
        }
    }
}
