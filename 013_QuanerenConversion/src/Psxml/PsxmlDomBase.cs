using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Quaneren.Conversion.Psxml
{        
  /// <summary>
  /// Note:  I don't want to overload static or virtual methods because they are not run-time late-bound
  /// this could lead to problems in the future.  Instead I want to keep all methods dynamically bound
  /// to keep functionality focus in derived classes, yet allow the compiler to flag errors due to 
  /// removed or changed method names.
  /// </summary>
  public class Logging
  {
    #region PUBLIC

    /// <summary>
    /// The live list is returned, so callers can change it.
    /// </summary>
    public List<string>   Errors       { get { return _errors; } }

    /// <summary>
    /// Log just a string message
    /// </summary>
    public void LogError( string str)
    {
      _errors.Add( str);
    }

    /// <summary>
    /// Log a string with format: <code>string.Format(,)</code> arguments
    /// </summary>
    public void LogError( string str, params object[] args)
    {
      // InvariantCulture keeps numbers in messages the same on every machine locale.
      _errors.Add( string.Format(CultureInfo.InvariantCulture, str, args));
    }

    public string ElementLogString(XmlElement ele)
    {
      if (ele != null)
      {
        return "<" + ele.LocalName + "/>";
      }
      return "(null)";
    }

    /// <summary>
    /// Log a messge with string prefix naming an Xml element.  Example output: <code><psxml/> [attribute]: key words</code>
    /// </summary>
    public void LogError(XmlElement ele, string qname, string str )
    {
      // Example: element "size" and qname "w" give "<size/> [w]: message".
      _errors.Add( ElementLogString(ele) + " [" + qname + "]: " + str);
    }

    /// <summary>
    /// Log a messge with string prefix naming an Xml element and using <code>string.Format(,)</code>.  Example output: <code><psxml/> [foo]: bad value '0', must be non-zero</code>
    /// </summary>
    public void LogError(XmlElement ele, string qname, string str, params object[] args)
    {
      LogError(ele, qname, string.Format(CultureInfo.InvariantCulture, str, args));
    }

    public void ClearErrors()
    {
      _errors.Clear();
    }

    /// <summary>
    /// A missing counter starts at 0, so the first call sets it to 1.
    /// </summary>
    public void IncramentCounter( string strName)
    {
      int counter = 0;
      _counters.TryGetValue( strName, out counter);
      _counters[strName] = counter + 1;
    }

    public void AddToCounter( string strName, int n)
    {
      int counter = 0;
      _counters.TryGetValue( strName, out counter);
      _counters[strName] = counter + n;
    }


    #endregion PUBLIC

        #region PRIVATE 
    private List<string>   _errors   = new List<string>();
    private Dictionary<string, int>  _counters = new Dictionary<string,int>();


        #endregion PRIVATE    
  }


  /// <summary>
  /// base class for common reading parsing code
  /// Note: This method deviates from all others, it is generic, and should be merged and derived off a 
  /// a base class Reader as opposed to DomReader as now.  The design wants to target writing APIs
  /// such as:
  /// <code>xmldom.WritePsxmlString( XmlElement eleParent, string name, string arrayName, List<string> data, Func< string, string, string> fmtdata);</code>
  /// </summary>
  public class PsxmlReaderBase<T>
  {
        /// <summary>
        /// _strName is the single-value element name and _strArrayName the array element name, for
        /// example "s" and "sa".
        /// </summary>
        protected string   _strName;
        protected string   _strArrayName;
        protected DomReader     _domReader;
        protected Parser< T>    _parser;
        
    public PsxmlReaderBase(string name, string arrayName, Parser<T> parser, DomReader domReader)
    {
      _strName      = name;
      _strArrayName = arrayName;
      _domReader    = domReader;
      _parser       = parser;
    }


    /// <summary>
    /// Helper method to parse an array out and log bad parses with _domReader errors.
    /// </summary>
    /// <returns>number parsed</returns>
    private int ParseArray( string strV, List<T> values)
    {
      int numFound  = 0;

      // split on whitespace chars into strArray[]
      string[] sarr = strV.Split( new char[]{' ', '\n', '\t'});

      foreach( var strPart in sarr)
      {
        var strTrim = strPart.Trim();
        if( 0 == strTrim.Length)
          continue;

        ++numFound;
        T result;
        if( _parser( strTrim, out result))
        {
          values.Add( result);
        }
        else
        {
          _domReader.LogError( "<{1}/> [<{2}/>]: bad array parse of '{0}'", strTrim, _strArrayName, _strName);
        }
      }

      return numFound;
    }

    public void Append( XmlElement ele, List<T> values)
    {
      Append( ele, values, null);
    }

    /// <summary>
    /// Append a value or array of values to the list of values
    /// </summary>
    public void Append( XmlElement ele, List<T> values, List<string> names)
    {
      // Single Case

      if( ele.LocalName == _strName)
      {
        T result;
        // A missing "d" attribute reaches the parser as whatever GetAttribute returns and is
        // logged as a bad parse.
        string strV = _domReader.GetAttribute( ele, "d");
        if (_parser( strV, out result))
        {
          values.Add( result);

          // A name is added only when the value parsed, so values and names stay index-aligned.
          if (names != null)
          {
            names.Add( _domReader.GetAttribute( ele, "n"));
          }
          return;
        }
        else
        {
          _domReader.LogError(ele, "<" + _strName + "/>", "bad parse of '{0}'", strV);
        }
      }
      else if(ele.LocalName == _strArrayName)
      {          
        // Array case
        GetArray( ele, values, names);
      }
    }

    private void GetArray( XmlElement ele, List<T> values)
    {
      GetArray( ele, values, null);
    }

    /// <summary>
    /// An inline "d" array takes precedence; child elements of that array element are then not
    /// read.
    /// </summary>
    private void GetArray( XmlElement ele, List<T> values, List<string> names)
    {           
      // If this element has a "d" attribute, parse it as an inline array
      var attDef = ele.Attributes.GetNamedItem( "d") as XmlAttribute;
      if( attDef != null)
      {
        int numParsed = ParseArray( attDef.Value, values);
        if (names != null)
        {
          // An inline array carries one name for the whole array, so each token gets an empty name
          // to keep the lists aligned, counted over the parsed tokens.
          for (int i = 0; i < numParsed; ++i)
          {
            names.Add( "");
          }
        }
      }
      else
      {                            
        GetChildren( ele, values, names);
      }
    }

    /**
     * Pre:  XmlElement is the parent/caller context with child elements of this type
     */
    public void GetChildren(XmlElement eleRoot, List<T> values)
    {
      GetChildren(eleRoot, values, null);
    }

    /**
     * Pre:  eleRoot is the calling context for children elements such as <code><colors><c/><c/>..</colors></code> where eleRoot refers to <code><colors/></code>.
     */
    public virtual void GetChildren(XmlElement eleRoot, List<T> values, List<string> names)
    {
      // Only direct children in the "p" namespace are selected, in document order.
      XmlNodeList xmlNodeList = eleRoot.SelectNodes("p:" + _strName + " | p:" + _strArrayName, _domReader.nsmgr);

      foreach (XmlElement ele in xmlNodeList)
      {
        Append( ele, values, names);
      }
    }
    
    /// <summary>
    /// Get (only one!) element with a "name" matching namesToFind (or an element not QUALIFIED BY "name" to return), or return false if no elements exist.
    ///   e.g. ps 8.x material, 
    // <sizes>
    //  <rectangle d="12 12"/>  <!-- size is element with this name -->
    //  <rectangle n="partial" d="50 80"/>
    //  <rectangle n="double" d="1024 48"/>  
    // </sizes>
    /// </summary>
    public bool GetNamedOrDefaultChild( XmlElement ele, ref T value, string name)
    {
      // Get all child elements and their names, must be [element count] == [names found]
      List<T> values = new List<T>();
      List<string> names = new List<string>();
      GetChildren( ele, values, names);

      // Sort into \/, /\ lists
      var unnamedValues = new List<T>();
      var namedValues = new SortedList<string, T>();
      for( int i=0; i < values.Count; ++i)
      {
        string name2 = names[i];
        if( null == name2 || 0 == name2.Length)
        {
          unnamedValues.Add( values[i]);
        }
        else
        {
          // Add to BST
          namedValues.Add( names[i], values[i]);
        }
      }

      if( namedValues.ContainsKey( name))
        value = namedValues[name];
      else if( unnamedValues.Count > 0)
        value = unnamedValues[0];
      else
        return false;

      return true;
    }

    /// <summary>
    /// Get (only one per named element!) element with a "name" matching namesToFind (or an element not QUALIFIED BY "name" to return), or return false if no elements exist.
    ///   e.g. ps 8.x material, 
    // <sizes>
    //  <rectangle d="12 12"/>               <!-- size is element with this name -->
    //  <rectangle n="partial" d="50 80"/>   <!-- sizeSheet is element with this name -->
    //  <rectangle n="double" d="1024 48"/>  
    // </sizes>
    /// </summary>
    public bool GetNamedOrDefaultChildren( XmlElement ele, ref T[] valuesOut, string[] namesToFind)
    {

      // Get all child elements and their names, must be [element count] == [names found]
      if( null == valuesOut || null == namesToFind || valuesOut.Length != namesToFind.Length)
        throw new ArgumentException( "Must have equal number of values and names", "valuesOut");

      List<T> values = new List<T>();
      List<string> names = new List<string>();
      GetChildren( ele, values, names);

      // Sort into \/, /\ lists
      var unnamedValues = new List<T>();
      var namedValues = new SortedList<string, T>();
      for( int i=0; i < values.Count; ++i)
      {
        string name2 = names[i];
        if( null == name2 || 0 == name2.Length)
        {
          unnamedValues.Add( values[i]);
        }
        else
        {
          // Add to BST
          namedValues.Add( names[i], values[i]);
        }
      }

      // A false result can still leave some slots filled.
      bool bFound = true;
      int numUsed = 0;
      for( int i=0; i < valuesOut.Length; ++i)
      {
        string name = namesToFind[i];

        // search for named result
        if( namedValues.ContainsKey( name))
          valuesOut[i] = namedValues[name];

        // use unnamed results + track them as being used
        else if( numUsed<unnamedValues.Count)
          valuesOut[i] = unnamedValues[numUsed++];

        // fail, not enough elements to satisifying use cases
        else
          bFound = false;
      }
          
      return bFound;
    }

    public bool GetFirstChild( XmlElement ele, ref T value)
    {
      List<T> values = new List<T>();
      GetChildren( ele, values);
      if( values.Count > 0)
      {
        value = values[0];
        return true;
      }
      return false;

    }
  }

  public class PsxmlGuidReader : PsxmlReaderBase< Guid>
  {
        public PsxmlGuidReader( DomReader domReader)
    : base( "guid", "guids", TryParseGuid, domReader)
    {}

    /// <summary>
    /// Guid.TryParse accepts the usual formats, with or without braces and hyphens.
    /// </summary>
    public static bool TryParseGuid(string value, out Guid guid)
    {
      return Guid.TryParse(value, out guid);
    }
  }

  public class PsxmlStringReader : PsxmlReaderBase< string>
  {
        /// <summary>
        /// Every string parses, so the string reader never logs parse errors.
        /// </summary>
        public PsxmlStringReader( DomReader domReader)
    : base( "st", "sta", ( string str, out string value) => { value = str; return true;}, domReader)
    {}
  }

  public class PsxmlColorReader : PsxmlReaderBase< Quaneren.Core.HSLColor>
  {
        public PsxmlColorReader( DomReader domReader)
    : base( "c", "ca", Quaneren.Core.HSLColor.TryParsePsxmlColor, domReader)
    {}
  }

  public class PsxmlColorWithAlphaReader : PsxmlReaderBase<Quaneren.Core.HSLColor>
  {
    public PsxmlColorWithAlphaReader(DomReader domReader)
    : base("cAlpha", "colorAlpha", Quaneren.Core.HSLColor.TryParsePsxmlColor, domReader)
    { }
  }

  public class PsxmlScalarReader : PsxmlReaderBase< double>
  {
        public PsxmlScalarReader( DomReader domReader)
    : base( "s", "sa", DomReader.DoubleTryParse, domReader)
    {}

  }


  public class PsxmlVectorReader : PsxmlReaderBase< Quaneren.Core.Geometry.Point2d>
  {
        public PsxmlVectorReader( DomReader domReader)
    : base( "v", "va", DomReader.Point2DTryParse, domReader)
    {
    }
    
    /// <summary>
    /// Overriden GetChildren to handle special v, va and even s
    /// children elements which provide a pt compressed to just its coordinates
    /// Example: <code><v n="area"><s d="1.0"/> <s d="2.0"/></v></code> is the same as <code><v n="area" d="1.0 2.0"/></code>
    /// </summary>
    public override void GetChildren(XmlElement eleRoot, List<Quaneren.Core.Geometry.Point2d> values, List<string> names)
    {
        List<double> tempScalars   = null;
        PsxmlScalarReader scalarReader = null;

        string selectExpr;

        // The case if we call GetChildren on an element named v, va...
        if( eleRoot.LocalName == _strName || eleRoot.LocalName == _strArrayName)
        {
          tempScalars = new List<double>();
          scalarReader = new PsxmlScalarReader(_domReader);
          selectExpr = string.Format(CultureInfo.InvariantCulture, "p:{0} | p:{1} | p:s | p:sa", _strName, _strArrayName);
        }
        else
        {
          selectExpr = "p:" + _strName + " | p:" + _strArrayName;
        }

        XmlNodeList xmlNodeList = eleRoot.SelectNodes(selectExpr, _domReader.nsmgr);

        foreach (XmlElement eltQualified in xmlNodeList)
        {
          // tempScalars is set whenever s or sa can be selected, because those are only in the
          // query on the branch that creates it.
          if (eltQualified.LocalName == "s" || eltQualified.LocalName == "sa")
          {
            if( scalarReader!=null)
            {
              // Names are added once per point below, not once per scalar.
              scalarReader.Append(eltQualified, tempScalars, null);
            }
            for (int i = 0; i < tempScalars.Count - 1; i += 2)
            {
              values.Add(new Quaneren.Core.Geometry.Point2d(tempScalars[i], tempScalars[i + 1]));
              if (names != null)
              {
                names.Add("");
              }
            }
            // Coordinates may come one per child element, so an unpaired scalar is kept for the next.
            tempScalars.RemoveRange(0, tempScalars.Count - tempScalars.Count % 2);
          }
          else
          {
            Append(eltQualified, values, names);
          }
        }
    }
  }

  public class PsxmlVector3DReader : PsxmlReaderBase< Quaneren.Core.Geometry.Point3d>
  {
        public PsxmlVector3DReader( DomReader domReader)
    : base( "v3", "v3a", DomReader.Point3DTryParse, domReader)
    {}
    
    public override void GetChildren(XmlElement eleRoot, List<Quaneren.Core.Geometry.Point3d> values, List<string> names)
    {
            
        var tempScalars = new List<double>();
        var flattened = new PsxmlScalarReader( _domReader);

        string strQuery;
        if( eleRoot.LocalName == _strName || eleRoot.LocalName == _strArrayName)  
        {
          strQuery = string.Format(CultureInfo.InvariantCulture, "p:{0} | p:{1} | p:s | p:sa", _strName, _strArrayName);          
        }
        else
        {
          strQuery = "p:" + _strName + " | p:" + _strArrayName;
        }

        XmlNodeList nodes = eleRoot.SelectNodes( strQuery, _domReader.nsmgr);
        foreach (XmlElement node in nodes)
        {
          if (node.LocalName == "s" || node.LocalName == "sa")
          {
            // Names are added once per point below, not once per scalar.
            flattened.Append(node, tempScalars, null);
            // Example: six scalars make two points; 7 or 8 scalars still make two, the rest
            // waits for the next child.
            for (int i = 0; i < tempScalars.Count - 2; i += 3)
            {
              values.Add(new Quaneren.Core.Geometry.Point3d(tempScalars[i], tempScalars[i + 1], tempScalars[i + 2]));
              if (names != null)
              {
                names.Add("");
              }
            }
            // Coordinates may come one per child element, so leftover scalars are kept for the next.
            tempScalars.RemoveRange(0, tempScalars.Count - tempScalars.Count % 3);
          }
          else
          {
            Append(node, values, names);
          }
        }
            
    }
  }  
}
