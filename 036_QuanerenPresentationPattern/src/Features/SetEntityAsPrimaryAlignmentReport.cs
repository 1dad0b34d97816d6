/*
 * Undo-history entry for setting the primary alignment entity: the title, description and
 * "PrimaryAlignment" image are fixed, and Details is built once from the old and new entities.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Features
{
    public class SetEntityAsPrimaryAlignmentReport : OperationReport
    {
        /// <summary>
        /// Only Details is stored, built with the label "The following entities were replaced:". No
        /// items are set.
        /// </summary>
        public SetEntityAsPrimaryAlignmentReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {     
            Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);         
        }         
        public override string Title         
        {             
            get
            {                 
                return Properties.Resources.PrimaryAlignmentElementUndoTitle;
            }
        }         
        public override string Description         
        {             
            get
            {
                return Properties.Resources.PrimaryAlignmentElementUndoDescription;
            }
        }         
        public override string ImageName         
        {             
            get             
            {                 
                return "PrimaryAlignment";
            }
        }

        public override string Details { get; }     
        }
    }
