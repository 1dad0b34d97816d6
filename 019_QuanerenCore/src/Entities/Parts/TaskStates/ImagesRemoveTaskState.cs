/*
 * Holds the inputs for a task that removes images from an archive: the archive path and the unique
 * ids of the images to remove.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Entities.Parts.TaskStates
{
    internal class ImagesRemoveTaskState
    {
        private readonly String _archivePath;
        private readonly ReadOnlyCollection<String> _uniqueIds;

        public ImagesRemoveTaskState(String archivePath, IEnumerable<String> uniqueIds)
        {
            _archivePath = archivePath;
            // ToList copies the ids when the object is built, so later changes to the caller's
            // sequence do not reach this state; a null sequence throws inside ToList.
            _uniqueIds = uniqueIds.ToList().AsReadOnly();
        }

        public String ArchivePath
        {
            get { return _archivePath; }
        }

        public ReadOnlyCollection<String> UniqueIds
        {
            get { return _uniqueIds; }
        }
    }
}
