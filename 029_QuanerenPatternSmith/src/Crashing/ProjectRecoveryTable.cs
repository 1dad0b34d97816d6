/*
 * List of recovery entities plus the index of the active one, persisted as XML with
 * DataContractSerializer. Every IList member forwards to the private list. Save writes the whole
 * object and swallows failures; Load returns null when the file cannot be opened.
 */
using Quaneren.Core.IO;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Quaneren.PatternSmith.Crashing
{
	/// <summary>
	/// Data structure that holds project recovery information in the form of <see cref="ProjectRecoveryEntity" />
	/// </summary>
	[DataContract(Name = "ProjectRecoveryTable")]
	public class ProjectRecoveryTable: IList<ProjectRecoveryEntity>
	{
		#region IEnumerable<ProjectRecoveryEntity> Implementation

		public IEnumerator<ProjectRecoveryEntity> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
		#region ICollection<ProjectRecoveryEntity> Implementation

		public void Add(ProjectRecoveryEntity item)
		{
			_list.Add(item);
		}

		public void Clear()
		{
			_list.Clear();
		}

		public bool Contains(ProjectRecoveryEntity item)
		{
			return _list.Contains(item);
		}

		public void CopyTo(ProjectRecoveryEntity[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public bool Remove(ProjectRecoveryEntity item)
		{
			return _list.Remove(item);
		}

		public int Count => _list.Count;

        public bool IsReadOnly => false;

        #endregion
		#region IList<ProjectRecoveryEntity> Implementation

		public int IndexOf(ProjectRecoveryEntity item)
		{
			return _list.IndexOf(item);
		}

		public void Insert(int index, ProjectRecoveryEntity item)
		{
			_list.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}

		public ProjectRecoveryEntity this[int index]
		{
			get { return _list[index]; }
			set { _list[index] = value; }
		}

		#endregion

		#region Properties

		public int ActiveEntityIndex
		{
			get { return _activeEntityIndex; }
			set { _activeEntityIndex = value; }
		}
		
		/// <summary>
		/// -1 yields null, while any other index outside 0 to Count-1 makes the list indexer throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public ProjectRecoveryEntity ActiveEntity => _activeEntityIndex != -1
                                                         ? this[_activeEntityIndex]
                                                         : null;

        #endregion

        #region Methods

        public void Save(string destinationFile)
        {
            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the previous
                // table; any exception is swallowed and callers get no sign of failure.
                using(FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(destinationFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
                {
                    DataContractSerializer serializer = new DataContractSerializer(GetType());
                    using(XmlWriter writer = XmlWriter.Create(result.Stream))
                    {
                        serializer.WriteObject(writer, this);
                    }
                }
            }
            catch
            {}
        }

        public static ProjectRecoveryTable Load(string sourceFile)
        {
            using(FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, false))
            {
                // Only a failed open yields null; a file that opens but does not deserialize lets
                // the ReadObject exception reach the caller.
                if (result.Success)
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(ProjectRecoveryTable));

                    return (ProjectRecoveryTable)serializer.ReadObject(result.Stream);
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// DataContractSerializer does not run field initializers when deserializing, so an XML
        /// document lacking a member leaves the list null or the active index 0 instead of -1.
        /// </summary>
        [DataMember(Name = "List")]
		private readonly List<ProjectRecoveryEntity> _list = new List<ProjectRecoveryEntity>();

		[DataMember(Name="ActiveEntityIndex")]
		private int _activeEntityIndex = -1;
	}
}
