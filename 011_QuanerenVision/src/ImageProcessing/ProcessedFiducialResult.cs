/*
 * Carries the result of fiducial processing: the design and editor fiducials judged valid, any
 * errors, and whether entities can be regenerated. The optional image section is set afterwards.
 */
using System.Collections.Generic;

namespace Quaneren.Vision.ImageProcessing
{
    public class ProcessedFiducialResult
    {
        public ProcessedFiducialResult(bool canRegenerateEntities, IReadOnlyList<FiducialLocation> validDesignFiducials, IReadOnlyList<FiducialLocation> validEditorFiducials, 
            IReadOnlyList<FiducialError> fiducialErrors = null)
        {
            CanRegenerateEntities = canRegenerateEntities;
            ValidDesignFiducials = validDesignFiducials;
            ValidEditorFiducials = validEditorFiducials;
            // A null error list becomes an empty array, so FiducialErrors is never null.
            FiducialErrors = fiducialErrors ?? new FiducialError[0];
        }

        /// <summary>
        /// Builds a new empty, non-regenerable result on each read.
        /// </summary>
        public static ProcessedFiducialResult FailedResult => new ProcessedFiducialResult(false, new FiducialLocation[0], new FiducialLocation[0]);

        public ImageSection Section { get; set; }

        public bool CanRegenerateEntities { get; }

        public IReadOnlyList<FiducialLocation> ValidDesignFiducials { get; }

        public IReadOnlyList<FiducialLocation> ValidEditorFiducials { get; }

        public IReadOnlyList<FiducialError> FiducialErrors { get; }

        public bool HasRequiredFiducialCount(int minimumRequiredFiducials)
        {
            // Needs at least the minimum number of design fiducials and equal design and editor
            // counts; with minimum 3, counts 4 and 4 pass, but 4 and 3 fail.
            if (ValidDesignFiducials.Count < minimumRequiredFiducials || ValidDesignFiducials.Count != ValidEditorFiducials.Count)
            {
                return false;
            }

            return true;
        }

    }
}
