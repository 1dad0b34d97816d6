using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows.Data;
using Quaneren.Core.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.FileSystem
{
    /// <summary>
    /// <para>Represents a collection foron-screen recent items.</para>
    /// </summary>
    /// <seealso cref="System.Collections.ObjectModel.ObservableCollection{RecentItem}" />
    [CollectionDataContract(Namespace = "http://schemas.datacontract.org/2004/07/Quaneren.PatternSmith.FileSystem")]
    public class RecentItemCollection : ObservableCollection<RecentItem>
    {
        #region Private Fields

        /// <summary>
        /// Cached by the View property, so the filter is attached only once per collection
        /// instance.
        /// </summary>
        private ICollectionView _view;

        /// <summary>
        /// Text with which to search for recent media.
        /// </summary>
        private string _searchString;

        /// <summary>
        /// The maximum count of items in the recent list.
        /// </summary>
        [DataMember(Name = "MaximumCount")]
        private int _maximumCount = 100;

        #endregion

        #region Public constructors

        /// <summary>
        /// <para>Initializes a new instance of a <see cref="RecentItemCollection"/> class.</para>
        /// </summary>
        /// <remarks>
        /// <para>The maximum count of items in the recent collection will be set to the
        /// default value of 100 and can be changed via the
        /// <see cref="MaximumCount"/> property.</para>
        /// </remarks>
        public RecentItemCollection()
        { }

        /// <summary>
        /// <para>Initializes a new instance of a <see cref="RecentItemCollection"/> class with the
        /// specified maximum item count.</para>
        /// </summary>
        /// <param name="maximumCount">The maximum number of items in this collection.
        /// The <see cref="MaximumCount"/> is set to the specified value and can be
        /// changed via the <see cref="MaximumCount"/> property.</param>
        public RecentItemCollection(int maximumCount)
        {
            // No check is made here; zero or a negative value is kept as given and only takes
            // effect when items are trimmed, which leaves the list empty.
            this._maximumCount = maximumCount;
        }

        /// <summary>
        /// <para>Initializes a new instance of a <see cref="RecentItemCollection"/> class.</para>
        /// </summary>
        /// <param name="items">The items with which to initialize this collection.</param>
        /// <remarks>
        /// <para>The maximum count of items in the recent collection will be set to the
        /// default value of 100 and can be changed via the
        /// <see cref="MaximumCount"/> property. The items in the specified collection
        /// will be added to this collection until the maximum count is reached.</para>
        /// </remarks>
        public RecentItemCollection(IEnumerable<RecentItem> items)
        {
            // Items come in order and anything past the cap is dropped, so with a cap of 100 and
            // 150 input items only the first 100 are kept.
            foreach (var item in items)
            {
                if (this.Count >= this._maximumCount)
                { return; }

                this.Add(item);
            }
        }

        #endregion

        #region Private Methodss

        /// <summary>
        /// Removes items from this collection untils this collection contains no more
        /// items than specified by the <see cref="MaximumCount"/> property.
        /// </summary>
        /// <remarks>This method does not consider <see cref="RecentItem.IsPinned"/>
        /// when removing items.</remarks>
        private void ConstrainToMaximumCount()
        {
            // Trimming always keeps the front of the list, so the newest entries are expected at
            // index 0.
            if (this.Count <= this.MaximumCount) 
            { return; }

            // The excess is copied to a list first because removing while enumerating the
            // collection itself would throw; with 120 items and a cap of 100, items 100 to 119 are
            // removed.
            var itemsToRemove = Enumerable.Skip(this, this.MaximumCount).ToList();
            foreach (var item in itemsToRemove)
            {
                this.Remove(item);
            }
        }

        /// <summary>
        /// Gets a new instance of a <see cref="DataContractSerializer"/> for serializing and
        /// deserializing this type.
        /// </summary>
        /// <returns>
        /// A new instance of a <see cref="DataContractSerializer"/> for serializing and
        /// deserializing this type.
        /// </returns>
        private static DataContractSerializer GetSerializer()
        {
            // The root name and namespace must match files written earlier, or reading an existing
            // recent list fails.
            return new DataContractSerializer(typeof(RecentItemCollection), "Recent", "http://www.quaneren.com/xml/recent");
        }

        /// <summary>
        /// Writes the collection as WriteObject does, with the maximum count as an attribute of
        /// the root element, because a collection data contract writes only its items.
        /// </summary>
        private static void WriteObject(DataContractSerializer serializer, Stream stream, RecentItemCollection collection)
        {
            using (var writer = XmlDictionaryWriter.CreateTextWriter(stream, System.Text.Encoding.UTF8, false))
            {
                serializer.WriteStartObject(writer, collection);
                writer.WriteAttributeString("MaximumCount", XmlConvert.ToString(collection._maximumCount));
                serializer.WriteObjectContent(writer, collection);
                serializer.WriteEndObject(writer);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false rather than throwing, so a failed save leaves the caller with its
        /// in-memory list.
        /// </summary>
        public static bool Serialize(string filePath, RecentItemCollection collection)
        {
            var serializer = GetSerializer();

            try
            {
                using (var fileResult = FileUtilities.CallabexOpenStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, defaultDelayBetweenAttempts: 100))
                {
                    WriteObject(serializer, fileResult.Stream, collection);
                }
                return true;
            }
            catch { /* If nothing works we will just live with our original data instead of persisting the recent file data. */ } 
            
            // A second attempt is made only after the old file has been deleted, in case the
            // existing file blocked the first write.
            if (FileUtilities.DeleteFileAndWait(filePath))
            {
                // Now we can try to open the file and write to it without worrying about the existing file.

                try
                {
                    using (var fileResult = FileUtilities.CallabexOpenStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, defaultDelayBetweenAttempts: 100))
                    {
                        WriteObject(serializer, fileResult.Stream, collection);
                    }
                    return true;
                }
                catch { }
            }

            return false;
        }

        public static RecentItemCollection Deserialize(string filePath)
        {
            // Failures to open or read propagate to the caller, unlike Serialize, which swallows
            // them.
            using (var fileResult = FileUtilities.CallabexOpenStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None, defaultDelayBetweenAttempts: 100))
            {
                var serializer = GetSerializer();
                var reader = XmlDictionaryReader.CreateTextReader(fileResult.Stream, XmlDictionaryReaderQuotas.Max);
                reader.MoveToContent();
                var maximumCount = reader.GetAttribute("MaximumCount");
                var result = (RecentItemCollection)serializer.ReadObject(reader);
                
                // The stored MaximumCount is read from the root element's attribute, so trimming is
                // applied against the saved cap; a file written without it keeps the default.
                if (maximumCount != null)
                    result._maximumCount = XmlConvert.ToInt32(maximumCount);
                result.ConstrainToMaximumCount();

                return result;
            }
        }
        public bool Serialize(string filePath) => Serialize(filePath, this);

        private ICollectionView GetView()
        {
            var view = CollectionViewSource.GetDefaultView(this);
            // Matching is a case-insensitive substring test on Name; a null, empty or whitespace
            // search string lets every item through.
            view.Filter = (i) => !string.IsNullOrWhiteSpace(this._searchString) ? ((RecentItem)i).Name.ToLower().Contains(this._searchString.ToLower()) : true;
            return view;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the default collection view created from this collection.
        /// </summary>
        public ICollectionView View
        {
            get { return this._view ?? (this._view = GetView()); }
        }

        /// <summary>
        /// Gets and sets the maximum count of items in this collection.
        /// </summary>
        /// <remarks>
        /// <para>Setting this value removes items in excess of it from the end of the collection.</para>
        /// </remarks>
        public int MaximumCount
        {
            get { return this._maximumCount; }
            set 
            { 
                this._maximumCount = value;
                this.ConstrainToMaximumCount();
            }
        }

        /// <summary>
        /// Gets and sets the text with which to search for items in this collection.
        /// </summary>
        public string SearchString
        {
            get { return this._searchString; }
            set 
            { 
                this._searchString = value;
                // Refreshing re-runs the filter, which reads the field on every call, so the field
                // must be set before this call.
                this.View.Refresh();
            }
        }

        #endregion
    }
}
