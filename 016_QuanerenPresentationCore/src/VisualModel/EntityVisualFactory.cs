/*
 * Turns an Entity into an EntityVisual: the geometry builder chosen for the entity makes the main
 * Path, each dynamic entity of a ContinuousEntity gets its own Path, and a part template id is
 * resolved against the default library into an icon Image with a tooltip. Create returns null when
 * no builder exists or the builder makes no shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.PatternEditing.Part;

namespace Quaneren.Presentation.Core.VisualModel
{
    public sealed class EntityVisualFactory
    {
        private readonly IToolHost _host;
        private readonly IToolMapSource _toolMapSource;

        public EntityVisualFactory(IToolHost host, IToolMapSource toolMapSource)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));

            if (toolMapSource == null)
                throw new NullReferenceException("A required dependency was null.");

            _host = host;
            _toolMapSource = toolMapSource;
        }

        /// <summary>
        /// A lazy sequence that yields nothing for non-continuous entities; Create turns it into a
        /// dictionary keyed by DynamicEntity, where a repeated key would throw.
        /// </summary>
        private IEnumerable<KeyValuePair<DynamicEntity, Path>> MakeDynamicEntityShapes(Entity entity)
        {
            if (!(entity is ContinuousEntity continuousEntity))
                yield break;

            foreach (var dynEnt in continuousEntity.DynamicEntities)
            {
                var shape = GeometryBuilder.BuildDynamicEntity(continuousEntity, dynEnt, _toolMapSource);
                yield return new KeyValuePair<DynamicEntity, Path>(dynEnt, shape);
            }
        }

        /// <summary>
        /// Returns null without a part template id. Uses the first library member whose template id
        /// matches; with no match the Image has no source and a "(Missing Data)" text tooltip, and
        /// a matched group with no icon gives no source but keeps the template tooltip view.
        /// </summary>
        private static Image GetPartImage(Entity entity)
        {
            if (string.IsNullOrWhiteSpace(entity.PartTemplateId))
                return null;

            var lib = LibraryManager.Default.Library;
            var groupMember = lib.Root.GetAllGroupMembers().FirstOrDefault(m => m.Template.UniqueId == entity.PartTemplateId);
            var iconId = groupMember?.Group.FindIconGuid() ?? Guid.Empty;
            var source = iconId != Guid.Empty ? LibraryManager.Default.GetIcon(iconId.ToString()) : null;
            var tooltip = groupMember == null
                ? $"{entity.PartTemplateId} (Missing Data)"
                : (object)new PartBrowserItemToolTipView { DataContext = groupMember.Template };

            return new Image { Source = source, ToolTip = tooltip };
        }

        public EntityVisual Create(Entity entity, bool isInteractive = true)
        {
            var builder = GeometryBuilder.GetBuilder(entity, _toolMapSource);
            if (builder == null)
                return null;

            var shape = builder.Make();
            if (shape == null)
                return null;

            var dynamicEntityShapes = MakeDynamicEntityShapes(entity).ToDictionary(p => p.Key, p => p.Value);
            var partImage = GetPartImage(entity);

            return new EntityVisual(_host, entity, shape, dynamicEntityShapes, partImage, isInteractive);
        }
    }
}
