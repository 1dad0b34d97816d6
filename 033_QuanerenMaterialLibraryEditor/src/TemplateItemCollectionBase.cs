using Quaneren.MaterialLibrary.Editor.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Quaneren.MaterialLibrary.Editor
{    
    public abstract class TemplateItemCollectionBase : List<TemplateItemBase>
    {
        private const int MaximumGradientStops = 3;
        
        protected TemplateItemCollectionBase()        
        {
        }

        protected TemplateItemCollectionBase(IEnumerable<TemplateItemBase> collection) : base(collection)
        {
        }

        protected TemplateItemCollectionBase(List<TemplateItemBase> collection) : base(collection)
        {
        }

        public virtual string Name => Resources.MultipleMaterialsWithEllipsis;     

        private Brush GetLinearGradientBrush()
        {
            var items = Count > MaximumGradientStops ? this.Take(MaximumGradientStops).ToList() : this;

            var gradientStopCollection = new GradientStopCollection(items.Select(item =>
                new {item, offset = IndexOf(item) / (double) (items.Count - 1)}).Select(e =>
                new GradientStop(e.item.Color.Color, e.offset)));

            return new LinearGradientBrush(gradientStopCollection, new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
        }

        public virtual Brush Brush => GetLinearGradientBrush();
    }
}
