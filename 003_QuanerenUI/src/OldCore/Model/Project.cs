using System;

namespace Quaneren.Core
{
    /// <summary>
    /// An old-generation project: patterns, the materials they are nested on and free user data.
    /// OpeningKey is the licence key the project was opened with (none for a new one).
    /// </summary>
    public class Project
    {
        private PatternCollection _patterns = new PatternCollection();
        private MaterialCollection _materials = new MaterialCollection();
        private UserData _userData = new UserData();

        public Project()
        {
            _materials.Add(new Material());
            _materials.CurrentIndex = 0;
        }

        public PatternCollection Patterns
        {
            get { return _patterns; }
        }

        public MaterialCollection Materials
        {
            get { return _materials; }
        }

        public UserData UserData
        {
            get { return _userData; }
        }

        public Guid OpeningKey { get; set; }

        /// <summary>
        /// Empties the project for new work; only allowed with the right to edit, so false leaves
        /// the project as it was.
        /// </summary>
        public bool NewProject()
        {
            if (!PskRights.Current.IsKeyAllowed(PskRights.EditOperation, PskRights.NoKey))
                return false;
            _patterns.Clear();
            _userData.Clear();
            OpeningKey = PskRights.NoKey;
            _materials.BeginUpdate();
            _materials.Clear();
            _materials.Add(new Material());
            _materials.CurrentIndex = 0;
            _materials.EndUpdate();
            return true;
        }
    }
}
