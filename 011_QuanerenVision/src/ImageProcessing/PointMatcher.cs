using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;


namespace Quaneren.Vision.ImageProcessing
{
    /// <summary>
    /// Assigns each design fiducial to at most one image fiducial so that the summed distance is
    /// minimal. Distances are kept as integer thousandths, so two points 1.2345 apart cost 1235.
    /// </summary>
    public class PointMatcher
    {
        // Distance between 'designs' and 'editors'
        private List<List<int>> _distances;

        // List of fiducials in the design
        private readonly IReadOnlyList<Point2d> _designFiducials;
        private readonly IReadOnlyList<Point2d> _editorFiducials;

        private List<Point2d> _matchedImagePoints;

        /// <summary>
        /// After MatchPoints this holds one entry per design fiducial: the index of its image
        /// fiducial, or -1 when it has none. It is null until MatchPoints has run.
        /// </summary>
        private List<int> _correspondences;
        public IReadOnlyList<int> Correspondences => _correspondences.AsReadOnly();

        // Variables used by the algorithm
        private int _m;
        /// <summary>
        /// _m is the row count and _n the column count of _distances. They are swapped when the
        /// matrix is transposed, so _m never exceeds _n while the algorithm runs.
        /// </summary>
        private int _n;
        private int _k;
        private int _l;
        private int _j;
        private int _s;

        // Data structures required by the algorithm
        private List<int> _colMate;
        private List<int> _rowMate;
        private List<int> _parentRow;
        private List<int> _unchosenRow;
        private int _t;
        private int _q;
        private List<int> _rowDec;
        private List<int> _colInc;
        private List<int> _slack;
        private List<int> _slackRow;
        private int _unmatched;

        /// <summary>
        /// constructor
        /// 
        /// Matches similar points between two sets of fiducials
        /// </summary>
        /// <param name="designFiducials">design points</param>
        /// <param name="editorFiducials">image points</param>
        public PointMatcher(IReadOnlyList<Point2d> designFiducials, IReadOnlyList<Point2d> editorFiducials)
        {
            _designFiducials = designFiducials;
            _editorFiducials = editorFiducials;

            // Calculate _distances matrix
            _distances = new List<List<int>>();
            _m = _designFiducials.Count;
            _n = _editorFiducials.Count;
            // With either set empty the matrix stays empty, and the Min and Max calls below are
            // skipped, since on an empty sequence they would throw.
            if (_m == 0 || _n == 0) return;

            double designMinX = _designFiducials.Min(p => p.X);
            double designMinY = _designFiducials.Min(p => p.Y);
            double editorMinX = _editorFiducials.Min(p => p.X);
            double editorMinY = _editorFiducials.Min(p => p.Y);

            double designMaxX = _designFiducials.Max(p => p.X);
            double designMaxY = _designFiducials.Max(p => p.Y);
            double editorMaxX = _editorFiducials.Max(p => p.X);
            double editorMaxY = _editorFiducials.Max(p => p.Y);

            double designMidX = ((designMaxX - designMinX) / 2) + designMinX;
            double designMidY = ((designMaxY - designMinY) / 2) + designMinY;
            double editorMidX = ((editorMaxX - editorMinX) / 2) + editorMinX;
            double editorMidY = ((editorMaxY - editorMinY) / 2) + editorMinY;

            // Shifts the design so that the centre of its bounding box lies on the centre of the
            // image points' bounding box. For example, design midpoints (10, 10) and image
            // midpoints (15, 12) give an offset of (5, 2).
            Point2d designOffset = new Point2d(
                editorMidX - designMidX,
                editorMidY - designMidY
            );

            // align the design points relative to the middle of the design
            var designPoints = _designFiducials.Select(p => p + designOffset);
            foreach (Point2d designPoint in designPoints)
            {
                List<int> matchingRow = new List<int>();
                foreach (Point2d editorPoint in _editorFiducials)
                {
                    // Scaling by 1000 before rounding keeps three decimals of distance in the
                    // integer cost. A very large distance could overflow int.
                    matchingRow.Add((int)Math.Round(1000 * designPoint.DistanceTo(editorPoint)));
                }
                _distances.Add(matchingRow);
            }
        }

