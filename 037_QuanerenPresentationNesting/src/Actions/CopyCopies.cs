/*
 * Copies the selected pattern copies to the clipboard when Ctrl+C is pressed. Execute ignores the
 * key while the editor is busy or nothing is selected. CopyCopiesToClipboard writes the copies as
 * XML, together with the project's tool references and the pattern groups they belong to. It
 * stores the text under a format named after the container type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CopyCopies : Action
    {
        public CopyCopies(IEditor editor)
          : base(editor)
        {
        }

        public override string Id
        {
            get { return "CopyCopies"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.C, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (IsBusy)
                return;

            // Virtual selections are included as well as real ones, so either kind can be copied.
            List<Copy> copies = CurrentCopies.GetRealOrVirtualSelected();
            if (!copies.Any())
                return;

            CopyCopiesToClipboard(copies.AsReadOnly(), ProjectDefinition);
        }

        public static void CopyCopiesToClipboard(ReadOnlyCollection<Copy> copies, ProjectDefinition projectDefinition)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    // Copies whose source group is Guid.Empty are not grouped and add nothing;
                    // each other copy contributes the group looked up by its id.
                    ReadOnlyCollection<Group> groups = copies.Where(c => c.Source.Group != Guid.Empty)
                        .Select(c => projectDefinition.Project.PatternGroups[c.Source.Group]).ToList().AsReadOnly();
                    Operations.Write(new ClipboardCopyContainer(projectDefinition.Project.ToolReferences, copies, groups), xw, null);
                    ClipboardEx.SetData(ClipboardFormat, sw.GetStringBuilder().ToString());
                }
            }
        }

        /// <summary>
        /// The format is keyed by the container's full type name, so only readers asking for that
        /// same name will pick up this data.
        /// </summary>
        public static readonly string ClipboardFormat = typeof(ClipboardCopyContainer).FullName;
    }
}
