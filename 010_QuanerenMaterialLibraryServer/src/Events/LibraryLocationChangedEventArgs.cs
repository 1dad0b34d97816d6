/*
 * Carries a new library location and whether clients should reload; the flag is true unless the
 * caller passes false.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibraryLocationChangedEventArgs : EventArgs
	{
		#region Public Constructors

		public LibraryLocationChangedEventArgs(string location, bool isReloadingClients = true)
		{
			Location = location;
			IsReloadingClients = isReloadingClients;
		}

		#endregion

		#region Public Properties

		public string Location { get; }

		public bool IsReloadingClients { get; }

		#endregion
	}
}
