/*
 * Undo-history entry for reversing entities: the originals are its items, and Details is built
 * from the old and new entities under a fixed label.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ReverseEntitiesReport : OperationReport
    {
        public ReverseEntitiesReport(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities)
        {         
            SetItems(oldEntities);         
            Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were reversed:", oldEntities, newEntities);
        }         
        /// <summary>
        /// GetTitle computes the title on every read from the Element and Elements resources. The
        /// description and image name are constants.
        /// </summary>
        public override string Title         
        {             
            get
            {                 
                return this.GetTitle(Properties.Resources.ReverseElementUndoTitle, Properties.Resources.ReverseElementsUndoTitle);
            }
        }         
        public override string Description         
        {             
            get
            {                 
                return Properties.Resources.ReverseElementsUndoDescription;
            }
        }         
        public override string ImageName         
        {             
            get             
            {                 
                return "Reverse";
            }
        }

        public override string Details { get; }     
        }
    }
