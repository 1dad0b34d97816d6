using System;

namespace Quaneren.Core.Plotting.Printing
{
    /// <summary>
    /// Defines the manager used to track the printer's position and nozzle progress.
    /// </summary>
    public class PrinterNozzleManager
    {
        /// <summary>
        /// Gets the line width of the image for each glyph line.
        /// </summary>
        public const double PrintGlyphLineWidth = 0.04;

        /// <summary>
        /// Gets the maximum number of glyph line positions.
        /// </summary>
        public const int PrintGlyphLinePositions = 12;

        /// <summary>
        /// The distance between glyphs depends on the Globe model and the image width being printed. At
        /// the time of development, one glyph line is printed every 20 mm. However, just to be sure
        /// the lines are distinct and also to have some room left over for anything that lines up off
        /// the expected boundaries we will move it every 30 mm.
        /// </summary>
        private const double MaximumPrintNozzleDistance = 30d * 8d;

        /// <summary>
        /// Glyph image numbers count down from this value: index 0 gives -5 and index 11 gives -16,
        /// below any non-negative image number.
        /// </summary>
        private const int TestImageNumber = -5;

        private readonly NozzleRowOption _nozzleRowOption;

        private double _printedDistance;
        private int _currentGlyphLineIndex;
        private bool _needToIncrementNozzles;

        /// <summary>
        /// The line pattern, which alternates between A and B nozzles, with some diagonal components.
        /// </summary>
        private static readonly int[] GlyphLineImageNumbers = new int[]
        {
            0, // A0
            6, // B0
            1, // A1
            7, // B1
            2, // A2
            8, // B2
            3, // A3
            9, // B3
            4, // A4
            10, // B4
            5, // A5
            11 // B5
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterNozzleManager"/> class.
        /// </summary>
        /// <param name="nozzleRowOption">
        /// The nozzle row option.
        /// </param>
        public PrinterNozzleManager(NozzleRowOption nozzleRowOption)
        {
            _nozzleRowOption = nozzleRowOption;
            // RowB is the only option that starts on row B; Both starts on A and then alternates.
            IsUsingNozzleRowA = ShouldStartWithNozzleA(nozzleRowOption);
        }

        /// <summary>
        /// Gets the current glyph line index, which is meant to be absolute and does not return to 0 when
        /// iterating between A and B.
        /// </summary>
        public int CurrentGlyphLineIndex
        {
            // Maps the step position through the table, so the returned value jumps between the A
            // range 0-5 and the B range 6-11 rather than counting upward.
            get { return GlyphLineImageNumbers[_currentGlyphLineIndex]; }
        }

        /// <summary>
        /// Gets a value indicating whether or not nozzle A is used.
        /// </summary>
        public bool IsUsingNozzleRowA { get; private set; }

        /// <summary>
        /// Call this whenever the printer starts moving a new distance.
        /// </summary>
        public void TryGoToNextNozzle()
        {
            // Distance is in dots: 30 mm times 8 dots/mm gives 240, so the row or line changes at
            // most once per 240 dots added.
            if (_printedDistance < MaximumPrintNozzleDistance)
            {
                return;
            }

            // Print the next nozzle (A or B)
            _printedDistance = 0;

            // With both rows in use the row flips each time the limit is reached, and the glyph
            // line advances only after every second flip, so A and B each print the same line
            // once.
            if (_nozzleRowOption == NozzleRowOption.Both)
            {
                IsUsingNozzleRowA = !IsUsingNozzleRowA;
            }
            else
            {
                // With a single row, this flag is set before the check and cleared afterwards, so
                // the glyph line advances on every pass.
                _needToIncrementNozzles = true;
            }

            if (_needToIncrementNozzles)
            {
                // We have now switched twice in a row
                _currentGlyphLineIndex++;
                // Wraps after the twelfth table entry so the index never goes past
                // GlyphLineImageNumbers.
                if (_currentGlyphLineIndex == PrintGlyphLinePositions)
                {
                    _currentGlyphLineIndex = 0;
                }
            }

            _needToIncrementNozzles = !_needToIncrementNozzles;
        }

        /// <summary>
        /// Gets a value indicating whether or not nozzle A should be used at the start of the print job.
        /// </summary>
        /// <param name="nozzleRowOption">
        /// The nozzle row option.
        /// </param>
        /// <returns>
        /// True if using nozzle A at the start of the print job, false otherwise.
        /// </returns>
        public static bool ShouldStartWithNozzleA(NozzleRowOption nozzleRowOption)
        {
            switch (nozzleRowOption)
            {
                case NozzleRowOption.RowA:
                    return true;

                case NozzleRowOption.RowB:
                    return false;

                case NozzleRowOption.Both:
                    return true;

                default:
                    // Any value other than the three known options is rejected, so the constructor
                    // throws for it too.
                    throw new ArgumentOutOfRangeException("nozzleRowOption", nozzleRowOption, null);
            }
        }

        /// <summary>
        /// Adds up distance until TryGoToNextNozzle reaches the limit; that call resets the total
        /// to zero rather than carrying any excess forward.
        /// </summary>
        public void AddPrintedDistance(double distance)
        {
            _printedDistance += distance;
        }

        public static int GetCurrentGlyphImageNumber(int currentIndex)
        {
            return TestImageNumber - currentIndex;
        }

        public static bool IsGlyphImageNumber(int number)
        {
            // True only for -16 to -5, the twelve numbers GetCurrentGlyphImageNumber yields for
            // indexes 0 to 11.
            return number <= TestImageNumber && number >= TestImageNumber - PrintGlyphLinePositions + 1;
        }
    }
}
