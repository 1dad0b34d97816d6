/*
 * Pairs a client API instance with a material group path, as data for an event about the default
 * group changing; neither value is checked.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class DefaultGroupChangedEventArgs : EventArgs
	{
		#region Public Constructors

		public DefaultGroupChangedEventArgs(MaterialLibraryClientApi clientApi, string groupPath)
		{
			ClientApi = clientApi;
			GroupPath = groupPath;
		}

		#endregion

		#region Public Properties

		public MaterialLibraryClientApi ClientApi { get; }

		public string GroupPath { get; }

		#endregion
	}
}
