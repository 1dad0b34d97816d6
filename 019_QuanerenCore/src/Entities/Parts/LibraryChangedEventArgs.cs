/*
 * Carries the previous and new Library for a library change; either may be null, because
 * Library.Load can return null.
 */
using System;

namespace Quaneren.Core.Entities.Parts
{
	public class LibraryChangedEventArgs : EventArgs
	{
		private readonly Library _oldLibrary;
		private readonly Library _newLibrary;

		public LibraryChangedEventArgs(Library oldLibrary, Library newLibrary)
		{
			_oldLibrary = oldLibrary;
			_newLibrary = newLibrary;
		}

		public Library OldLibrary => _oldLibrary;
		public Library NewLibrary => _newLibrary;
	}
}
