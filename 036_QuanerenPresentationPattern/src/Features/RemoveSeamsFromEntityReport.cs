/*
 * Undo-history entry for seam removal: the title and description are fixed resources and the image
 * is "Delete". Details is built from the old and new entities under a fixed label.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Pattern.Features
{
    public class RemoveSeamsFromEntityReport : OperationReport
    {
        /// <summary>
        /// Only Details is stored. The other properties return a resource string or a constant each
        /// time they are read.
        /// </summary>
        public RemoveSeamsFromEntityReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {     
            Details = EntityReportHelpers.BuildEntityIdentificationList("The following entities were replaced:", oldEntities, newEntities);
        }         
        public override string Title         
        {             
            get
            {                 
                return Resources.RemoveSeamsUndoTitle;
            }
        }         
        public override string Description         
        {             
            get
            {                 
                return Resources.RemoveSeamsUndoDescription;
            }
        }         
        public override string ImageName         
        {             
            get             
            {                 
                return "Delete";
            }
        }

        public override string Details { get; }     
        }
    }
