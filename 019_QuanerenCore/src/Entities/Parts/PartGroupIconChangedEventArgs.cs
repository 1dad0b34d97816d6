/*
 * Describes an icon change on a part group, with the source file name and the old and new Guids,
 * and passes a fixed -1 as the base's second argument.
 */
using System;

namespace Quaneren.Core.Entities.Parts
{
	public class PartGroupIconChangedEventArgs : PartGroupEventArgs
	{
		private readonly string _fileName;
		private readonly Guid _oldGuid;
		private readonly Guid _newGuid;

		public PartGroupIconChangedEventArgs(PartGroup group, string fileName, Guid oldGuid, Guid newGuid)
			: base(group, -1)
		{
			_fileName = fileName;
			_oldGuid = oldGuid;
			_newGuid = newGuid;
		}

		public string FileName => _fileName;
		public Guid OldGuid => _oldGuid;
		public Guid NewGuid => _newGuid;
	}
}
