/*
 * Base for bill-of-materials collections that are observable and expose their contents as a string
 * table. Each collection requires a non-null settings source, and subclasses supply header names
 * and per-row cell strings that are expected to line up position by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Production
{
    /// <summary>
    /// A base class for collections of <see cref="BomFabricItem"/> and <see cref="BomPartItem"/>.
    /// </summary>
    /// <typeparam name="T">The type of item contained in the collection.</typeparam>
    public abstract class BomItemCollectionBase<T> : ObservableCollection<T>
    {
        #region Variables

        private readonly IPresentationSettingsSource _settingsSource;

        #endregion

        #region Constructors/Destructors

        protected BomItemCollectionBase(IPresentationSettingsSource settingsSource)
        {
            // A null settings source throws ArgumentNullException, so SettingsSource is never null
            // afterwards.
            _settingsSource = settingsSource ?? throw new ArgumentNullException("settingsSource");
        }

        #endregion

        #region Properties

        public IPresentationSettingsSource SettingsSource
        {
            get { return _settingsSource; }
        } 

        #endregion

        #region Methods

        /// <summary>
        /// Header strings, in the same order as the cells from GetColumnValues.
        /// </summary>
        public abstract IEnumerable<string> ColumnNames { get; }

        /// <summary>
        /// Cell strings for the item at the given index.
        /// </summary>
        public abstract IEnumerable<string> GetColumnValues(int itemIndex);

        #endregion
    }
}
