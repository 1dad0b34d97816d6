/*
 * Event data with no values; it only marks that the library was saved.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibrarySavedEventArgs : EventArgs
	{
		#region Public Constructors

		public LibrarySavedEventArgs() { }

		#endregion
	}
}
