/*
 * Entry point that passes the pattern, the row and column counts and the tolerance to an
 * ArrayWorker, then returns its result.
 */
namespace Quaneren.Core.Patterns;

public static class PatternToArray
{
    public static Pattern MakeArray(Pattern pattern,
                                    int     rows,
                                    int     columns,
                                    double  lineRemovalTolerance)
    {
        var arrayWorker = new ArrayWorker(pattern, rows, columns, lineRemovalTolerance);

        return arrayWorker.MakeArray();
    }
}