        // Builds a matcher from a precomputed distance matrix.
        public PointMatcher(List<List<int>> distances)
        {
            _distances = distances;
            // This matrix has no points behind it, so MatchedImagePoints returns an empty list for
            // it. _designFiducials stays null.
            _editorFiducials = new List<Point2d>();

            _m = _distances.Count;
            // An empty matrix gives _n = 0 rather than indexing row 0.
            _n = _m > 0 ? _distances[0].Count : 0;

        }


        /// <summary>
        /// Gets the image points ordered by their matching design points. Unmatched design points
        /// get an invalid point, and surplus image points are appended at the end.
        /// </summary>
        public IReadOnlyList<Point2d> MatchedImagePoints
        {
            get
            {
                // The result is cached until the next MatchPoints call resets it. Reading it
                // before MatchPoints throws, because _correspondences is still null.
                if (_matchedImagePoints == null)
                {
                    _matchedImagePoints = new List<Point2d>();
                    if (_editorFiducials.Count > 0)
                    {
                        foreach (int correspondence in _correspondences)
                        {
                            _matchedImagePoints.Add(correspondence < 0 ? Point2d.InvalidPoint : _editorFiducials[correspondence]);
                        }

                        // Image points that no design point claimed follow the matched ones in
                        // their original order, so the list can be longer than the design set.
                        if (_editorFiducials.Count > _designFiducials.Count)
                        {
                            for (int i = 0; i < _editorFiducials.Count; i++)
                            {
                                if (!_correspondences.Contains(i))
                                {
                                    _matchedImagePoints.Add(_editorFiducials[i]);
                                }
                            }
                        }
                    }
                }

                return _matchedImagePoints;
            }
        }

        #region The Hungarian Algorithm for Optimal Matching
        /// <summary>
        /// This function runs the hungarian algo for finding optimal assignments.
        /// </summary>
        public void MatchPoints()
        {
            // Invalidate any previous calculations.
            _matchedImagePoints = null;
            // Cleared here and not reallocated on each read, so Correspondences reflects only the
            // latest run.
            _correspondences = new List<int>();

            // A bit of a contrivance so I can avoid transposing the matrices above.
            bool needsReordering = false;

            // If there are more design fiducials than image fiducials,
            // transpose the matrix for the purposes of the matching, because
            // the algorithm requires that there be no more rows than columns.
            if (_m > _n)
            {
                // The transpose is undone once the matching is read back, so a second call to
                // MatchPoints sees the original shape.
                TransposeTheMatrix();
                needsReordering = true; // ...and take a note that we transposed it.
            }

            // Must run after any transpose, because the arrays are sized from the swapped _m and
            // _n.
            AllocateDataStructures();

            // If the matrix is square, subtract the column minimum from each column.
            SubtractColumnMinima();

            // Run the Hungarian algorithm.
            DoTheHungarianAlgorithm();

            // If we transposed the matrix...
            if (needsReordering)
            {
                // After transposing, rows are image points and _colMate maps each image point to a
                // design point. Here each design index is looked up in it, and -1 means no image
                // point took that design point.
                if (_n > 0)
                {
                    // ... we must now do some inside-out indexing to retrieve the requested info.
                    // The search space size of _n is the width of the original matrix
                    // before we transposed it.
                    for (int i = 0; i < _n; i++)
                    {
                        // Get the position where the value matches the original design point index
                        int correspondence = _colMate.IndexOf(i);

                        // Append it to the list
                        _correspondences.Add(correspondence);
                    }
                }

                // Restore the original orientation of _distances and _m/_n.
                TransposeTheMatrix();
            }
            else
            {
                // Add the values for the matching
                for (int i = 0; i < _distances.Count; i++)
                {
                    _correspondences.Add(_colMate[i]);
                }
            }
        }

