/*
 * Describes a flip for the undo history: the flipped originals become its items, and the title,
 * description and image name are chosen by direction.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class FlipReport : OperationReport
    {
        public FlipReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, FlipDirection flipDirection)
        {
            SetItems(oldEntities);        
            // The title comes from GetTitle, given both the Element and Elements title resources.
            // A direction other than the two handled throws, so no report is created for it.
            switch (flipDirection)
            {
                case FlipDirection.Horizontal:
                    Title = GetTitle(Resources.FlipElementHorizontalUndoTitle, Resources.FlipElementsHorizontalUndoTitle);        
                    Description = Resources.FlipElementsHorizontalUndoDescription;  
                    ImageName = "FlipHorizontal";                        
                break;             
                case FlipDirection.Vertical:             
                    Title = GetTitle(Resources.FlipElementVerticalUndoTitle, Resources.FlipElementsVerticalUndoTitle); 
                    Description = Resources.FlipElementsVerticalUndoDescription;  
                    ImageName = "FlipVertical";                      
                    break;             
                default:                 
                    throw new ArgumentOutOfRangeException("flipDirection", flipDirection, null);
            }         
            // Details is built from the old and new entities, labelled with the direction name,
            // such as Horizontal.
            Details = EntityReportHelpers.BuildEntityIdentificationList($"Flip Direction: {flipDirection}", oldEntities, newEntities);
        }
        /// <summary>
        /// All four values are get-only and fixed at construction.
        /// </summary>
        public override string Title { get; }         
        public override string Description { get; }         
        public override string ImageName { get; }

        public override string Details { get; }
    }
}
