/*
 * Carries an archive path and a fixed list of material ids for a texture removal task.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.Nesting.MaterialLibrary.TaskStates
{
    internal class TexturesRemoveTaskState
    {
        private readonly string _archivePath;
        private readonly ReadOnlyCollection<string> _materialIds;


        public TexturesRemoveTaskState(string archivePath, IEnumerable<string> materialIds)
        {
            _archivePath = archivePath;
            // ToList copies the ids, so later changes to the caller's sequence do not show here. A
            // null sequence throws. The path is not validated here.
            _materialIds = materialIds.ToList().AsReadOnly();
        }


        public string ArchivePath
        {
            get { return _archivePath; }
        }

        public ReadOnlyCollection<string> MaterialIds
        {
            get { return _materialIds; }
        }
    }
}
