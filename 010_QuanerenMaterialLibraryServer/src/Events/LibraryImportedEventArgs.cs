/*
 * Reports a finished library import with four values. They are the pipe client and server
 * information, how many changes the import made, the change event to publish and the notification
 * source that tracked progress. All four are stored as given, without checks.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.IO;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibraryImportedEventArgs : EventArgs
	{
		#region Public Constructors

		public LibraryImportedEventArgs(NamedPipeClientServerInformation clientServerInformation, int changeCount, NamedPipeChangeEvent changeEvent, IProcessNotificationSource notificationSource)
		{
			ClientServerInformation = clientServerInformation;
			ChangeCount = changeCount;
			ChangeEvent = changeEvent;
			NotificationSource = notificationSource;
		}

		#endregion

		#region Public Properties

		public NamedPipeClientServerInformation ClientServerInformation { get; }

		public int ChangeCount { get; }

		public NamedPipeChangeEvent ChangeEvent { get; }

		public IProcessNotificationSource NotificationSource { get; }

		#endregion
	}
}