        /// <summary>
        /// This subtracts the column minima mentioned in one of the steps of the Hungarian Algorithm.
        /// It is only applied when the matrix is square.
        /// </summary>
        private void SubtractColumnMinima()
        {
            // Column minima are subtracted only for a square matrix. In a rectangular one, a
            // column may stay unassigned, and shifting its costs would skew the result.
            if (_m != _n)
            {
                return;
            }
            for (int columnNumber = 0; columnNumber < _n; columnNumber++)
            {
                // Find the minimum value in the column
                int min = _distances.Select(row => row[columnNumber]).Min();

                // If it's not zero, subtract it.
                if (min > 0)
                {
                    foreach (var row in _distances)
                    {
                        row[columnNumber] = row[columnNumber] - min;
                    }
                }
            }
        }

        /// <summary>
        /// This method allocates the memory required by the algorithm and
        /// writes -1 and other default values into the arrays, as the algorithm requires.
        /// </summary>
        private void AllocateDataStructures()
        {
            // Rows use _m and columns use _n. Only these counts decide the element count; the
            // capacity hints based on _editorFiducials do not.
            _colMate = new List<int>(_m);
            _rowMate = new List<int>(_editorFiducials.Count);
            _parentRow = new List<int>(_editorFiducials.Count);
            _unchosenRow = new List<int>(_m);
            _rowDec = new List<int>(_m);
            _colInc = new List<int>(_editorFiducials.Count);
            _slack = new List<int>(_editorFiducials.Count);
            _slackRow = new List<int>(_editorFiducials.Count);

            for (int i = 0; i < _m; i++)
            {
                _colMate.Add(-1);
                _unchosenRow.Add(0);
                _rowDec.Add(0);
            }
            for (int i = 0; i < _n; i++)
            {
                _rowMate.Add(-1);
                _parentRow.Add(-1);
                _colInc.Add(0);
                _slack.Add(0);
                _slackRow.Add(0);
            }
        }

        /// <summary>
        /// This method comprises the initial stage of the Hungarian algorithm.
        /// The Hungarian algorithm requires that more look-behind code be added
        /// after it either makes a pass at the initial stage or iterates one of
        /// the subsequent steps.
        /// </summary>
        private void DoTheInitialStage()
        {
            // _t counts the rows queued in _unchosenRow; later steps append to it with _t++.
            _t = 0;

            // This implementation tries to avoid redundant assignments
            // which can introduce needless variation in the result.
            // this is the only reason this code is a bit opaque.

            for (_l = 0; _l < _n; _l++)
            {
                _rowMate[_l] = -1;
                _parentRow[_l] = -1;
                _colInc[_l] = 0;
                // Int32.MaxValue marks a column that has not yet been reached by any row in this
                // stage.
                _slack[_l] = Int32.MaxValue;
            }
            for (_k = 0; _k < _m; _k++)
            {
                // Find the row minimum.
                _s = _distances[_k].Min<int>();

                _rowDec[_k] = _s; // Record the amount for a peek-behind in another step.

                // Match non-tentative matches with zero.
                bool matched = false;
                for (_l = 0; _l < _n; _l++)
                {
                    // The first zero-reduced cell whose column is still free is taken greedily. A
                    // row left without one is queued for the augmenting search.
                    if (_s == _distances[_k][_l] && _rowMate[_l] < 0)
                    {
                        _colMate[_k] = _l;
                        _rowMate[_l] = _k;
                        matched = true;
                        break;
                    }
                }

                if (!matched)
                {
                    _colMate[_k] = -1;
                    // _unchosenRow has _m slots, and the queue never holds more rows than that.
                    _unchosenRow[_t++] = _k;
                }
            }
        }

