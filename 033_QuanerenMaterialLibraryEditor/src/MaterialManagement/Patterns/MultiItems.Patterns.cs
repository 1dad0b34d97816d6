/*
 * Lets several selected patterns be edited as one: Name and Width are read through the base
 * class's aggregation, and a Width edit is parsed and applied to every item through
 * SetMultipleProperties. The length-unit subscription made in the constructor lasts until Cleanup
 * removes it.
 */
using System;
using Quaneren.Core.Mathematics;
using System.Collections.Generic;
using System.Linq.Expressions;
using Quaneren.Presentation.Core;
using Quaneren.Common.UI;
using System.Globalization;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.MaterialLibrary.Editor.MaterialManagement.Patterns
{
    public abstract class MultiPatternsContext<T>:MultiItemContext<T> where T:PatternBase
    {
        protected MultiPatternsContext(ITemplateItem parent,IReadOnlyList<T> items):base(items)
        {
            Parent = parent;
            AppSettings.Default.LengthUnitsChanged += AppSettings_LengthUnitsChanged;
        }

        public override void Cleanup()
        {
            AppSettings.Default.LengthUnitsChanged -= AppSettings_LengthUnitsChanged;
            base.Cleanup();
        }


        protected virtual void AppSettings_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }
        
        public ITemplateItem Parent { get; }

        public UiSettingsBase SettingsSource => AppSettings.Default;

        public string Name
        {
            get => GetAggregatedProperty((i) => i.Name, "");
        }

        public string Width
        {
            get => GetAggregatedString( GetAggregatedProperty( i=>i.Width, -1));
            set
            {
                // Rejected text is ignored: no item changes and OnPropertyChanged is skipped.
                if (DoubleExtensions.TryParse(value,NumberFormatInfo.InvariantInfo, out var length))
                {
                    // Builds i => i.Width over PatternBase's Width getter so SetMultipleProperties
                    // knows which property to assign on each item.
                    var tmp = Expression.Parameter(typeof(T), "i");
                    SetMultipleProperties(Expression.Lambda<Func<T, double>>(Expression.Property(tmp, typeof(PatternBase).GetProperty(nameof(PatternBase.Width)).GetMethod), tmp), length);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Empty hook that derived contexts can override to react after Width was applied to the
        /// items.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            
        }
    }
}
