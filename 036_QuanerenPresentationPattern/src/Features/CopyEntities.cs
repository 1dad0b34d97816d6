/*
 * Serializes entities together with a tool reference map into XML text. That text goes on the
 * clipboard under a format named after ClipboardEntityContainer's full type name, the same format
 * PasteEntities checks and reads. Execute empties the pseudo-clipboard first, so a following paste
 * uses the clipboard path instead of a pending cut. It then asks the paste command to re-evaluate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Clipboard;

namespace Quaneren.Presentation.Pattern.Features
{
    public class CopyEntities : Feature
    {
        /// <summary>
        /// Shared key for writing here and for ContainsData and GetContainerFromClipboard in
        /// PasteEntities.
        /// </summary>
        public static readonly string ClipboardFormat = typeof(ClipboardEntityContainer).FullName;

        public CopyEntities(IEditor editor)
            : base(editor)
        {
        }

        public static void CopyToClipboard(IEnumerable<Entity> entities, 
            System.Collections.ObjectModel.ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var writer = new XmlTextWriter(stringWriter))
                {
                    var entityCollection = new EntityCollection(entities);
                    Operations.Write(new ClipboardEntityContainer(toolReferenceMap, entityCollection), writer);
                    // The whole XML document is stored as a single string under ClipboardFormat.
                    ClipboardEx.SetData(ClipboardFormat, stringWriter.GetStringBuilder().ToString());
                }
            }
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            ClearEntitiesFromPseudoClipboard();

            CopyToClipboard(EntityVisuals.GetRealOrVirtualSelectedInteractive(), EditingSource.ToolReferenceMap);

            // Lets the paste command enable itself now that clipboard data exists.
            GetFeature<PasteEntities>().Command.RaiseCanExecuteChanged();
            return null;
        }

        public override bool CanExecute()
        {
            var result = IsIdle && Editor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any();
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        public override event EventHandler CanExecuteChanged;
    }
}