        /// <summary>
        /// Prepare for next stage by clearing the slack array and collecting the unchosen rows.
        /// </summary>
        private void GetReadyForAnotherStage()
        {
            _t = 0;

            // Reset the parent rows and the slack.
            for (_l = 0; _l < _n; _l++)
            {
                _parentRow[_l] = -1;
                _slack[_l] = Int32.MaxValue;
            }

            // Collect the rows that are still unmatched.
            for (_k = 0; _k < _m; _k++)
            {
                if (_colMate[_k] < 0)
                    _unchosenRow[_t++] = _k;
            }
        }

        /// <summary>
        /// This is the crux of the Hungarian algorithm implemented here.
        /// </summary>
        private void DoTheHungarianAlgorithm()
        {
            // The initial stage always runs.
            DoTheInitialStage();

            // Did the initial stage leave no rows unmatched?
            if (_t == 0)
            {
                return;
            }

            // There are one or more rows unmatched.
            _unmatched = _t;
            // Each pass adds exactly one row to the matching, so the loop runs _unmatched times.
            while (true)
            {
                _q = 0;
                bool foundAZero = false;

                // Explore all the unchosen rows until all have been tested. If we finish without
                // finding a zero, introduce a new zero value where possible and continue.
                while (!foundAZero)
                {
                    // Rows added to the queue during exploration raise _t, so this loop also
                    // visits them.
                    if (_q < _t)
                    {
                        foundAZero = ExploreNodeQ();
                        if (!foundAZero)
                        {
                            _q++;
                        }
                    }
                    else
                    {
                        // When every queued row is explored without reaching a free column, the
                        // dual values are shifted, which creates at least one new zero.
                        foundAZero = IntroduceNewZero();
                    }
                }

                // There was a zero, so update the matching to see if we can add another
                // row tentatively to the match.
                UpdateTheMatching();

                // Check to see if we have assigned all the rows. If so, end the loop because
                // we are done.
                if (--_unmatched == 0)
                {
                    break;
                }

                // Clear certain data structures to reset for the next pass.
                GetReadyForAnotherStage();
            }
        }

        /// <summary>
        /// Step 4 in the Hungarian Algorithm. Indicate, if possible, a minimal uncovering using the mehtod of alternating paths.
        /// </summary>
        /// <returns>
        /// True if the algorithm found a zero.
        /// </returns>
        private bool ExploreNodeQ()
        {
            bool foundAZero = false;

            // On return, _k and _l name the row and the free column where the path ends;
            // UpdateTheMatching relies on these fields.
            _k = _unchosenRow[_q];
            _s = _rowDec[_k];
            _l = 0;
            while (_l < _n)
            {
                // If there is a valid row offset in an unmatched column > 
                if (_slack[_l] != 0)
                {
                    // Reduced cost: the cell cost minus the row's reduction plus the column's
                    // increment. A slack of 0 marks a column already in the tree.
                    int cost = _distances[_k][_l] - _s + _colInc[_l];
                    if (cost < _slack[_l])
                    {
                        if (cost == 0)
                        {
                            if (_rowMate[_l] < 0)
                            {
                                // We found an unmatched point > go update _colMate and _rowMate with this value.
                                foundAZero = true;
                                break;
                            }
                            else
                            {
                                // We found a tentative point. Mark it and continue.
                                _slack[_l] = 0;
                                _parentRow[_l] = _k;
                                // The row that currently holds this column joins the tree and is
                                // explored later in this pass.
                                _unchosenRow[_t++] = _rowMate[_l];
                            }

                        }
                        else
                        {
                            _slack[_l] = cost;
                            _slackRow[_l] = _k;
                        }
                    }
                }

                _l++;
            }

            return foundAZero;
        }

