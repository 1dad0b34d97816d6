using Quaneren.Core;
using Quaneren.Core.Entities;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Сводные свойства нескольких текстовых элементов.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class ConsolidatedTextProperties : ConsolidatedElementProperties
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ConsolidatedTextProperties"/>.
        /// </summary>
        /// <param name="editor">
        /// Editor с визуальным представлением свойств.
        /// </param>
        /// <param name="entities">
        /// Геометрия элементов.
        /// </param>
        public ConsolidatedTextProperties(IEditor editor, List<Entity> entities) : base(editor, entities)
        {
            // Geometry is built once from the list passed in, so entities added to that list later
            // are not included.
            this.Geometry = new ConsolidatedTextGeometry(editor, entities);
        }

        /// <summary>
        /// Заголовок представления свойств элемента.
        /// </summary>
        public override string Header
            => Core.Properties.Resources.TextPropertiesLabel;

        /// <summary>
        /// Геометрия элементов.
        /// </summary>
        public override ConsolidatedElementGeometry Geometry { get; }

        /// <summary>
        /// Имя файла изображения этого элемента.
        /// </summary>
        public override string ImageName => "Text";
    }
}
