/*
 * Abstract base deriving from Operator that adds no members of its own.
 */
using Antlr4.Runtime;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Operators
{
    public abstract class FileOperator : Operator
    {
    }
}
