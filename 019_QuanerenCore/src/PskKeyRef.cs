/*
 * Holds one mutable key reference (a GUID, a class string and a description); PskRights keeps
 * ordered lists of these for each operation.
 */
using System;

namespace Quaneren.Core {
	internal class PskKeyRef {
		private Guid _id;
		private string _strClass, _strDesc;

		public PskKeyRef(Guid id, string strClass, string strDesc) {
			_id = id;
			_strClass = strClass;
			_strDesc = strDesc;
		}

		public Guid ID {
			get { return _id; }
			set { _id = value; }
		}

		public string Class {
			get { return _strClass; }
			set { _strClass = value; }
		}

		public string Description {
			get { return _strDesc; }
			set { _strDesc = value; }
		}
	}
}
