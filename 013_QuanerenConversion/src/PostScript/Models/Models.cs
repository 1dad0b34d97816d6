/*
 * Models two PostScript values for the parser: a matrix and a boolean. The matrix keeps its
 * numbers in a 3x3 Transform2d and presents them as a fixed six-element array. The indexer
 * converts between array positions and matrix cells, and Objects reads and writes through that
 * indexer. Elements can be read and replaced but not added, and the indexer accepts only
 * PostScriptNumber values. The boolean holds a plain value plus settable executable and read-only
 * flags.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using System.Globalization;
using System.Reflection;

namespace Quaneren.Conversion.PostScript.Models
{
    #region PostScriptMatrix Objects

    /// <summary>
    /// PostScript matrix objects (PostScript data type : arraytype)
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PostScriptMatrix : PostScriptObjectArray
    {
        /// <summary>
        /// This is the backing store for all six elements; Set and Init change it in place, and
        /// only the Transform setter replaces it.
        /// </summary>
        private Transform2d _tfm = new Transform2d();
        public PostScriptMatrix() : base() { }
        /// <summary>
        /// Expects at least six values in PostScript order [a b c d tx ty]; a shorter array throws
        /// IndexOutOfRangeException. Transform2d maps column vectors, so PostScript's row-vector
        /// matrix is stored transposed: the translation pair lands in column 2.
        /// </summary>
        public PostScriptMatrix(double[] d)
        {
            this.Transform.Data = new[,]
            {
                { d[0], d[2], d[4] },
                { d[1], d[3], d[5] },
                { 0, 0, 1.0 }
            };
        }

        public override string GetPostScriptTypeName
        {
            get
            {
                return "arraytype";
            }
        }

        public override void Dump()
        {
            // Each printed row is one column of Data, giving [a b 0][c d 0][tx ty 1], the
            // PostScript row-vector form of the matrix.
            ImportLog.BeginDump();
            ImportLog.Write("M[");
            for (int i = 0; i < 3; i++)
            {
                ImportLog.Write("[");
                for(int j = 0; j < 3; j++)
                {
                    if (j != 0)
                        ImportLog.Write(" ");
                    ImportLog.Write(Transform.Data[j, i]);
                }
                ImportLog.Write("]");
            }
            ImportLog.Write("]");
            ImportLog.EndDump();
        }
        /// <summary>
        /// The transform.
        /// </summary>
        public Transform2d Transform
        {
            get { return this._tfm; }
            set { this._tfm = value; }
        }

        /// <summary>
        /// Sets the matrix to a copy of another matrix.
        /// </summary>
        /// <param name="matrix">The matrix to copy.</param>
        public void Set(PostScriptMatrix matrix)
        {
            // Copies values into the existing transform rather than replacing it, so anyone
            // holding this matrix's Transform sees the new values.
            Transform.Set(matrix.Transform);

        }
        public void Init()
        {
            Transform.LoadI();
        }
        public void Translate(Point2d pt)
        {
        }
        #region Implementation of IList
        /// <summary>
        /// Currently not implemented on PostScriptMatrix objects.
        /// </summary>
        public override void Add(PostScriptObject obj)
        {
            // Length is fixed at six, so growing the array is refused.
            throw new PostScriptParseException("Cannot add to a matrix.");
        }
        /// <summary>
        /// The items at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index.</param>
        /// <remarks>Returns PostScriptNumber objects.</remarks>
        [System.Runtime.CompilerServices.IndexerName("FromIndex")]
        public override PostScriptObject this[int index]
        {
            get
            {
                // Element i maps to Data[i % 2, i / 2]; index 4 gives Data[0,2], the x
                // translation, and index 5 gives Data[1,2].
                switch (index)
                {
                    case 0: return PostScriptNumber.FromValue(this.Transform.Data[0, 0]);
                    case 1: return PostScriptNumber.FromValue(this.Transform.Data[1, 0]);

                    case 2: return PostScriptNumber.FromValue(this.Transform.Data[0, 1]);
                    case 3: return PostScriptNumber.FromValue(this.Transform.Data[1, 1]);

                    case 4: return PostScriptNumber.FromValue(this.Transform.Data[0, 2]);
                    case 5: return PostScriptNumber.FromValue(this.Transform.Data[1, 2]);

                    default: throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Matrix index {0} out of range.", index));
                }
            }
            set
            {
                // Non-number values are rejected, so assignments through the indexer can only
                // store numbers.
                PostScriptNumber num = value as PostScriptNumber;
                if (num == null)
                    throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Number expected in matrix asignment\n\tGot {0}.", value));

                // Data hands out a copy, so the changed copy is assigned back.
                double[,] data = this.Transform.Data;
                switch (index)
                {
                    case 0: data[0, 0] = num.DoubleValue; break;
                    case 1: data[1, 0] = num.DoubleValue; break;

                    case 2: data[0, 1] = num.DoubleValue; break;
                    case 3: data[1, 1] = num.DoubleValue; break;

                    case 4: data[0, 2] = num.DoubleValue; break;
                    case 5: data[1, 2] = num.DoubleValue; break;

                    default: throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Matrix index {0} out of range.", index));
                }
                this.Transform.Data = data;
            }
        }
        public override int Length
        {
            // Length is fixed at six regardless of the 3x3 storage; the indexer never exposes the
            // bottom row.
            get { return 6; }
        }
        public override List<PostScriptObject> Objects
        {
            get
            {
                // Builds a new list on each read, so adding to or removing from the returned list
                // leaves the matrix unchanged.
                var result = new List<PostScriptObject>(this.Length);
                for (int i = 0; i < this.Length; i++)
                    result.Add(this[i]);
                return result;
            }
            set
            {
                // Exactly six entries are needed. Each is written through the indexer, so a
                // non-number partway through throws after the earlier elements have already been
                // stored.
                if (value == null || value.Count != this.Length)
                    throw new PostScriptParseException("Matrix set an array of 6 numbers.");
                for (int i = 0; i < this.Length; i++)
                    this[i] = value[i];
            }
        }
        #endregion //Implementation of IList

    }

    #endregion

    #region PostScriptBool Objects

    [Obfuscation(Exclude = true)]
    public class PostScriptBool : PostScriptObject
    {
        public PostScriptBool(bool value) { this.Value = value; }

        #region Properties
        public override string GetPostScriptTypeName
        {
            get
            {
                return "booleantype";
            }
        }
        /// <summary>
        /// These flags are plain settable properties; Copy passes only Value, so a copy's flags
        /// start false.
        /// </summary>
        public override bool IsExecutable { get; set; }
        public override bool IsReadOnly { get; set; }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Returns a string containing the text "true" or "false".
        /// </summary>
        public override string ToString()
        {
            return (!this.Value ? "false" : "true");
        }
        public override PostScriptObject Copy()
        {
            return new PostScriptBool(this.Value);
        }

        #endregion //Methods
        public bool Value { get; set; }

        public override void Dump()
        {
            // Writes bool.ToString, which gives capitalized True or False, unlike the lowercase
            // ToString override.
            ImportLog.Write(this.Value.ToString());
        }

    }
    #endregion

}
