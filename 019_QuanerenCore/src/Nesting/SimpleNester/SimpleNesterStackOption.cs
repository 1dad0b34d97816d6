/*
 * Stack sizing option: UseSquareArea or UseCustomHeight. Each Description is the same as its
 * member name.
 */
using System.ComponentModel;

namespace Quaneren.Core.Nesting.SimpleNester
{
    public enum SimpleNesterStackOption
    {
        [Description("UseSquareArea")]
        UseSquareArea,
        [Description("UseCustomHeight")]
        UseCustomHeight
    }
}
