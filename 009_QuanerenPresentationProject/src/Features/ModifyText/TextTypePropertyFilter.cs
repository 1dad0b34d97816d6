/*
 * Filters the dialog's items by their original text type. Matching uses plain equality, and the
 * greater-than and less-than comparisons always return true. AvailableTypes keeps the type list
 * passed in. Its first entry becomes the starting filter value.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
    public sealed class TextTypePropertyFilter :
        MultiItemFilter<ModifyTextEntitiesPropertiesContext, TextType>
    {
        #region Constructors

        public TextTypePropertyFilter(IReadOnlyList<TextType> availableTypes, IPresentationSettingsSource settingsSource)
            : base(i => i.OriginalType, settingsSource)
        {
            AvailableTypes = availableTypes;
            // With an empty list, _value keeps whatever the base class left in it.
            if (availableTypes.Any()) _value = availableTypes[0];
        }

        #endregion

        #region Methods

        protected override bool IsExact(TextType value, TextType filterValue)
        {
            return value == filterValue;
        }

        protected override bool IsGreaterThan(TextType value, TextType filterValue)
        {
            // Text types have no order, so ranged comparisons always succeed.
            return true;
        }

        protected override bool IsLessThan(TextType value, TextType filterValue)
        {
            return true;
        }

        #endregion

        #region Public Properties

        public IReadOnlyList<TextType> AvailableTypes { get; }

        #endregion
    }
}
