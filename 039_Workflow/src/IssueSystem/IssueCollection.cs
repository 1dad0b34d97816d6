/*
 * Keeps issues in a list guarded by one lock object, and every member that touches the list takes
 * that lock. Enumeration walks a copy made under the lock, so adding or removing during a loop
 * leaves the loop unaffected. Adding an issue stamps it with the collection's controller, which is
 * what its view command later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Workflow.IssueSystem
{
	public class IssueCollection : ICollection<Issue>
	{
		#region Private/Internal Fields

		private readonly List<Issue> _list     = new List<Issue>();
		private readonly object      _listLock = new object();

		#endregion Private/Internal Fields

		#region Constructors

		public IssueCollection( IIssueController issueController ) { IssueController = issueController; }

		#endregion Constructors

		#region Instance Methods

		/// <summary>Implementation of <see cref="IEnumerable{T}" />.</summary>
		public IEnumerator<Issue> GetEnumerator() { lock( _listLock ) return new List<Issue>( _list ).GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public void Add( Issue item )
		{
			lock( _listLock )
			{
				// Null items are dropped silently; duplicates are not checked, so one issue can be
				// stored twice.
				if( item == null ) return;

				// Replaces any controller the issue already had.
				item.IssueController = IssueController;
				_list.Add( item );
			}
		}

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public void Clear() { lock( _listLock ) _list.Clear(); }

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public bool Contains( Issue item ) { lock( _listLock ) return _list.Contains( item ); }

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public void CopyTo( Issue[] array, int arrayIndex ) { lock( _listLock ) _list.CopyTo( array, arrayIndex ); }

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public bool Remove( Issue item ) { lock( _listLock ) return _list.Remove( item ); }

		#endregion Instance Methods

		#region Instance Properties

		/// <summary>
		/// Fixed at construction; each added issue receives this value.
		/// </summary>
		public IIssueController IssueController { get; }

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public int Count { get { lock( _listLock ) return _list.Count; } }

		/// <summary>Implementation of <see cref="ICollection{T}" />.</summary>
		public bool IsReadOnly => false;

		#endregion Instance Properties
	}
}
