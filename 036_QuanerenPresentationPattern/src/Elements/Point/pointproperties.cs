using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    /// <summary>
    /// Точка.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class PointProperties : ElementProperties
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="PointProperties"/>.
        /// </summary>
        public PointProperties(IEditor editor, Quaneren.Core.Entities.Entity entity) : base(editor, entity)
        {
            // Geometry is created once here and never replaced, so the panel and its handles
            // always work on the entity passed at construction.
            this.Geometry = new PointGeometry(editor, entity);
        }

        /// <summary>
        /// Заголовок представления свойств элемента.
        /// </summary>
        public override string Header
            => Core.Properties.Resources.PointPropertiesLabel;

        /// <summary>
        /// Имя файла изображения этого элемента.
        /// </summary>
        public override string ImageName => "Points";

        /// <summary>
        /// Геометрия элемента.
        /// </summary>
        public override ElementGeometry Geometry { get; }
    }
}
