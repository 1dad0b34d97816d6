/*
 * Writes values of type T as XML elements through a PsxmlDT, turning each value into text with a
 * Formatter delegate. A single value becomes an element named _name with its text in "d" and, in
 * verbose mode, an id in "n". A sequence becomes elements named _arrayName, each holding up to
 * MaxPerLine space-separated values. The string and color subclasses fix the tag names and the
 * formatter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quaneren.Core;

namespace Quaneren.Psxml {
	public class PsxmlDTWriter<T> {
		private PsxmlDT _dt;
		private string _name, _arrayName;
		private Formatter<T> _formatter;

		public PsxmlDTWriter(string name, string arrayName, Formatter<T> formatter, PsxmlDT dt) {
			_formatter = formatter;
			_name = name;
			_arrayName = arrayName;
			_dt = dt;
		}

		protected PsxmlDT PsxmlDT {
			get { return _dt; }
		}

		public void AddDataTagWithDefault(System.Xml.XmlElement parent, T value, T defaultValue) {
			AddDataTagWithDefault(parent, value, defaultValue, null);
		}

		public void AddDataTagWithDefault(System.Xml.XmlElement parent, T value, T defaultValue, string id) {
			// Both value and default must be non-null; they are compared with Equals, and an equal
			// value writes nothing.
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			if (defaultValue == null) {
				throw new ArgumentNullException("defaultValue");
			}

			if (!value.Equals(defaultValue))
				AddDataTag(parent, value, id);
		}

		public void AddDataTag(System.Xml.XmlElement parent, T value) {
			AddDataTag(parent, value, null);
		}

		public void AddDataTag(System.Xml.XmlElement parent, T value, string id) {
			// A null value is skipped silently here, whereas AddDataTagWithDefault throws for one.
			if (value == null)
				return;

			string stValue = _formatter(value);
			// A formatter that returns null aborts with an exception before any element is
			// created.
			if (stValue == null) {
				throw new Exception(String.Format("Could not format value of type {0}:\n{1}", typeof(T).ToString(), value));
			}
			System.Xml.XmlElement el = _dt.AddPsxmlTag(parent, _name);
			if (_dt.IsVerbose && id != null && id.Length > 0)
				_dt.AddAttribute(el, "n", id);
			_dt.AddAttribute(el, "d", stValue);
		}

		/// <summary>
		/// Adds one tag per value, each named by its id and left out when it equals its default.
		/// </summary>
		public void AddDataTags(System.Xml.XmlElement parent, T[] values, T[] defaultValues, string[] ids) {
			// The arrays are parallel: defaultValues and ids must be at least as long as values,
			// or indexing throws.
			for (int i = 0; i < values.Length; i++)
				AddDataTagWithDefault(parent, values[i], defaultValues[i], ids[i]);
		}

		public void AddArray(System.Xml.XmlElement parent, IEnumerable<T> data) {
			AddArray(parent, data, null);
		}

		/// <summary>
		/// Add data to a list.
		/// </summary>
		public void AddArray(System.Xml.XmlElement parent, IEnumerable<T> data, string id) {
			// Example with MaxPerLine 10: 25 values produce an outer element holding the id and
			// three inner elements with 10, 10 and 5 values. Up to 10 values fill the single
			// element directly, and an empty sequence leaves one element without "d".
			System.Xml.XmlElement el = _dt.AddPsxmlTag(parent, _arrayName);
			// A plain enumerable is copied into a list so that Count is known and the data is
			// enumerated only once.
			ICollection<T> listData = data as ICollection<T>;
			if (listData == null) {
				listData = new List<T>(data);
			}
			if (listData.Count > MaxPerLine) {
				if (id != null && _dt.IsVerbose) {
					_dt.AddAttribute(el, "n", id);
				}
				parent = el;
				el = _dt.AddPsxmlTag(parent, _arrayName);
			}
			else if (id != null && _dt.IsVerbose) {
				_dt.AddAttribute(el, "n", id);
			}
			StringBuilder buf = new StringBuilder();
			string stData;
			int cCur = 0;
			int count = 0;

			foreach (T d in listData) {
				stData = _formatter(d);
				if (buf.Length != 0) {
					buf.Append(" ");
				}
				buf.Append(stData);

				if (cCur >= MaxPerLine - 1) {
					_dt.AddAttribute(el, "d", buf.ToString());
					buf = new StringBuilder();
					cCur = -1;

					// No new element is opened after the last value, so a count that is an exact
					// multiple of 10 leaves no empty trailing element.
					if (count < listData.Count - 1) {
						el = _dt.AddPsxmlTag(parent, _arrayName);
					}
				}
				count++;
				cCur++;
			}

			if (buf.Length > 0)
				_dt.AddAttribute(el, "d", buf.ToString());
		}

		private void AddDataTagV(System.Xml.XmlElement parent, T value) {
			AddDataTagV(parent, value, null);
		}

		/// <summary>
		/// Unlike AddDataTag, this writes "n" whenever an id is given, regardless of verbose mode,
		/// and puts it after "d".
		/// </summary>
		private void AddDataTagV(System.Xml.XmlElement parent, T value, string id) {
			System.Xml.XmlElement el = _dt.AddPsxmlTag(parent, _name);
			string data = _formatter(value);
			_dt.AddAttribute(el, "d", data);
			if (id != null) {
				_dt.AddAttribute(el, "n", id);
			}
		}

		/// <summary>
		/// The number of values per "d" attribute; a subclass may override it to change how arrays
		/// are split.
		/// </summary>
		protected virtual int MaxPerLine {
			get {
				return 10;
			}
		}
	}

	public class PsxmlDTStringWriter : PsxmlDTWriter<string> {
		private static Formatter<string> fs;

		/// <summary>
		/// Strings are written as they are, in "st" elements and "sta" arrays.
		/// </summary>
		public PsxmlDTStringWriter(PsxmlDT dt)
			: base("st", "sta", value => value, dt) {
		}
	}

	public class PsxmlDTColorWriter : PsxmlDTWriter<CallabexColor> {
		private static Formatter<CallabexColor> fu;

		/// <summary>
		/// Colors are written with ToString, in "c" elements and "ca" arrays.
		/// </summary>
		public PsxmlDTColorWriter(PsxmlDT dt)
			: base("c", "ca", value => value.ToString(), dt) {
		}
	}
}