        /// <summary>
        /// Step 5 of the Hungarian Algorithm. Update the matching along the alternative path.
        /// </summary>
        private void UpdateTheMatching()
        {
            while (true)
            {
                // Walks back from the free column to the root row, flipping each matched pair
                // along the alternating path.
                _j = _colMate[_k];
                _colMate[_k] = _l;
                _rowMate[_l] = _k;

                // Reached the root of the tree > done with the alternation > break!
                if (_j < 0)
                {
                    // A row with no previous column is the unmatched root, where the path starts.
                    break;
                }

                // Prepare for next iteration along the path
                _k = _parentRow[_j];
                _l = _j;
            }
        }

        /// <summary>
        /// Step 6 of the Hungarian algorithm.  Introduce new zeroes by adding to and subtracting from columns.
        /// in _slack
        /// </summary>
        /// <returns>
        /// Returns true if we found a zero, otherwise false.
        /// </returns>
        private bool IntroduceNewZero()
        {
            bool foundAZero = false;

            // Populate s with the minimum of the non-tentative elements of slack[].
            _s = Int32.MaxValue;
            for (_l = 0; _l < _n; _l++)
            {
                if ((_slack[_l] != 0) && (_slack[_l] < _s))
                {
                    _s = _slack[_l];
                }
            }

            // For every possible selectable image fiducial, add s to the value of the row.
            for (_q = 0; _q < _t; _q++)
            {
                // Raising the row reductions of tree rows by _s, and the column increments of tree
                // columns further down, keeps the existing zeros while lowering outside slacks by
                // _s.
                _rowDec[_unchosenRow[_q]] += _s;
            }

            for (_l = 0; _l < _n; _l++)
            {
                if (_slack[_l] != 0)
                {
                    _slack[_l] -= _s;
                    if (_slack[_l] == 0)
                    {
                        foundAZero = LookAtANewZero();

                        // Ok, we found what we were looking for in the previous comparison, so exit the loop.
                        if (foundAZero)
                        {
                            // The loop stops at the first new zero that reaches a free column.
                            // Columns after it are handled in LookAtANewZero.
                            break;
                        }
                    }
                }
                else
                {
                    // Columns already in the tree get +_s, so their reduced cost with the tree
                    // rows stays zero.
                    _colInc[_l] += _s;
                }
            }
            return foundAZero;
        }

        /// <summary>
        /// Determine if the row with the new zero is either a newly matched row or a tentatively matched row.
        /// </summary>
        /// <returns>
        /// True if the row is a newly matched row.
        /// </returns>
        private bool LookAtANewZero()
        {
            bool newlyMatchedRow = false;

            // The new zero is on the row that produced this column's minimum slack.
            _k = _slackRow[_l];
            if (_rowMate[_l] < 0)
            {
                // This means that the row with the new zero in it was unmatched.

                for (_j = _l + 1; _j < _n; _j++)
                {
                    if (_slack[_j] == 0)
                    {
                        _colInc[_j] += _s;
                    }
                }

                // We need to exit the loop because we found it.
                newlyMatchedRow = true;
            }
            else
            {
                // This means that the row with the new zero was a tentative match, 
                // and we need to examine the other columns to see if they would beat
                // the current column.
                _parentRow[_l] = _k;
                _unchosenRow[_t++] = _rowMate[_l];
            }
            return newlyMatchedRow;
        }

        #endregion

        #region Utility Methods
        /// <summary>
        /// Transposes the distance matrix so that it has no more rows than columns,
        /// used when there are more design fiducials than image fiducials.
        /// </summary>
        private void TransposeTheMatrix()
        {
            // The result has _n rows of _m entries, so cell [i][j] becomes [j][i].
            List<List<int>> transposedMatrix = new List<List<int>>();
            for (int i = 0; i < _n; i++)
            {
                List<int> transformRow = new List<int>();
                for (int j = 0; j < _m; j++)
                {
                    transformRow.Add(_distances[j][i]);
                }
                transposedMatrix.Add(transformRow);
            }
            _distances = transposedMatrix;

            // finally reverse the relationship setting of the row and column variables as a result
            // of the transformation
            int swap = _m;
            _m = _n;
            _n = swap;
        }
        #endregion
    }
}
