/*
 * Serializes values of one type as small psxml elements: a single value becomes an element with
 * the type's tag and a "d" attribute, and a sequence becomes array-tagged elements whose "d" holds
 * space-separated values. Each subclass fixes only the two tag names and a formatter, for example
 * "v"/"va" for points. All element and attribute creation goes through the shared DomWriter, which
 * also decides whether "n" ids are written and supplies the scalar format. Values equal to a given
 * default can be left out entirely.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Psxml
{
	/// <summary>
	/// Derived classes pass the element name string being written
	/// such as "c", "v", "s", etc.  Ths allows the writing APIS to be as simple and general as possible.
	/// </summary>
	public class PsxmlWriterBase<T>
	{
    public PsxmlWriterBase(string name, string arrayName, Formatter<T> formatter, DomWriter domWriter)
    {
      _formatter = formatter;
      _name = name;
      _arrayName = arrayName;
		  _domWriter = domWriter;
    }

    protected DomWriter DomWriter { get {return _domWriter; } }


		public void AddDataTagWithDefault( XmlElement parent, T value, T defaultValue)
		{
			AddDataTagWithDefault( parent, value, defaultValue, null);
		}

		/// <summary>
		/// Throws on a null value or default, unlike AddDataTag, which skips nulls; the comparison
		/// uses T.Equals, so a double of 0.0 against a default of 0.0 writes nothing.
		/// </summary>
		public void AddDataTagWithDefault( XmlElement parent, T value, T defaultValue, string id)
		{
			if( value == null)
				throw new ArgumentNullException( "value");

			if( defaultValue == null)
				throw new ArgumentNullException( "defaultValue");

			// non-default value added
			if( !value.Equals( defaultValue))
				AddDataTag( parent, value, id);
		}

		/// <summary>
		/// AddDataTagWithDefault for each value, with the default and name at the same index.
		/// </summary>
		public void AddDataTags( XmlElement parent, T[] values, T[] defaultValues, string[] ids)
		{
			// The three arrays are matched by index, so defaultValues and ids must be at least as
			// long as values.
			for( int i = 0; i < values.Length; i++)
				AddDataTagWithDefault( parent, values[i], defaultValues[i], ids[i]);
		}

		public void AddDataTag( XmlElement parent, T value)
		{
			AddDataTag( parent, value, null);
		}

		/**
		 * Example: AddDataTag( parent, pt) =>  <parent><v d="3.4 2.5">pt</v></parent>
		 * Pre: name and T<-t' functions are set
		 * @id if !=null and domWriter has verbose==true then adds an 'n="id"' attribute to tag
		 */
		public void AddDataTag( XmlElement parent, T value, string id)
		{
      // Null value case (skip, nada)
			if( value == null)
        return;

			string strFormatted = _formatter( value);

			// A formatter that returns null is treated as an error, so an element is never written
			// without data.
			if (strFormatted == null)
			{
				throw new Exception(String.Format(CultureInfo.InvariantCulture,
          "Could not format value of type {0}:\n{1}", typeof(T).ToString(), value));
			}

			XmlElement tagData = _domWriter.AddPsxmlTag( parent, _name);

      // Write parameter name as (n="")
			if( _domWriter.IsVerbose && id != null && id.Length>0)
			{
				_domWriter.AddAttribute( tagData, "n", id);
			}
      
      _domWriter.AddAttribute( tagData, "d", strFormatted);
		}

		public void AddArray( XmlElement parent, IEnumerable<T> data)
		{
			AddArray( parent, data, null);
		}

		public void AddArray( XmlElement parent, IEnumerable<T> data, string id)
		{
      XmlElement tagData = _domWriter.AddPsxmlTag( parent, _arrayName);
      var dataColl = data as System.Collections.Generic.ICollection<T>;
      if (dataColl == null)
        dataColl = new List< T>( data);

			// Example with MaxPerLine 10: 25 values give an outer array element that carries the
			// id and holds three inner array elements with 10, 10 and 5 values; 7 values give a
			// single array element with the id and all 7 in d; no values give an empty element.
			if (dataColl.Count > MaxPerLine)
			{
				if (id != null && _domWriter.IsVerbose)
				{
					_domWriter.AddAttribute(tagData, "n", id);
				}
				parent = tagData;
				tagData = _domWriter.AddPsxmlTag( parent, _arrayName);
			}
			else 
			{
				if( id != null && _domWriter.IsVerbose)
				{
					_domWriter.AddAttribute( tagData, "n", id);
				}
			}

			StringBuilder str = new StringBuilder();
      string strFormatted;

			int i = 0, j=0;
			foreach (T t in dataColl)
			{
				strFormatted = _formatter( t);

				if( 0 != str.Length)
					str.Append(" ");
				str.Append( strFormatted);

				// i counts values in the current element and j counts across all values; a new
				// element is opened only if values remain, so exactly 20 values give two inner
				// elements and no empty third.
				if (i >= MaxPerLine-1)
				{
          _domWriter.AddAttribute( tagData, "d", str.ToString());
					str = new StringBuilder();
					i = -1;

					if( j < dataColl.Count-1)
					{
            tagData = _domWriter.AddPsxmlTag( parent, _arrayName);
					}
				}
				++j;
				++i;
			}

			if( str.Length > 0)
			{
				_domWriter.AddAttribute( tagData, "d", str.ToString());
			}
		}

		private void AddDataTagV( XmlElement parent, T value)
		{
			AddDataTagV( parent, value, null);
		}

		/// <summary>
		/// Unlike AddDataTag, this writes n whenever an id is given, without the verbose check, and
		/// adds it after d.
		/// </summary>
		private void AddDataTagV( XmlElement parent, T value, string id)
		{
			XmlElement tagData = _domWriter.AddPsxmlTag( parent, _name);
      string strFormatted = _formatter( value);
      _domWriter.AddAttribute( tagData, "d", strFormatted);

			if( id != null)
			{
				_domWriter.AddAttribute( tagData, "n", id);
			}
		}

		/// <summary>
		/// Subclasses can override this to change how many values share one array element.
		/// </summary>
		protected virtual int MaxPerLine
		{
			get
			{
				return 10;
			}
		}


		private DomWriter _domWriter;

		private string _name;
		private string _arrayName;
		private Formatter<T> _formatter;
	}

	public class PsxmlGuidWriter : PsxmlWriterBase< Guid>
	{
    public PsxmlGuidWriter(DomWriter domWriter)
      : base("guid", "guids", ( Guid value) => value.ToString(), domWriter)
    { }
	}

  public class PsxmlStringWriter : PsxmlWriterBase< string>
  {
    public PsxmlStringWriter(DomWriter domWriter)
      : base( "st", "sta", ( string value) => value, domWriter)
    { }
  }


  public class PsxmlColorWriter : PsxmlWriterBase< Quaneren.Core.HSLColor>
  {
    public PsxmlColorWriter( DomWriter domWriter)
      : base( "c", "ca", ( Quaneren.Core.HSLColor value) => value.ToPsxmlString(), domWriter)
    {}
  }

  public class PsxmlColorWithAlphaWriter : PsxmlWriterBase<Quaneren.Core.HSLColor>
  {
    public PsxmlColorWithAlphaWriter(DomWriter domWriter)
      : base( "cAlpha", "colorAlpha", ( Quaneren.Core.HSLColor value) => value.ToPsxmlStringWithAlpha(), domWriter)
    {}
  }


  public class PsxmlScalarWriter : PsxmlWriterBase< double>
  {
    /// <summary>
    /// Uses the DomWriter's ScalarFormat with the invariant culture, so the decimal separator does
    /// not depend on the machine's locale.
    /// </summary>
    public PsxmlScalarWriter( DomWriter domWriter)
      : base( "s", "sa", ( double value) => value.ToString( domWriter.ScalarFormat, CultureInfo.InvariantCulture), domWriter)
    {}
  }


	public class PsxmlVectorWriter : PsxmlWriterBase< Quaneren.Core.Geometry.Point2d>
	{
    public PsxmlVectorWriter( DomWriter domWriter)
      : base( "v", "va", ( Quaneren.Core.Geometry.Point2d value) => value.ToPsxmlString( domWriter.ScalarFormat, CultureInfo.InvariantCulture), domWriter)
    {
    }
	}

	public class PsxmlVector3DWriter : PsxmlWriterBase< Quaneren.Core.Geometry.Point3d>
	{
    public PsxmlVector3DWriter( DomWriter domWriter)
      : base( "v3", "v3a", ( Quaneren.Core.Geometry.Point3d value) => value.ToPsxmlString(domWriter.ScalarFormat, CultureInfo.InvariantCulture), domWriter)
    {}
	}
}
