/*
 * Loads a rights document once from a path and checks it through a binder. It then builds the
 * single shared PskRights that maps operation GUIDs to ordered key lists, plus a per-key lock-in
 * table. If the check fails, the shared rights allow only read-only opening with the tutorial key.
 * Initialize must run before Current, ChooseRights or any lookup, since Current throws until then.
 * Building works through a cursor: AddOp selects a list in _map, and each following AddKeyRef
 * appends to that list, so the order of these calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Security.Unlock;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Quaneren.Psxml;

namespace Quaneren.Core {
	public class PskRights {
		/// <summary>
		/// Replaced by a fresh load from the same path when the check succeeds; GetPskDoc hands out
		/// this instance.
		/// </summary>
		private static XmlDocument _encodedPskDoc = null;
		private static RegistrationDisplay _regdisp = null;
		/// <summary>
		/// Starts as Invalid and becomes Valid only inside a successful VerifyPskSignature();
		/// ShowRegDisp and repeat Initialize calls pass it to the display callback.
		/// </summary>
		private static RegistrationDisplayMode _regMode = RegistrationDisplayMode.Invalid;

		public static readonly Guid SaveOperation,
			OpenReadOnlyOperation,
			OpenFullOperation,
			EditOperation,
			PlotOperation,
			ImportOperation,
			ExportOperation,
			TutorialKeyID,
			NoKey;

		/// <summary>
		/// Fixed operation and key IDs; NoKey is Guid.Empty and stands for keyref entries of class
		/// "nokey" that carry no "l" attribute.
		/// </summary>
		static PskRights() {
			SaveOperation = new Guid(3458224994U, 44165, 18197, 164, 103, 134, 112, 161, 207, 44, 215);
			OpenReadOnlyOperation = new Guid(3709785726U, 1314, 16944, 182, 235, 207, 245, 25, 212, 150, 65);
			OpenFullOperation = new Guid(942806982U, 38955, 17761, 165, 157, 132, 101, 34, 114, 219, 104);
			EditOperation = new Guid(2521976067U, 43624, 18064, 177, 94, 163, 87, 173, 52, 113, 203);
			PlotOperation = new Guid(1218285038U, 37370, 19773, 132, 166, 225, 38, 164, 83, 19, 141);
			ImportOperation = new Guid(1060003970U, 33707, 17184, 133, 46, 112, 39, 165, 232, 115, 4);
			ExportOperation = new Guid(3174815883U, 9242, 20178, 165, 207, 42, 135, 54, 25, 95, 252);
			TutorialKeyID = new Guid(3087408511U, 60151, 16785, 169, 136, 161, 23, 7, 205, 62, 71);
			NoKey = Guid.Empty;
		}

		private static RightsChooser _chooser = null;
		private static PskRights _current = null;

		private static string _strPskPath;
		/// <summary>
		/// List order matters, because GetBiggestKey scans each list from its end.
		/// </summary>
		private Dictionary<Guid, List<PskKeyRef>> _map = new Dictionary<Guid, List<PskKeyRef>>();
		private Dictionary<Guid, PskLockInStatus> _mapLockIn = new Dictionary<Guid, PskLockInStatus>();
		/// <summary>
		/// Cursor shared by AddOp, SetOp and LookupOp, each of which reassigns it; AddKeyRef
		/// appends here, so calling it before any AddOp throws a NullReferenceException.
		/// </summary>
		private List<PskKeyRef> _keysCur;
		private bool _bAllowKeySelection = false;

		private PskRights()
			: this(false) {
		}

		private PskRights(bool bAllowKeySelection) {
			_bAllowKeySelection = bAllowKeySelection;
		}

		public static XmlDocument GetPskDoc() {
			return _encodedPskDoc;
		}

		public static bool VerifyPskSignature(XmlDocument doc) {
			// Reference comparison: true only for the same instance that GetPskDoc returns, not
			// for a document with equal content.
			return doc == _encodedPskDoc;
		}

		/// <summary>
		/// Resets the mode, then passes the loaded document's outer XML to the binder with a count
		/// taken from a random byte, and succeeds only if the binder returns that same number as
		/// text.
		/// </summary>
		public static bool VerifyPskSignature() {
			_regMode = RegistrationDisplayMode.Invalid;
			CallabexUBind3.CallabexUBinder binder = new CallabexUBind3.CallabexUBinder();
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			Byte[] buf = new Byte[128];

			// Draws again while buf[1] is 128, so the count used in the later call always differs
			// from the 128 used in the first call.
			do {
				rng.GetBytes(buf);
			} while (buf[1] == 128);

			String guid = Convert.ToBase64String(buf);
			String str = binder.GetBindings(guid, 128);

			guid = _encodedPskDoc.OuterXml;
			string rgBindings = binder.GetBindings(guid, buf[1]);
			int count = 0;
			// Example: if buf[1] is 37, the result is true only when rgBindings parses to 37; a
			// non-numeric reply fails.
			bool ret = (int.TryParse(rgBindings, out count) && count == buf[1]);

			if (ret) {
				_regMode = RegistrationDisplayMode.Valid;
			}


			return ret;
		}

		/// <summary>
		/// A second call does not reload anything; it only replays the display callback with the
		/// current mode, and the chooser and display passed in are ignored.
		/// </summary>
		public static void Initialize(string strPath, RightsChooser chooser, RegistrationDisplay regdisp) {
			if (_current != null) {
				if (_regdisp != null) {
					_regdisp(null, _regMode);
				}
				return;
			}

			_regdisp = regdisp;

			_encodedPskDoc = new XmlDocument();
			try {
				// Read and parse errors are swallowed, which leaves an empty document for the
				// check that follows.
				_encodedPskDoc.Load(strPath);
			}
			catch (IOException) {
			}
			catch (XmlException) {
			}
			PskRights rt;
			// Fallback rights: the default constructor leaves key selection off, and _chooser and
			// _strPskPath stay unset on this path.
			if (!VerifyPskSignature()) {
				ShowRegDisp();
				rt = new PskRights();
				rt.AddOp(OpenReadOnlyOperation);
				rt.AddKeyRef(TutorialKeyID, "tutorial", "");
				_current = rt;
			}
			else {
				// ShowRegDisp runs after the check, so the callback sees the mode the check just
				// set.
				ShowRegDisp();
				XmlDocument doc = new XmlDocument();
				// This second load is not wrapped in a try, so a file that changed or vanished
				// since the first load throws out of Initialize.
				doc.Load(strPath);
				_encodedPskDoc = doc;
				CallabexDecEmbKey decoder = new CallabexDecEmbKey();
				string idPublicKey = "{6714e169-b8cd-4dd0-99fc-600d8ed14707}";
				XmlDocument docOut = decoder.Decode(doc, doc, idPublicKey);
				// If decoding fails, _current stays null, so Current keeps throwing and a later
				// Initialize call will try the whole load again.
				if (docOut == null) {
					return;
				}

				doc = docOut;
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(docOut.NameTable);
				nsmgr.AddNamespace("psk", "http://quaneren.biz/psk");
				PsxmlDT dt = new PsxmlDT(nsmgr);
				XmlElement elPsk = doc.SelectSingleNode("//psk:rights", nsmgr) as XmlElement;
				bool bAllowlKeySelect = false;
				if (elPsk != null)
					bAllowlKeySelect = dt.GetBoolAttribute(elPsk, "AllowSelectKey", false);
				XmlNodeList ops = doc.SelectNodes("//psk:rights/psk:op", nsmgr);
				rt = new PskRights(bAllowlKeySelect);

				// Each op element with an "id" attribute becomes the current list. A repeated id
				// reuses the existing list, so the keyrefs of duplicate ops are merged.
				foreach (XmlElement elOp in ops) {
					XmlNodeList keys = elOp.SelectNodes("psk:keyref", nsmgr);
					Guid? opRef = dt.GetGuidAttribute(elOp, "id");
					if (opRef == null) { //Operation had not ID. We could still process all other Ops.
						continue;
					}
					rt.AddOp(opRef.Value);

					// A keyref needs a "class" attribute. Its key ID comes from "l", and a missing
					// "l" is accepted only for class "nokey", which maps to NoKey.
					foreach (XmlElement elKeyRef in keys) {
						Guid? idKey = dt.GetGuidAttribute(elKeyRef, "l");
						string strClass = dt.GetAttribute(elKeyRef, "class");
						if (strClass == null) {
							continue; // As above, we can still process the other one
						}
						if (idKey == null) {
							if (strClass == "nokey") {
								idKey = NoKey;
							}
							else
								continue;
						}
						string strDesc = dt.GetAttribute(elKeyRef, "desc", "");

						rt.AddKeyRef(idKey.Value, strClass, strDesc);
					}

					// The tutorial key is always appended after the document's keys for read-only
					// opening, even when the document lists none.
					if (opRef.Value == PskRights.OpenReadOnlyOperation) {
						rt.AddKeyRef(PskRights.TutorialKeyID, "tutorial", "");
					}
				}
				// For each lock-in entry, a missing key ID or a missing or non-integer "d" skips
				// it; a later entry for the same key overwrites an earlier one.
				ops = doc.SelectNodes("//psk:rights/psk:lockin/psk:keylockin", nsmgr);
				foreach (XmlElement elKeyLockIn in ops) {
					Guid? idKey = dt.GetGuidAttribute(elKeyLockIn, "l");
					if (idKey == null) {
						continue;
					}
					int? lockinType = dt.GetIntAttribute(elKeyLockIn, "d");
					if (lockinType != null) {
						rt.AddKeyLockIn(idKey.Value, (PskLockInStatus)lockinType.Value);
					}
				}
				// The path and chooser are stored only on the successful path.
				_strPskPath = strPath;
				_chooser = chooser;
				_current = rt;
			}
		}

		/// <summary>
		/// Sends a random Base64 string and the count 128 to the binder and passes the reply
		/// together with the current mode to the display callback, if one is set.
		/// </summary>
		public static void ShowRegDisp() {
			CallabexUBind3.CallabexUBinder binder = new CallabexUBind3.CallabexUBinder();
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			Byte[] buf = new Byte[128];
			rng.GetBytes(buf);
			String guid = Convert.ToBase64String(buf);
			String str = binder.GetBindings(guid, 128);
			if (_regdisp != null) {
				_regdisp(str, _regMode);
			}
		}

		/// <summary>
		/// Choose the key to use for the operation.
		/// </summary>
		/// <param name="op">The operation to check.</param>
		/// <param name="msg">The message passed to the rights chooser when key selection is allowed.</param>
		/// <returns>The chosen key, or null if no key was selected in the rights chooser.</returns>
		public static Guid? ChooseRights(Guid op, string msg) {
			// Throws when the operation has no usable key. When selection is enabled and a chooser
			// exists, the chooser's answer replaces the default: null means no choice, and a key
			// not listed for op throws.
			Guid? opRefSel = Current.GetBiggestKey(op);
			if (opRefSel == null)
				throw new SecurityException("There is no permission for the operation.");
			if (Current.AllowKeySelection && _chooser != null) {
				opRefSel = _chooser(op, msg);
				if (opRefSel == null)
					return null;
				if (!Current.IsKeyAllowed(op, opRefSel.Value))
					throw new SecurityException("The selected key is not allowed.");
			}
			return opRefSel;

		}
		public static PskRights Current {
			get {
				// Stays null until Initialize has built rights, including when decoding returned
				// null.
				if (_current == null)
					throw new SecurityException("There are no rights.");
				return _current;
			}
		}
		public bool AllowKeySelection {
			get { return _bAllowKeySelection; }
		}
		private void AddOp(Guid op) {
			// Reuses an existing list so that duplicate ops accumulate keys; either way the cursor
			// ends on that op's list.
			if (_map.TryGetValue(op, out _keysCur))
				return;
			_keysCur = new List<PskKeyRef>();
			_map[op] = _keysCur;
		}

		/// <summary>
		/// Points the cursor at an existing op's list and returns true, or clears the cursor and
		/// returns false.
		/// </summary>
		private bool SetOp(Guid op) {
			if (_map.TryGetValue(op, out _keysCur))
				return true;
			_keysCur = null;
			return false;
		}


		private void AddKeyRef(Guid id, string strClass, string strDesc) {
			PskKeyRef keyRef = new PskKeyRef(id, strClass, strDesc);
			_keysCur.Add(keyRef);
		}

		private void AddKeyLockIn(Guid id, PskLockInStatus lockin) {
			// Relies on the enum order from None to LockInRw; any integer outside that range taken
			// from the document is ignored.
			if (lockin < PskLockInStatus.None || lockin > PskLockInStatus.LockInRw) {
				return;
			}

			_mapLockIn[id] = lockin;
		}

		private IList<PskKeyRef> LookupOp(Guid op) {
			// Also moves the cursor as a side effect.
			if (_map.TryGetValue(op, out _keysCur))
				return _keysCur;
			return null;
		}

		/// <summary>
		/// A key equal to the fixed GUID literal is always rejected before any list is consulted.
		/// Otherwise the result is true only if op's list holds a keyref with that ID.
		/// </summary>
		public bool IsKeyAllowed(Guid op, Guid id) {
			string str;
			Guid guid;

			try {
				str = "def17128-c129-47c2-a094-43adb1c99894";
				guid = new Guid(str);
				if (id == guid) {
					return false;
				}
			}
			catch (FormatException) {
				return false;
			}

			IList<PskKeyRef> keyAllowedList = LookupOp(op);

			if (keyAllowedList == null)
				return false;

			foreach (PskKeyRef keyTmp in keyAllowedList) {
				if (keyTmp.ID == id)
					return true;
			}
			return false;
		}

		public PskLockInStatus GetKeyLockInStatus(System.Guid id) {
			PskLockInStatus status;
			// Keys without a lock-in entry report None.
			if (!_mapLockIn.TryGetValue(id, out status)) {
				return PskLockInStatus.None;
			}
			return status;
		}

		/// <summary>
		/// Get the key that is allowed for this operation.
		/// </summary>
		/// <param name="op">The operation type.</param>
		/// <returns>null if the operation is not permitted.</returns>
		public Guid? GetBiggestKey(Guid op) {
			// Walks the operation's list from the last entry to the first, skipping nulls, and
			// returns the first ID that IsKeyAllowed accepts under SaveOperation.
			IList<PskKeyRef> list = LookupOp(op);
			if (list == null || list.Count < 1)
				return null;
			for (int i = list.Count - 1; i >= 0; i--) {
				PskKeyRef key = list[i];
				if (key == null) {
					continue;
				}
				if (IsKeyAllowed(SaveOperation, key.ID))
					return key.ID;
			}
			return null;
		}
	}
}
